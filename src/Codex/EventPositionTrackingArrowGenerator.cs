/*
 * Creates position-tracking arrows for the quest icons on a map. Generate runs as a coroutine. It
 * destroys arrows from the previous call, waits a frame, and loads the arrow prefab from an asset
 * bundle on first use. Then, for each quest icon and each quest target area icon, it instantiates
 * an arrow, sets its sprites, bounds and target. It also registers the arrow as that icon's
 * visibility observer, so the icon's callbacks drive it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace Codex
{
    /// <summary>
    /// クエスト表示
    /// </summary>
    public class EventPositionTrackingArrowGenerator : MonoBehaviour
    {
        //位置情報追跡する矢印のプレハブ
        private GameObject iconPrefab;
        //生成した矢印のリスト
        private List<GameObject> arrowObjList = new List<GameObject>();


        /// <summary>
        /// Drops references only; any arrows already created are not destroyed here.
        /// </summary>
        private void OnDestroy()
        {
            iconPrefab = null;
            arrowObjList.Clear();
        }


        /// <summary>
        /// 自身が表示しているクエストのアイコンに対して、位置追跡するアイコンを生成する
        /// </summary>
        public IEnumerator Generate(
            List<QuestIconInfo> questIconList,
            List<AreaIconInfo> questTargetAreaIconList,
            RectTransform trackingRect
            )
        {
            foreach (var obj in arrowObjList)
            {
                Destroy(obj);
            }

            // Destroy takes effect at the end of the frame, so waiting one frame clears old arrows
            // before new ones are made.
            yield return null;

            arrowObjList.Clear();

            // Loaded once and cached for later calls.
            if (iconPrefab == null)
            {
                yield return AssetLoader.fromAB<GameObject>(
                    "Screen/Map/EventPositionTrackingArrow.prefab").StartAsCoroutine(icon =>
                    {
                        iconPrefab = icon;
                    });
            }

            foreach (var questIcon in questIconList)
            {
                //アイコン生成
                var obj = Instantiate(iconPrefab);
                obj.name = "EventQuestPosTracker";

                var questListInfo = DatapoolFinderEx.findById<
                    Datapool.Staticdata.Questlist, string>(
                    DATAPOOL.ROOT.Questlist, questIcon.QuestId.ToString());

                // A quest with no Questlist entry is skipped without setting up its tracker or
                // adding it to the list.
                if (questListInfo == null)
                    continue;

                var tracker = obj.GetComponent<EventPositionTrackingArrow>();
                tracker.SetQuestType(questListInfo.type);

                tracker.TrackingRect = trackingRect;
                tracker.TargetIconRectTransform = questIcon.GetComponent<RectTransform>();
                // Registers this arrow as the icon's visibility observer.
                questIcon.Observer = tracker;
                // Places the arrow at 0, 0 within trackingRect until tracking starts.
                MapImageResourceLoader.SetImageObjectPos(obj, 0, 0, trackingRect);
                arrowObjList.Add(obj);
            }//foreach

            //討伐済みの場合 AreaIconInfo 生成しない為、こっちへ持ってきた
            foreach (var areaIcon in questTargetAreaIconList)
            {
                //アイコン生成
                var obj = Instantiate(iconPrefab);
                // Area icons carry their own quest type, so no Questlist lookup is needed here.
                obj.name = iconPrefab.name;
                var tracker = obj.GetComponent<EventPositionTrackingArrow>();
                tracker.SetQuestType(areaIcon.QuestType);

                tracker.TrackingRect = trackingRect;
                tracker.TargetIconRectTransform = areaIcon.GetComponent<RectTransform>();
                areaIcon.Observer = tracker;
                MapImageResourceLoader.SetImageObjectPos(obj, 0, 0, trackingRect);
                arrowObjList.Add(obj);
            }//foreach

        }//Generate

    }
}
