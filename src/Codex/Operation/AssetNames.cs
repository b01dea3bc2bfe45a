namespace Codex.Operation
{
	/// <summary>Screen ids of the start flow (boot, title, download, login bonus).</summary>
	public static class ASSET_NAMES
	{
		public static class Screen
		{
			public enum No
			{
				PREPARE = 61,
				BOOT = 75,
				TOP = 76,
				ASSESS = 114,
			}
		}
	}
}
