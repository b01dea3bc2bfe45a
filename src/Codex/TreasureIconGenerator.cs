/*
 * Rebuilds the treasure icons on a map. Icons from the previous call are destroyed first. Then one
 * icon is instantiated for each treasure in the static list that is unlocked on this map and, if
 * the player has a record for it, has not used up its play limit. Each icon's TreasureIconInfo
 * receives the ids and coordinates, is positioned within the map scroll area and is added to the
 * caller's list.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System.Linq;

namespace Codex
{
    public class TreasureIconGenerator : MonoBehaviour
    {
        [SerializeField]
        GameObject itemGetDialogPrefab;
        [SerializeField]
        GameObject treasureIconPrefab;

        /// <summary>
        /// Holds every icon object this generator created, so the next Generate call can destroy
        /// them.
        /// </summary>
        List<GameObject> iconObjList = new List<GameObject>();

        private void OnDestroy()
        {
            iconObjList.Clear();
        }

        public IEnumerator Generate(
            List<Datapool.Staticdata.Treasurelist> allTreasuresList,
            treasure_t[] treasures,
            Datapool.Staticdata.Maplist map,

            List<TreasureIconInfo> iconList,
            RectTransform mapScrollArea)
        {
            foreach (var go in iconObjList)
            {
                GameObject.Destroy(go);
            }

            iconObjList.Clear();
            // The caller's list is emptied as well, so after the call it holds only icons from
            // this run.
            iconList.Clear();

            var minedTreasures = new List<treasure_t>();
            // A null array is treated as having no records, so every unlocked treasure gets an
            // icon.
            if (treasures != null)
            {
                minedTreasures = treasures.ToList();
            }


            foreach (var t in allTreasuresList)
            {
                var unlocked = UnlockConditionChecker.IsUnlocked(map.ID,
                    t.open_type, t.open_id, t.open_id2);

            　　//宝箱生成
                var mined = minedTreasures.FirstOrDefault(x => x.id == t.ID);
                if (mined != null)
                {
                    var limit = IsLimit(t, mined);
                    if (unlocked == false || limit == true)
                    {
                        continue;
                    }
                }
                else
                {
                    if (unlocked == false)
                    {
                        continue;
                    }
                }

                var info = this.CreateIconObject(this.treasureIconPrefab, t, map.ID);

                MapImageResourceLoader.SetImageObjectPos(info.gameObject, info.PosX, info.PosY, mapScrollArea);

                iconList.Add(info);
            }

            // All icons are created synchronously above; this only yields one frame before the
            // coroutine ends.
            yield return null;
        }

        private TreasureIconInfo CreateIconObject(GameObject iconPrefab, Datapool.Staticdata.Treasurelist treasureSd, int mapId)
        {

            var go = Object.Instantiate(iconPrefab);
            go.name = treasureSd.name;

            var iconInfo = go.GetComponent<TreasureIconInfo>();
            iconInfo.TreasureId = treasureSd.ID;
            iconInfo.MapId = mapId;
            iconInfo.PosX = treasureSd.pos_x;
            iconInfo.PosY = treasureSd.pos_y;

            iconObjList.Add(go);
            return iconInfo;
        }

		/// <summary>
		/// A play_limit of 0 means no limit. Otherwise the treasure counts as limited once try_num
		/// reaches the limit: with limit 3 and 3 tries this returns true and the icon is skipped.
		/// </summary>
		bool IsLimit(Datapool.Staticdata.Treasurelist treasureSd, treasure_t treasureTable)
        {
            if(treasureSd.play_limit == 0)
            {
                return false;
            }

            return (treasureTable.try_num < treasureSd.play_limit)?false : true;
        }
    }
}
