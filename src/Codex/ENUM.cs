namespace Codex
{
	/// <summary>
	/// Stage route tile constants (StageTileInfo): the tile kinds of the tileset and the four
	/// open directions, which index StageTileInfo.OpenType.
	/// </summary>
	public static class ENUM
	{
		/// <summary>
		/// TmxTileData.Type of a route tile; 1 to 5 are CONSTPARAM.ENUM_TileType. Every stair is a
		/// DOWN_STAIRS tile, IsDownFloor telling which way it goes.
		/// </summary>
		public enum TILETYPE
		{
			STAGE = 1,
			QUEST = 2,
			DOWN_STAIRS = 3,
			TREASURE = 4,
			ROAD = 5,
			NEXT_FLOOR = 6,
		}

		/// <summary>Order of StageTileInfo.OpenType: up, down, left, right.</summary>
		public enum STAGE_DIRECTION
		{
			UP = 0,
			DOWN = 1,
			LEFT = 2,
			RIGHT = 3,
		}
	}
}
