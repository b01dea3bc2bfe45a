namespace Codex
{
	public enum BADGE_TYPE
	{
		PRESENT,
		FRIEND,
		TROPHY,
		GACHA,
		EVENT,
		EVENT_QUEST,
		SHOP,
	}

	/// <summary>Vertical resolution setting (PlayerPrefs ScreenHeightType).</summary>
	public enum ScreenHeightType
	{
		Invalid = -1,
		Default = 0,
		SD_480 = 480,
		HD_720 = 720,
		FullHD_1080 = 1080,
	}

	/// <summary>Dialogcommon.dialog_size: the window DialogCommon lays out.</summary>
	public enum DialogWindowSize
	{
		DIALOG_SMALL = 1,
		DIALOG_MIDDLE = 2,
		DIALOG_H548 = 3,
		DIALOG_MAINTE = 4,
		DIALOG_SMALL_NEW = 5,
	}

	/// <summary>Dialogcommon ids (CONSTPARAM.Dialogcommon.DEF_ID) of the friend search dialogs.</summary>
	public enum DIALOG_COMMON_ENUM_ID
	{
		FRIEND = 23,
		FRIEND_MOJISU_LACK = 47,
		FRIEND_NONAME = 48,
	}

	/// <summary>The menu tutorials (PlayerPrefs tutorial_menu holds one bit per scene).</summary>
	public enum TutorialMenu
	{
		menu_scene4 = 1 << 4,
		menu_scene5 = 1 << 5,
		menu_scene6 = 1 << 6,
		menu_scene7 = 1 << 7,
		menu_scene8 = 1 << 8,
		menu_scene9 = 1 << 9,
		menu_scene10 = 1 << 10,
		menu_scene11 = 1 << 11,
		menu_scene12 = 1 << 12,
		menu_scene13 = 1 << 13,
		menu_scene14 = 1 << 14,
		menu_scene15 = 1 << 15,
		menu_scene16 = 1 << 16,
		menu_scene17 = 1 << 17,
		menu_scene18 = 1 << 18,
		menu_scene19 = 1 << 19,
		menu_scene20 = 1 << 20,
		menu_scene21 = 1 << 21,
		menu_scene22 = 1 << 22,
		menu_scene23 = 1 << 23,
		menu_scene24 = 1 << 24,
	}

	public enum FlickDirection
	{
		FLICK_LEFT,
		FLICK_RIGHT,
	}

	/// <summary>
	/// Gear list screen types (GearScreenCommon.ScreenType) whose cells mask locked or worn gear: the
	/// material pick (8) and the sale list (9), the two that use gear up.
	/// </summary>
	public enum SCREEN_TYPE
	{
		GEAR_SETTING = 8,
		GEAR_SALE = 9,
	}
}
