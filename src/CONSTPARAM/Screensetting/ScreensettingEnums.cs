namespace CONSTPARAM.Screensetting
{
	/// <summary>How two screens change: a fade when the background changes, else a slide.</summary>
	public enum ENUM_transition_type
	{
		FADE = 1,
		SLIDE = 2,
	}

	/// <summary>
	/// Screensetting.screen_key values the menu and the event/matching flows name (SCREEN_IDS.md).
	/// GACHA_SELECT is the menu's starting screen group, not a screen.
	/// </summary>
	public enum ENUM_screen_key
	{
		GACHA_SELECT = 5,
		MATCHING_SEARCH_SETTING = 40,
		EVENT_SELECT = 41,
		MATCHING_SETTING = 49,
		EVENT_STORY_DIRECT_SKIP_OPTIION = 49,
		PLAY_GACHA_TOP = 50,
		SHOP_TOP = 56,
		AREASELECT = 73,
		GUARDIAN_DETAIL = 25,
		STORY_SELECT = 91,
		EVENT_SCHEDULE = 92,
		GUILD_SELECT = 93,
		SELECT_GAME_MODE = 112,
		MATCHING_SELECT_GAME_MODE = 113,
	}
}
