namespace Codex
{
	public partial class StageSelectScreen
	{
		/// <summary>
		/// The tile kinds a tap on the stage board leads to (StageTileInfo.Type, numbered as
		/// CONSTPARAM.ENUM_TileType).
		/// </summary>
		public enum STAGE_BOARD_TYPE
		{
			STAGE = 1,
			QUEST = 2,
			STAIR = 3,
			TREASURE = 4,
		}
	}
}
