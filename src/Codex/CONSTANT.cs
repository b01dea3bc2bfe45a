namespace Codex
{
	/// <summary>
	/// Constants the stage tiles compare StageTileInfo.Type with (int, for switch labels).
	/// </summary>
	public static class CONSTANT
	{
		/// <summary>The tileset's tile kinds, as CONSTPARAM.ENUM_TileType numbers them.</summary>
		public static class TILE_TYPE
		{
			public const int STAGE = 1;
			public const int QUEST = 2;
			public const int STAIRS = 3;
			public const int TREASURE_BOX = 4;
			public const int ROAD = 5;
		}
	}
}
