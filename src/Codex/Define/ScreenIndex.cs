namespace Codex.Define
{
	/// <summary>Start screens: QUIT restarts from the boot screen, TITLE is the title/login screen.</summary>
	public enum SCREEN_INDEX
	{
		QUIT = 75,
		TITLE = 76,
	}

	public static class LocalDataConst
	{
		/// <summary>PlayerPrefs SelectServerToggle: which server list item the debug client picks.</summary>
		public enum SelectServerToggle
		{
			MISSING = -1,
		}
	}
}
