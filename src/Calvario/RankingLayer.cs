/*
 * Slides a ranking panel in from the right, then counts a reward number up from zero. Awake moves
 * the panel 1136 units right of its stored position. The coroutine behind AnimAsync tweens it
 * back, then ticks the text up to the ranking event point.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Codex;

namespace Calvario
{
    public class RankingLayer : Object2D
    {
        [SerializeField] private Text getPointText;
        [SerializeField] private Text pointText;

        //元の場所
        private Vector2 anchorPos;

        protected override void Awake()
        {
            anchorPos = rect.anchoredPosition;
            rect.SetAnchoredPosX(rect.anchoredPosition.x + 1136);
        }

        protected override IEnumerator Start()
        {
            yield break;
        }

        /// <summary>
        /// Passing true cancels every LeanTween in the scene, not only this panel's, and runs their
        /// completion callbacks.
        /// </summary>
        public void Skip()
        {
            //すべての演出をキャンセル
            LeanTween.cancelAll(true);
        }

        //演出開始
        public IObservable<Unit> AnimAsync()
        {
            return Observable.FromCoroutine(() => FameAnimation());
        }

        //獲得ポイント演出
        private IEnumerator FameAnimation()
        {
            var point = DATAPOOL.ROOT.ranking_event_point.reward;

            //右からスライドイン
            var slideAction = LeanTween.move(rect, anchorPos, 0.5f);
            yield return slideAction.OnCompleteAsync().StartAsCoroutine();
            // Snaps to the exact target in case the slide was cancelled midway.
            rect.SetAnchoredPosX(anchorPos.x);

            //獲得ポイント更新
            LTDescr fameAction = LeanTween.value(gameObject, 0, point, 0.5f).setDelay(0.5f);
            fameAction.setOnUpdate((float value) =>
            {
                // Truncates the tweened float, so 12.7 shows as 12.
                getPointText.text = ((int)value).ToString();
            });
            yield return fameAction.OnCompleteAsync().StartAsCoroutine();
            // Writes the exact reward, since the last update may stop short of it.
            getPointText.text = point.ToString();
        }
    }
}
