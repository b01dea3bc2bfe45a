namespace Codex.Operation
{
	/// <summary>
	/// Screen ids of the start flow (boot, title, download) and of the login bonus after a long
	/// pause: ApplicationManager.ToHomeScreen goes home, where the fetched bonus plays.
	/// </summary>
	public static class ASSET_NAMES
	{
		public static class Screen
		{
			public enum No
			{
				PREPARE = 61,
				BOOT = 75,
				TOP = 76,
				ASSESS = 49,
			}
		}
	}
}
