/*
 * Builds a vertically scrolling stage map from tile data. SetUpTile groups StageTileInfo entries
 * by hLine and adds one road line and one button line per row. It then waits for the road lines to
 * finish and sizes the scroll content. PositionUpdate reads those road rows to scroll toward a
 * target tile, so it needs SetUpTile's rows to exist. The childrenButton and childrenRoad lists
 * keep growing with each SetUpTile call and are not cleared here.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;
using UniRx;

namespace Codex
{
    public class StageMap : Object2D
    {
        /// <summary>
        /// Floor for the scroll content height in SetRect; shorter road content is padded up to
        /// this height.
        /// </summary>
        private const float MIN_HEIGHT = 465f;

        [SerializeField]
        private GameObject RoadContainer = default;

        [SerializeField]
        private GameObject ButtonContainer = default;

        [SerializeField]
        private GameObject resTileLine1 = default;

        [SerializeField]
        private GameObject resTileLine2 = default;

        [SerializeField]
        private RectTransform Scroller = default;

        [SerializeField]
        private CanvasGroup canvasGroup = default;

        private ScrollRect scroll;

        public StageTileInfo[] lineData;

        public List<StageTileLine> childrenButton = new List<StageTileLine>();

        public List<StageTileLine> childrenRoad = new List<StageTileLine>();

        private ScrollRect cachedScrollRect
        {
            get
            {
                return scroll == null ? scroll = GetComponent<ScrollRect>() : scroll;
            }
        }

        private RectTransform rectT;

        private RectTransform cachedRectTransform
        {
            get
            {
                return rectT == null ? rectT = GetComponent<RectTransform>() : rectT;
            }
        }

        protected override IEnumerator Start()
        {
            yield break;
        }

        /// <summary>
        /// Load stage data
        /// </summary>
        public IObservable<Unit> SetUpTile(StageTileInfo[] infos, bool isDown)
        {
            //並列化
            var TilesTaskHolder = new List<StageTileLine>();

            //生成する行ごとのデータを作成
            var GenerateHash = infos.Select((data) => new { data, data.hLine })
                              .GroupBy(data => data.hLine)
                              .ToDictionary(t => t.Key, t => t.Select(v => v.data).ToArray());

            //生成
            foreach (var data in GenerateHash)
            {
                StageTileLine roads = null;
                StageTileLine btns = null;
                // Even hLine rows use resTileLine2 and odd rows use resTileLine1, so row 3 gets
                // resTileLine1. The road and button lines of a row share one prefab and one data
                // array, and differ only by the true/false flag.
                if (data.Key % 2 == 0)
                {
                    roads = RoadContainer.Add(resTileLine2).GetComponent<StageTileLine>();
                    btns = ButtonContainer.Add(resTileLine2).GetComponent<StageTileLine>();
                }
                else
                {
                    roads = RoadContainer.Add(resTileLine1).GetComponent<StageTileLine>();
                    btns = ButtonContainer.Add(resTileLine1).GetComponent<StageTileLine>();
                }

                roads.SetUpLineTile(data.Value, true, isDown);
                btns.SetUpLineTile(data.Value, false, isDown);

                // Only road lines are awaited below; button lines take no part in the completion
                // signal.
                TilesTaskHolder.Add(roads);
                childrenButton.Add(btns);
                childrenRoad.Add(roads);
            }

            //全てのタイルの生成が完了したら動く
            return TilesTaskHolder.Select(x => x.InstantiatedAsObservable())
                   .WhenAll()
                   .DelayFrame(1, FrameCountType.EndOfFrame)
                   .Do(b => SetRect());
        }

        [Button("method", "viewName")]
        public int viewName;

        public float a;
        /// <summary>
        /// Scrolls to field a clamped to 0..1 over half a second, so a = 1.4 scrolls to the top.
        /// </summary>
        public void method()
        {
            cachedScrollRect
            .DOVerticalNormalizedPos(Mathf.Clamp(a, 0f, 1f), 0.5f)
            .onCompleteAsObservable().StartAsCoroutine();
        }

        public IEnumerator PositionUpdate(StageTile target, float duration)
        {
            var viewRect = cachedRectTransform.rect;
            var viewHeight = viewRect.height;

            var scrollHeight = Scroller.rect.height;

            var children = RoadContainer.Children().ToArray();
            // hLine acts as a 1-based index into the road container's children, so row 1 reads
            // child 0.
            var targetY = target.Info.hLine;
            var contentsRect = children.ElementAtOrDefault(targetY - 1).GetComponent<RectTransform>();

            // This row's height stands for every row's height. When IsCheckUp is set and targetY
            // rows fit inside the view height, no scroll happens.
            var contentHeight = contentsRect.sizeDelta.y;

            //表示領域分おきにスクロールする
            if (targetY * contentHeight < viewHeight && target.Info.IsCheckUp)
                yield break;

            // Fraction of the content down to the bottom of the target row. For example, row 4
            // with 100-high rows in 1000-high content gives 0.4, and 1 - 0.4 = 0.6 is used because
            // normalized position 1 is the top.
            var per = (targetY * contentHeight) / scrollHeight;

            yield return cachedScrollRect
            .DOVerticalNormalizedPos(Mathf.Clamp(1f - per, 0f, 1f), duration)
            .onCompleteAsObservable().StartAsCoroutine();
        }

        private void SetRect()
        {
            var progress = 1f;
            var tmp = RoadContainer.GetComponent<RectTransform>();
            // Width follows the road container, and height is at least MIN_HEIGHT, so 300-high
            // road content becomes 465.
            Scroller.sizeDelta = new Vector2(tmp.rect.width, Mathf.Max(tmp.rect.height, MIN_HEIGHT));

            // A value of 1 puts the scroll view at its top after sizing.
            base.gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = progress;
        }

        public IObservable<Unit> FadeInCanvas()
        {
            // Fades the canvas alpha to 1 over 0.1 seconds; the returned observable is built from
            // the tween's completion.
            return canvasGroup.DOFade(1, 0.1f).onCompleteAsObservable().AsUnitObservable();
        }
    }
}
