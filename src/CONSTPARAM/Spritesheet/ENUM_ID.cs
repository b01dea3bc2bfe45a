namespace CONSTPARAM.Spritesheet
{
	/// <summary>Spritesheet row ids (DATAPOOL.ROOT.Spritesheet is keyed by them) of the shared sheets.</summary>
	public enum ENUM_ID
	{
		BATTLE_RESULT = 1,
		BATTLEPARTS = 2,
		BATTLEPARTS_AICHAT = 3,
		DIALOGPARTS = 4,
		DIALOGTITLE = 5,
		GACHA = 6,
		GEAR = 7,
		GUARDIAN_COMMON = 8,
		GUARDIAN_PICTUREBOOK = 9,
		GUARDIAN_SCREEN = 10,
		HOME = 11,
		MAGIC_STONE = 12,
		MAP = 13,
		MATCHING = 14,
		QUEST_ICON = 15,
		STAGE_SELECT = 16,
		TAPPARTS = 17,
	}
}
