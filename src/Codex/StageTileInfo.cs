/*
 * Turns one object from a Tiled map layer into a tile record for the stage-select map. The
 * constructor reads the row and column from the tile ID, and looks up stage or treasure master
 * data according to the tile type. The clear and unlock states come from the per-area ID lists in
 * DATAPOOL.ROOT.map when that area has an entry. Otherwise they come from fallback checks, which
 * are cached once they come out true.
 */
namespace Codex
{
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using Datapool.Staticdata;

	[System.Serializable]
	public class StageTileInfo
	{
		/// <summary>
		/// Starts true and is set false only as the constructor's last step, so an instance that
		/// was only deserialized keeps true.
		/// </summary>
		public bool isNull = true;
		//ダウンフロアを表す値
		private const int DOWN_FLOOR = 5;
		//横幅
		private const int LINE_WIDTH = 6;
		//縦幅
		private const int LINE_HEIGHT = 30;


		public int Id;						//タイルID
		public Arealist areaData;			//アリア
		public int Floor;					//Floor
		public int hLine;					//横幅
		public int vLine;					//縦幅
		public int Type;					//タイル種
		public int Value;					//タイルデータ
		public bool[] OpenType;				//上、下、左、右
		public bool isHide;					//隠し

		/// <summary>
		/// Only ever written as true by the fallback checks. A false value is not cached, so that
		/// check is run again on the next read.
		/// </summary>
		private bool cacheIsClear = false;
		private bool cacheIsUnlock = false;
		public bool IsDownFloor;
		public Treasurestageroute TreasureData;
		public string ModelNumber;
		public MapStageInfo StageData;


		public StageTileInfo(TmxMap.TmxObject tmxObject, int floor, TmxMap.TmxTileData tileData, Arealist areaData)
		{

			TmxMap.TmxProperties prop = tmxObject.properties;
			Id = prop.TileId;
			ModelNumber = tmxObject.name;
			Floor = floor;
			// Each floor covers 180 IDs (30 rows of 6). Example: floor 2, TileId 200 gives num 20,
			// hLine ceil(20/6)=4 and vLine 20+6-24=2, which is row 4, column 2. Both values are
			// clamped to the grid.
			int num = prop.TileId - ((floor - 1) * 180);
			hLine = Mathf.Clamp(Mathf.CeilToInt(num / (float)LINE_WIDTH), 1, LINE_HEIGHT);
			vLine = Mathf.Clamp(Mathf.CeilToInt(num + LINE_WIDTH - (hLine * LINE_WIDTH)), 1, LINE_WIDTH);
			Type = tileData.Type; 
			Value = prop.value;
			// A direction whose property is missing from the map counts as closed (false).
			OpenType = new bool[]
			{
				(prop.isCheckUp != null && prop.isCheckUp.Value),
				(prop.isCheckDown != null && prop.isCheckDown.Value),
				(prop.isCheckLeft != null && prop.isCheckLeft.Value),
				(prop.isCheckRight != null && prop.isCheckRight.Value)
			};
			isHide = tileData.isHide;

			this.areaData = areaData;

			// Runs after Value has been set from the properties, because getStageInfo looks the
			// stage up by Value.
			if (Type == (int)ENUM.TILETYPE.STAGE)
			{
				StageData = getStageInfo();
			}

			if (Type == (int)ENUM.TILETYPE.ROAD)
			{
				//ルートの場合はプロパティからではなくSelectedStageRouteTypeから取る
				Value = tileData.RoadId;
			}

			if (Type == (int)ENUM.TILETYPE.DOWN_STAIRS)
			{
				//階段の場合はTiledのプロパティから取る
				IsDownFloor = tmxObject.gid == DOWN_FLOOR;
			}

			if (Type == (int)ENUM.TILETYPE.TREASURE)
			{
				TreasureData = DatapoolFinderEx.findById<Treasurestageroute, int>(DATAPOOL.ROOT.Treasurestageroute, Value);
			}
			isNull = false;
		}

		public bool isClear
		{
			// Returns true at once when cached. Otherwise IsClearTile prefers the area's tid_clear
			// list and falls back to ClearCheck only when the map or area entry is missing.
			get { return cacheIsClear ? cacheIsClear : IsClearTile(); }
		}

		public bool isUnlock
		{
			get { return cacheIsUnlock ? cacheIsUnlock : IsUnlockTile(); }
		}

		public bool isFirstUnlock
		{
			get { return IsFirstUnlockTile(); }
		}

		public bool isUandC
		{
			get { return isUnlock && isClear; }
		}

		public bool isUorC
		{
			get { return isUnlock || isClear; }
		}

		public bool IsCheckUp
		{
			// Reports true when the up, left or right flag is set. The down flag is not
			// considered.
			get { return OpenType[(int)ENUM.STAGE_DIRECTION.UP] || OpenType[(int)ENUM.STAGE_DIRECTION.LEFT] || OpenType[(int)ENUM.STAGE_DIRECTION.RIGHT]; }
		}

		//ステージ名
		public string StageName
		{
			get
			{
				// Matches the localize entry by name against ModelNumber, and falls back to
				// ModelNumber itself when none matches.
				S_localizelist sloc = DATAPOOL.ROOT.S_localizelist.Select(x => x.Value).FirstOrDefault(x => x.name == ModelNumber);
				if (sloc == null)
				{
					return ModelNumber;
				}
				return ApplicationManager.IsJpApp ? sloc.name : sloc.name_en;
			}
		}

		// ボタン配置
		public bool isButtonPos 
		{
			get
			{
				int result;
				// Yields a checkerboard that is true when hLine and vLine are both even or both
				// odd. Example: row 4, column 2 gives true, and row 3, column 2 gives false.
				if ((vLine % 2) == 0)
				{
					result = ((hLine % 2) == 0) ? 1 : 0;
				}
				else if ((hLine % 2) == 0)
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
				return result == 1;
			}
		}

		/// <summary>
		/// ステージタイルの情報を取る
		/// </summary>
		/// <returns>タイル情報</returns>
		private MapStageInfo getStageInfo()
		{
			if (Type != (int)ENUM.TILETYPE.STAGE) return null;
			
			Stagelist org = DatapoolFinderEx.findById<Stagelist, int>(DATAPOOL.ROOT.Stagelist, Value);
			// Logs an error and leaves StageData null when Value is not a Stagelist ID. ClearCheck
			// then treats the stage as not cleared.
			if (org == null)
			{
				CodexUtil.ELog("タイルに指定されているステージがStageListに存在しません[id]" + Value);
				return null;
			}
			return new MapStageInfo(org);
		}

		/// <summary>
		/// アンロック判定
		/// </summary>
		private bool UnlockCheck()
		{
			if (cacheIsUnlock) return true;
			bool false_t = OpenType.All(x => !x);
			// A tile with no open direction counts as unlocked.
			if (false_t) return true;
			bool true_t = OpenType.Any(x => x);
			if (true_t) return false;

			List<bool> aroundTiles = new List<bool>();
			foreach (var v in OpenType.Indexed())
			{
				if (!v.Element) continue;
				int searchId = 0;
				switch (v.Index)
				{
					case (int)ENUM.STAGE_DIRECTION.UP: searchId = Id - LINE_WIDTH; break;
					case (int)ENUM.STAGE_DIRECTION.DOWN: searchId = Id + LINE_WIDTH; break;
					case (int)ENUM.STAGE_DIRECTION.LEFT: searchId = Id - 1; break;
					case (int)ENUM.STAGE_DIRECTION.RIGHT: searchId = Id + 1; break;
				}

				if (DATAPOOL.ROOT.stageRouteData == null)
				{
					CodexUtil.ELog("DATAPOOL.ROOT.stageRouteData is null");
					break;
				}

				var info = DATAPOOL.ROOT.stageRouteData.GetFloorTile(Floor, searchId);
				if (info == null)
				{
					cacheIsUnlock = false;
					return false;
				}

				aroundTiles.Add(info.isUandC);
			}

			bool[] unlocks = aroundTiles.ToArray();
			cacheIsUnlock = unlocks.Any(x => x);
			return cacheIsUnlock;
		}

		/// <summary>
		/// クリア判定
		/// </summary>
		private bool ClearCheck()
		{
			if (cacheIsClear)
			{
				cacheIsClear = true;
				return cacheIsClear;
			}

			switch (Type)
			{
				case (int)ENUM.TILETYPE.STAGE:
					// Only stage and quest tiles can count as cleared here. A quest is cleared
					// when the clear list has an entry whose ID equals Value. Every other type
					// stays false.
					cacheIsClear = (StageData != null) ? StageData.isClear : false;
					return cacheIsClear;
				case (int)ENUM.TILETYPE.QUEST:
					cacheIsClear = (DATAPOOL.ROOT.questClearInfo != null) ? DATAPOOL.ROOT.questClearInfo.ClearQuestList().Any(x => x.ID == Value) : false;
					return cacheIsClear;
				case (int)ENUM.TILETYPE.DOWN_STAIRS:
					cacheIsClear = false;
					return cacheIsClear;
				case (int)ENUM.TILETYPE.TREASURE:
					cacheIsClear = false;
					return cacheIsClear;
				case (int)ENUM.TILETYPE.NEXT_FLOOR:
					cacheIsClear = false;
					return cacheIsClear;
				default:
					cacheIsClear = false;
					return cacheIsClear;
			}
		}

		/// <summary>
		/// アンロック判定
		/// </summary>
		/// <returns>判定結果</returns>
		private bool IsUnlockTile()
		{
			var mapData = DATAPOOL.ROOT.map.FirstOrDefault(x => x.map_id == areaData.map_id);
			if (mapData == null)
			{
				return UnlockCheck();
			}

			var area = mapData.area.FirstOrDefault(x => x.id == areaData.ID);
			if (area == null)
			{
				return UnlockCheck();
			}

			// The area's tid_open list decides the result outright, and UnlockCheck is skipped.
			return area.tid_open.Any(x => x == Id);
		}

		/// <summary>
		/// クリア判定
		/// </summary>
		/// <returns>判定結果</returns>
		private bool IsClearTile()
		{
			map_t mapData = DATAPOOL.ROOT.map.FirstOrDefault(x => x.map_id == areaData.map_id);
			if (mapData == null)
			{
				return ClearCheck();
			}

			area_t area = mapData.area.FirstOrDefault(x => x.id == areaData.ID);
			if (area == null)
			{
				return ClearCheck();
			}

			return area.tid_clear.Any(x => x == Id);
		}

		/// <summary>
		/// アンロック判定
		/// </summary>
		/// <returns>判定結果</returns>
		private bool IsFirstUnlockTile()
		{
			// Has no fallback: a missing map or area entry simply means the tile is not newly
			// unlocked.
			map_t mapData = DATAPOOL.ROOT.map.FirstOrDefault(x => x.map_id == areaData.map_id);
			if (mapData == null)
			{
				return false;
			}

			area_t area = mapData.area.FirstOrDefault(x => x.id == areaData.ID);
			if (area == null)
			{
				return false;
			}

			return area.tid_new.Any(x => x == Id);
		}
	}
}
