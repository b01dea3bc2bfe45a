/*
 * Controls a screen header made of a back button, a status bar and an area of info text.
 * setInfomationText rebuilds the text objects and drives them with one DOTween sequence kept in a
 * field. The status bar is shown, faded or slid in through its CanvasGroup and RectTransform, and
 * the back button slides as the screen's show and hide animation. Each animation returns an
 * observable that completes with its tween, or at once when there is nothing to animate.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

using UniRx;
using UniRx.Triggers;
using DG.Tweening;

namespace Codex
{
    public class ScreenHeader : Object2D, IScreenAnimation
    {
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private StatusBarController status;
        [SerializeField]
        private GameObject headerTextParent;
        [SerializeField]
        private GameObject headerInfoTextRes;

        private Sequence seqAll;

        public StatusBarController StatusBar
        {
            get { return status; }
        }

        #region Action

        public void setActive(bool activeFlag)
        {
            this.gameObject.SetActive(activeFlag);
        }

        public void setInfomationText(String text)
        {
            // A null text leaves the current text and its sequence as they are.
            if (text == null)
            {
                return;
            }

            string[] lines = text.Split('\n');
            // Completes and kills the previous sequence, then destroys its text objects before the
            // new ones are added.
            if (seqAll != null)
            {
                seqAll.Kill(true);
                headerTextParent.Children().Destroy();
            }
            seqAll = DOTween.Sequence();
            // One line, including an empty string, which splits to one element, gets a half tween
            // played once. Two or more lines each get a full tween played in turn, and the whole
            // sequence repeats without end.
            if (lines.Length == 1)
            {
                var o = headerTextParent.Add(headerInfoTextRes).GetComponent<ScreenHeaderText>();
                o.text.text = lines[0];
                seqAll.Append(o.halfTween());
            }
            else
            {
                seqAll.SetLoops(-1);
                foreach (var line in lines)
                {
                    var o = headerTextParent.Add(headerInfoTextRes).GetComponent<ScreenHeaderText>();
                    o.text.text = line;
                    seqAll.Append(o.fullTween());
                }
            }
        }

        public void setBackEnable(bool isEnable)
        {
            backButton.gameObject.SetActive(isEnable);
        }

        public void setStatusEnable(bool isEnable)
        {
            // Enabling restores full opacity, which a fade or slide may have left lower; InitText
            // runs both when enabling and when disabling.
            if (isEnable == true)
            {
                status.GetComponent<CanvasGroup>().alpha = 1.0f;
            }
            status.InitText();
            status.gameObject.SetActive(isEnable);
        }

        public void setInteractable(bool isEnable)
        {
            status.GetComponent<CanvasGroup>().interactable = isEnable;
        }

        public void UpdateContents()
        {
            status.UpdateContents();
        }

        public void UpdateCoinNum()
        {
            status.UpdateCoinNum();
        }

        public IObservable<Unit> FadeStatus(float value, CONSTPARAM.Screensetting.ENUM_transition_type type)
        {
            //トランジション設定毎に実行処理切り分け
            switch (type)
            {
                case CONSTPARAM.Screensetting.ENUM_transition_type.FADE:
                    // Fades the status bar to the given alpha over the hide animation time; any
                    // other transition type gives an observable that completes at once.
                    var seq = status.canvasGroup.DOFade(value, ScreenManager.ScreenHideAnimationTime)
                    .SetEase(Ease.OutQuint)
                    .onCompleteAsObservable()
                    .AsUnitObservable();
                    return seq;
                default:
                    return Observable.Empty<Unit>();
            }
        }

        #endregion

        #region AnimationAction

		public IObservable<Unit> onClickBackButton()
		{
			return backButton.OnClickAsObservable();
		}

		#endregion

        #region IDispatchableScreenAnimation

        public IObservable<Unit> ShowAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type)
        {
            if (!backButton.gameObject.GetActive())
            {
                return Observable.Empty<Unit>();
            }
            float time = ScreenManager.ScreenShowAnimationTime;
            // Slides the back button image from plus half its width to minus half: with a width of
            // 100 it moves from 50 to -50.
            RectTransform tensha = backButton.image.rectTransform;
            var posOffset = tensha.sizeDelta.x / 2.0f;
            tensha.anchoredPosition = new Vector2(posOffset, tensha.anchoredPosition.y);
            var seq = tensha.DOAnchorPosX(posOffset * -1.0f, time)
                   .SetEase(Ease.OutQuint)
                   .onCompleteAsObservable()
                   .AsUnitObservable();
            return seq;
        }

        /// <summary>
        /// ステータスバーの出現アニメーション
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public IObservable<Unit> SlideStatusAnimation(CONSTPARAM.Screensetting.ENUM_transition_type type)
        {
            var rectTransform = status.GetComponent<RectTransform>();
            status.canvasGroup.alpha = 0;
            // The bar starts transparent and shifted by an eighth of its width, 100 for an
            // 800-wide bar, then fades in and slides to 0 at the same time.
            var posOffset = rectTransform.sizeDelta.x / 8.0f;
            rectTransform.SetAnchoredPosX(posOffset);

            // This local sequence is separate from the header text sequence held in the field.
            Sequence seqAll = DOTween.Sequence();
            seqAll.Append(status.canvasGroup.DOFade(1.0f, ScreenManager.ScreenShowAnimationTime).SetEase(Ease.OutQuad));
            seqAll.Join(rectTransform.DOAnchorPosX(0.0f, ScreenManager.ScreenShowAnimationTime).SetEase(Ease.OutQuad));
            return seqAll.onCompleteAsObservable().AsUnitObservable();
        }

        public IObservable<Unit> HideAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type)
        {
            if (!backButton.gameObject.GetActive())
            {
                return Observable.Empty<Unit>();
            }
            float time = ScreenManager.ScreenHideAnimationTime;
            RectTransform tensha = backButton.image.rectTransform;
            var posOffset = tensha.sizeDelta.x / 2.0f;
            // Reverse of the show slide, from minus half the width to plus half, easing in.
            tensha.anchoredPosition = new Vector2(posOffset * -1.0f, tensha.anchoredPosition.y);
            var seq = tensha.DOAnchorPosX(posOffset, time)
                   .SetEase(Ease.InQuint)
                   .onCompleteAsObservable()
                   .AsUnitObservable();
            return seq;
        }

        #endregion
    }
}
