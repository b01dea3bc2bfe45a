/*
 * Holds a deserialized Tiled map made of object layers, a tileset and the area record. Each layer
 * is turned into a per-floor array of StageTileInfo, keyed by the layer's Floor. ConvertTileData
 * or GetFloorTileList must fill the dictionary before GetFloorTile is used, because that method
 * reads it directly.
 */
using Codex;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Datapool.Staticdata;

namespace Codex
{
	[Serializable]
	public class TmxMap
	{
		private Dictionary<int, StageTileInfo[]> StageTileDic = new Dictionary<int, StageTileInfo[]>();

		public List<TmxLayer> layers;

		public TmxTileSet tileset;

		public Arealist areaData;

		// stageTileDicリスト
		public Dictionary<int, StageTileInfo[]> StageTileDicList
		{
			get { return StageTileDic; }
		}
			

		/// <summary>
		/// AreaObjectをTile毎にまとめる
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, StageTileInfo[]> ConvertTileData()
		{
			// Dictionary.Add throws if two layers share a Floor or if this method runs on a
			// dictionary that is already filled.
			foreach (TmxLayer layer in layers)
			{
				List<StageTileInfo> StageTileList = new List<StageTileInfo>();
				//タイルIDの小さい順にソートして回す
				foreach (var obj in layer.objects.OrderBy(x => x.properties.TileId))
				{
					// The gid is 1-based, so gid 1 reads tileset[0].
					var tileData = tileset.tileset[obj.gid - 1];
					StageTileList.Add(new StageTileInfo(obj, layer.Floor, tileData, areaData));
				}
				StageTileDic.Add(layer.Floor, StageTileList.ToArray());
			}

			return StageTileDic;
		}

		// stageTileInfoを取る
		public StageTileInfo[] GetFloorTileList(int floor)
		{
			// Builds the dictionary lazily when it is empty, keeping the layers' own object order
			// rather than sorting by TileId. A floor with no layer throws KeyNotFoundException.
			if (StageTileDic.NullOrEmpty())
			{
				foreach (TmxLayer layer in layers)
				{
					List<StageTileInfo> StageTileList = new List<StageTileInfo>();
					foreach (var obj in layer.objects)
					{
						var tileData = tileset.tileset[obj.gid - 1];
						StageTileList.Add(new StageTileInfo(obj, layer.Floor, tileData, areaData));
					}
					StageTileDic.Add(layer.Floor, StageTileList.ToArray());
				}

				return StageTileDic[floor];
			}
			return StageTileDic[floor];
		}

		// 一致のTileを取る
		public StageTileInfo GetFloorTile(int floor, int tileId)
		{
			// Returns null when the floor has no tile with that ID. A floor that is absent from
			// the dictionary throws.
			return StageTileDic[floor].FirstOrDefault(x => x.Id == tileId);
		}

		public override string ToString()
		{
			return "[TmxMap] layers:" + layers.Select(x => x.name).ToResult();
		}



		[Serializable]
		public class TmxLayer
		{
			public string name;
			public List<TmxObject> objects;
			public TmxProperties2 properties;
			public string type;

			public int Floor
			{
				get { return properties.Floor; }
			}

			public override string ToString()
			{
				return string.Format("[TmxLayer] name:{0}, objects:{1}, Floor:{2}, type:{3}", this.name, this.objects.Select(x => x.name).ToResult(), this.properties.Floor, this.type);
			}
		}

		[Serializable]
		public class TmxTileSet
		{
			public List<TmxTileData> tileset;
		}

		[Serializable]
		public class TmxObject
		{
			// タイルID
			public int gid;

			public string name;

			public TmxProperties properties;
		}

		[Serializable]
		public class TmxProperties
		{
			/// <summary>
			/// Absolute ID across all floors. StageTileInfo subtracts 180 per earlier floor to get
			/// the position within a floor.
			/// </summary>
			public int TileId;

			public int value;

			/// <summary>
			/// Nullable so that a property left out of the map can be told apart from one set to
			/// false. StageTileInfo treats both as false.
			/// </summary>
			public bool? isCheckLeft;

			public bool? isCheckDown;

			public bool? isCheckUp;

			public bool? isCheckRight;
		}

		[Serializable]
		public class TmxProperties2
		{
			public int Floor;
		}

		[Serializable]
		public class TmxTileData
		{
			public int RoadId;

			public int Type;

			public bool isHide;
		}
	}
}
