namespace Codex
{
	/// <summary>Values kept in the device's local settings (PlayerPrefsData).</summary>
	public static class LocalDataConst
	{
		/// <summary>
		/// PlayerPrefsData.SelectServerToggle. Its stored default is 1; MISSING records that the
		/// server could not be reached and the player gave up.
		/// </summary>
		public enum SelectServerToggle
		{
			MISSING = 0,
		}
	}
}
