/*
 * Holds integer screen ids under several names and groupings, plus a battle resume state and one
 * extra dialog id. Many ids can be reached under more than one name: 25 has six names across five
 * classes, 85 has four names, 10 is both Map and BATTLE, and 49 is both HOME_SCREEN and MY_TEAMS.
 * Any names sharing a value compare equal, so a check against one also matches the others.
 */
namespace Codex
{
	/// <summary>Screen ids of the guardian screens (also the modes of the guardian select list).</summary>
	public static class ScreenKey
	{
		public const int NONE_SCREEN = 0;
		public const int GUARDIAN_DISPLAY_SCREEN = 97;
		public const int GUARDIAN_PARTY_SCREEN = 96;
		public const int GUARDIAN_DECK_LIST_SCREEN = 112;
		public const int GUARDIAN_SALE_SCREEN = 98;
		public const int GUARDIAN_GEAR_SALE_SCREEN = 99;
		public const int GUARDIAN_GEAR_INVENTORY_SCREEN = 85;
		/// <summary>
		/// Shares 85 with GUARDIAN_GEAR_INVENTORY_SCREEN, SCREEN_KEY.GUARDIAN and
		/// screen_name_enum.GUARDIAN_GEAR, so no id comparison can tell these screens apart.
		/// </summary>
		public const int GEAR_INHERITANCE_SCREEN = 85;
		public const int FORGE_ITEM_SELECT_SCREEN = 100;
		public const int CHAR_CHANGE_SCREEN = 101;
		public const int TRIBUNE_ATTRIBUTE_SCREEN = 102;
		public const int STORY_BOOKPAGE_SCREEN = 103;
		public const int GUARDIAN_EVOLVE_SCREEN = 104;
		public const int GUARDIAN_MATERIALIZE_SCREEN = 105;
	}

	public static class ScreenType
	{
		public const int GUARDIAN_DETAIL_SCREEN = 25;
	}

	public static class ScreenID
	{
		public const int Map = 10;
		public const int GUARDIAN_DETAIL = 25;
		public const int GuardianDetail = 25;
		public const int Quest = 90;
	}

	public static class SCREENID
	{
		public const int SinglePlayDeckSelect = 95;
	}

	public static class ENUM_SCREEN
	{
		public const int HAVEGUARDIAN_SCREEN = 25;
	}

	/// <summary>
	/// Enum members, unlike the const fields, must be cast to int before they can be compared with
	/// a screen id.
	/// </summary>
	public enum SCREEN_KEY
	{
		GUARDIAN = 85,
		GUARDIAN_GEAR = 93,
	}

	public static class SCREEN_LIST
	{
		public static class ENUM
		{
			public const int HOME_SCREEN = 49;
			public const int MATCHING_DECK_SELECT_SCREEN = 24;
			public const int UNDER_CONSTRUCTION = 109;
		}
	}

	public static class EnumDefine
	{
		public enum ScreenID
		{
			BATTLE = 10,
			MY_TEAMS = 49,
			TOP_SCREEN = 76,
		}

		/// <summary>battle_resume.state: the kind of battle left unfinished at the last session.</summary>
		public enum BattlePauseState
		{
			NONE = 0,
			SINGLE_RESUME = 1,
			MULTI_RESUME = 2,
		}
	}

	public static class ScreenIndex
	{
		public const int GuardianDetail = 25;
	}

	public static class ScreenCategory
	{
		public const int GUARDIAN_DETAIL = 25;
	}

	public static class screen_name_enum
	{
		public const int GUARDIAN_GEAR = 85;
	}

	/// <summary>Ids of dialogs shown outside the screen table (an argument that is not 0 tells them apart).</summary>
	public enum ScreenIdsAdditional
	{
		SERVICE_REFUND_ATTENTION_DIALOG = 1,
	}
}
