/*
 * Slides a command button layer and resizes its cancel area. The cancel view's width switches
 * between 300 and 20 while its height is kept. The retract methods tween the anchored X with
 * DOTween to the layer width minus 36, or back to 0. SlideIn first shifts the layer one width to
 * the right, then moves it to X 0 with LeanTween. Each async method returns an observable that
 * fires when its tween completes.
 */
using UniRx;
using UnityEngine;
using DG.Tweening;

using TouchScript.Gestures;
using Datapool.Staticdata;
using Datapool.DataMaster;

namespace Codex
{
    public class ButtonLayerAnim : Object2D
    {
	    [SerializeField]
	    private RectTransform cancelView;

		[SerializeField]
		private float retractMoveSpeed = 0.2f;

		[SerializeField]
		private LeanTweenType commandViewOpenTween = LeanTweenType.easeInQuad;

		public void BigCancelView()
		{
			var size = cancelView.sizeDelta;
			size.Set (300f, size.y);
			cancelView.sizeDelta = size;
		}

		public void SmallCancelView()
		{
			var size = cancelView.sizeDelta;
			size.Set (20f, size.y);
			cancelView.sizeDelta = size;
		}

        public IObservable<Unit> CloseViewWithRetractAsync()
        {
            // The target X is derived from the layer's own width: with a width of 400, the
            // anchored X ends at 364.
            return rect.DOAnchorPosX(rect.rect.width - 36f, retractMoveSpeed).SetEase(Ease.InQuad).onCompleteAsObservable().AsUnitObservable();
        }

        public IObservable<Unit> OpenViewWithRetractAsync()
        {
            return rect.DOAnchorPosX(0f, retractMoveSpeed).SetEase(Ease.InQuad).onCompleteAsObservable().AsUnitObservable();
        }

        public IObservable<LTDescr> SlideIn()
        {
            // The shift equals the layer's width, so the slide always covers one full width.
            rect.SetPositionX(rect.localPosition.x + rect.sizeDelta.x);
            var size = cancelView.sizeDelta;
            // Also narrows the cancel view to 20, as SmallCancelView does.
            size.Set (20f, size.y);
            cancelView.sizeDelta = size;

            // The current anchored Y is kept, so only X animates.
            var ldScr = LeanTween.move(rect, new Vector2(0f, rect.anchoredPosition.y), retractMoveSpeed).setEase(commandViewOpenTween);
            return ldScr.OnCompleteAsync();
        }

    }
}
