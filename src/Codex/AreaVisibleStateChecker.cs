/*
 * Works out, for one map, whether each of its areas is hidden, shown under a mosaic or fully
 * shown. It also detects which areas became fully visible since a saved snapshot, and keeps that
 * snapshot in player prefs as JSON. GetCurrentAreaOpenState combines static map and area tables
 * with the player's progress data to build the current list. WriteAreaVisibleState stores a list
 * of that shape, and LoadPreviousAreaVisibleState reads it back. Because of this, the two lists
 * handed to GetAreaVisibleStateChange share one format and are compared by AreaId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Datapool;
using Datapool.Staticdata;

namespace Codex
{
    public class AreaVisibleStateChecker : MonoBehaviour
    {
        /// <summary>
        /// Returns one entry per valid area id of the map, in the map table's order. Returns an
        /// empty list, and logs an error, when the map id is unknown.
        /// </summary>
        public static List<MapAreaVisibleState> GetCurrentAreaOpenState(int mapId)
        {
            List<MapAreaVisibleState> areaOpenState = new List<MapAreaVisibleState>();

            Datapool.Staticdata.Maplist mapSd = DATAPOOL.ROOT.Maplist.findById(mapId.ToString());

            if (mapSd == null)
            {
                CodexUtil.ELog("MapIdError " + mapId);
                return areaOpenState;
            }

            for(int i = 0; i < mapSd.area_id.Length; i++)
            {
                Datapool.Staticdata.Arealist areaSd = null;
                var sd_Id = mapSd.area_id[i];
                // An area id of 0 marks an empty slot and is skipped without a lookup, as is an id
                // not found in the area table.
                if(sd_Id != 0)
                {
                    areaSd = DATAPOOL.ROOT.Arealist.findById(mapSd.area_id[i].ToString());
                }

                if(areaSd == null)
                {
                    continue;
                }

                map_t rootMap = null;
                if (DATAPOOL.ROOT.map != null && DATAPOOL.ROOT.map.Count > 0)
                {
                    // Player progress for this map; both rootMap and rootArea stay null when there
                    // is no progress data, and the null is passed on as is.
                    rootMap = DATAPOOL.ROOT.map.FirstOrDefault(x => x.map_id == mapSd.ID);
                }

                area_t rootArea = null;
                if(rootMap != null)
                {
                    rootArea = rootMap.area.FirstOrDefault(x => x.id == areaSd.ID);
                }

                MapAreaVisibleState areaInfo = new MapAreaVisibleState
                {
                    AreaId = areaSd.ID,
                    MapId = mapSd.ID,
                };

                if (UnlockConditionChecker.IsUnlocked(mapSd.ID,
                                                      areaSd.open_type,
                                                      areaSd.open_id,
                                                      areaSd.open_id2))
                {
                    // Clearing an area makes it fully visible even if its mosaic_type would
                    // otherwise hide it.
                    if(UnlockConditionChecker.IsClearedArea(rootArea, areaSd))
                    {
                        areaInfo.VisibleState = AreaVisibleState.VisibleArea;
                    }
                    else if(areaSd.mosaic_type.Equals("0"))
                    {
                        areaInfo.VisibleState = AreaVisibleState.VisibleArea;
                    }
                    else
                    {
                        areaInfo.VisibleState = AreaVisibleState.MosaicedVisibleArea;
                    }
                }
                else
                {
                    areaInfo.VisibleState = AreaVisibleState.InvisibleArea;
                }

                areaOpenState.Add(areaInfo);
            }

            return areaOpenState;
        }

        /// <summary>
        /// Lists areas that were not fully visible before (hidden or mosaiced) and are fully
        /// visible now. With no saved snapshot the result is empty. Example: previous {A: Mosaiced,
        /// B: Visible}, current {A: Visible, B: Visible} gives a single DiscoverAreaEffect for A.
        /// An area missing from previous never appears in the result.
        /// </summary>
        public static List<MapAreaVisibleStateChangeInfo> GetAreaVisibleStateChange(
                                                                List<MapAreaVisibleState> previous,
                                                                List<MapAreaVisibleState> current)
        {
            List<MapAreaVisibleStateChangeInfo> areaChangeInfoList = new List<MapAreaVisibleStateChangeInfo>();

            if(previous == null)
            {
                return areaChangeInfoList;
            }

            var invisibleArea = previous
                       .Where(x => x.VisibleState != AreaVisibleState.VisibleArea)
                       .Select(x => x.AreaId)
                       .ToArray();

            var visibleArea = current.Where(x => x.VisibleState == AreaVisibleState.VisibleArea);
            var recent = visibleArea.Where(x => invisibleArea.Contains(x.AreaId))
                                    .Select(x => x.AreaId).ToArray();

            foreach(var item in recent)
            {
                var data = new MapAreaVisibleStateChangeInfo()
                {
                    AreaId = item,
                    EffectType = AreaVisibleStateChangeEffectType.DiscoverAreaEffect,
                };

                areaChangeInfoList.Add(data);
            }

            return areaChangeInfoList;
        }

        /// <summary>
        /// 前回マップエリア公開状態保存していればロードする。
        /// </summary>
        /// <returns>前回マップ公開状態 / NULL: 保存していない場合NULL。</returns>
        public static List<MapAreaVisibleState> LoadPreviousAreaVisibleState(int mapId)
        {
            // An empty or missing string counts as no snapshot and yields null, which
            // GetAreaVisibleStateChange treats as nothing changed.
            var areaInfoJson = PlayerPrefsData.GetAreaStateJson(mapId);
            if(!string.IsNullOrEmpty(areaInfoJson))
            {
                return JsonConvert.DeserializeObject<List<MapAreaVisibleState>>(areaInfoJson);
            }
            return null;
        }

        public static void WriteAreaVisibleState(int mapId, List<MapAreaVisibleState> visibleStateList)
        {
            // Nothing is written for a non-positive map id or an empty list, so an earlier
            // snapshot is kept in those cases.
            if(mapId > 0 && visibleStateList != null  && visibleStateList.Count > 0)
            {
                var areaInfoJson = JsonConvert.SerializeObject (visibleStateList);
                PlayerPrefsData.SetAreaStateJson(mapId, areaInfoJson);
            }
        }
    }
}
