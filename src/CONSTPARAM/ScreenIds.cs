namespace CONSTPARAM
{
	/// <summary>Screen ids the map screen opens.</summary>
	public static class ENUM_SCREEN_ID
	{
		public const int SCR15QUEST_QUESTSELECT = 90;
		public const int SCR72MULTI_LOBBY = 111;
		public const int SCR73EVENTREPORT = 41;
		public const int SCR81WORLDMAP_MAPSELECT = 91;
	}

	/// <summary>Screen ids the stage select screen pushes.</summary>
	public enum ENUM_screen
	{
		QUEST = 90,
		MATCHING = 109,
		BATTLE_READY = 94,
	}

	/// <summary>Screen ids of the guardian materialize flow and the shop.</summary>
	public static class SCREEN
	{
		public const int HOME_SHOP = 56;
		public const int MY_GUARDIAN = 97;
		public const int GUARD_MATERIALIZE_CHECK = 106;
		public const int GUARD_MATERIALIZE_SCUSSES = 107;
	}

	public static class SCREEN_NAME
	{
		public const int PRESENT_ARCHIVE = 108;
	}

	/// <summary>Dialogcommon ids (CONSTPARAM.Dialogcommon.DEF_ID) the stage select screen shows on a refused battle start.</summary>
	public static class Dialog_text
	{
		public enum ENUM_ID
		{
			BATTLE_ERROR_0 = 4,
			BATTLE_ERROR_2 = 1,
			BATTLE_ERROR_3 = 6,
			BATTLE_ERROR_4 = 3,
		}
	}

	/// <summary>Screen ids of the start flow: the app restarts from the boot screen (after its data was replaced).</summary>
	public static class Screen_id
	{
		public const int TUTORIAL_OPTION_DIALOG = 75;
	}

	/// <summary>Dialogcommon ids (CONSTPARAM.Dialogcommon.DEF_ID) of the shop's box-extension dialogs.</summary>
	public static class AsyncDialog
	{
		public enum ID
		{
			SHOP_COIN_MANY = 16,
		}
	}
}
