namespace CONSTPARAM.Spritesheet
{
	/// <summary>Spritesheet row ids (DATAPOOL.ROOT.Spritesheet is keyed by them) of the shared sheets.</summary>
	public enum ENUM_ID
	{
		DIALOGPARTS = 1,
		DIALOGTITLE = 2,
		GUARDIAN_COMMON = 3,
		HOME = 4,
		MAP = 5,
		STAGE_SELECT = 6,
		QUEST_ICON = 7,
		BATTLEPARTS = 8,
		BATTLEPARTS_AICHAT = 9,
		BATTLE_RESULT = 10,
		TAPPARTS = 11,
		GACHA = 12,
		GEAR = 13,
		GUARDIAN_SCREEN = 14,
		GUARDIAN_PICTUREBOOK = 15,
		MAGIC_STONE = 16,
		MATCHING = 17,
	}
}
