/*
 * Arrow that points toward a map icon while that icon is out of view. It acts as the icon's
 * visibility observer. When the icon becomes invisible, it fades in and starts a per-frame
 * subscription that places the arrow at the icon, clamps it inside TrackingRect and turns it
 * toward the icon. When the icon becomes visible again, it fades out and the subscription is
 * disposed. SetQuestType chooses the mark and arrow sprites for types 1 to 3.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    /// <summary>
    /// 位置情報追跡する矢印
    /// </summary>
    public class EventPositionTrackingArrow : MonoBehaviour, IConVisibleObserver
    {
        [SerializeField]
        private Image ArrowImage;
        [SerializeField]
        private Image EventMarkImage;

        /// <summary>
        /// 追跡するアイコンのRectTransform
        /// </summary>
        public RectTransform TargetIconRectTransform;

        /// <summary>
        /// 表示のトリミングをする為の親背景
        /// </summary>
        public RectTransform TrackingRect;

        /// <summary>
        /// 自身のRectTransform
        /// </summary>
        private RectTransform myRectTransform;

        /// <summary>
        /// Non-null only while tracking; it also stops a second per-frame subscription from
        /// starting.
        /// </summary>
        private CompositeDisposable trackingDisposable;

        private Camera cam;
        /// <summary>
        /// Reused every frame for the clamped anchored position.
        /// </summary>
        private Vector2 offset;

        private void Start()
        {
            // Cached here, so an invisibility callback before Start finds myRectTransform null and
            // skips tracking.
            cam = ScreenBase.GetDefaultCamera();
            myRectTransform = GetComponent<RectTransform>();
        }

        public void SetQuestType(int type)
        {
            // For a type other than 1, 2 or 3, both names stay empty when passed to loadSprite.
            string imageName = string.Empty;
            string arrowType = string.Empty;

            switch (type)
            {
                case 1:
                    imageName = "m_outside_sub";
                    arrowType = "m_outside_1";
                    break;
                case 2:
                    imageName = "m_outside_sub2";
                    arrowType = "m_outside_2";
                    break;
                case 3:
                    imageName = "m_outside_sub3";
                    arrowType = "m_outside_3";
                    break;

            }
            EventMarkImage.sprite = SpriteLoader.loadSprite(imageName);
            ArrowImage.sprite = SpriteLoader.loadSprite(arrowType);

            // Native size sets sizeDelta, which the tracking loop uses to keep the arrow inside
            // TrackingRect.
            EventMarkImage.SetNativeSize();
            ArrowImage.SetNativeSize();

        }

        /// <summary>
        /// 表示状態になった時のコールバック
        /// </summary>
        public void OnBecameIConVisible()
        {
            // Hides the arrow and stops tracking, because the icon itself can be seen.
            SetVisibleAnimation(false);
            if (trackingDisposable != null)
            {
                trackingDisposable.Dispose();
                trackingDisposable = null;
            }
        }

        private void SetVisibleAnimation(bool isVisible)
        {
            float alpha = 0;
            if (isVisible)
                alpha = 1;

            float time = 0.1f;

            if (ArrowImage != null)
            {
                // Cancelling first stops an earlier fade in the opposite direction from fighting
                // this one.
                LeanTween.cancel(ArrowImage.gameObject);
                LeanTween.alpha(ArrowImage.rectTransform, alpha, time);
            }

            if (EventMarkImage != null)
            {
                LeanTween.cancel(EventMarkImage.gameObject);
                LeanTween.alpha(EventMarkImage.rectTransform, alpha, time);
            }
        }


        /// <summary>
        /// 表示から見えなくなった時のコールバック
        /// </summary>
        public void OnBecameIConInvisible()
        {
            SetVisibleAnimation(true);
            // Starts only when not already tracking and all three transforms are set.
            if (trackingDisposable == null&&
                TargetIconRectTransform!=null &&
                myRectTransform!=null&&
                TrackingRect!=null)
            {
                trackingDisposable = new CompositeDisposable();
                //矢印の位置追跡を始める
                Observable.EveryUpdate().Subscribe(_ =>
                {
                    if(TargetIconRectTransform != null)
                    {
                        // Taken before the arrow moves, so this is the icon's own screen point.
                        Vector2 targetPos = RectTransformUtility.WorldToScreenPoint(
                            cam, TargetIconRectTransform.position);
                        //自身の位置をワールド空間で対象の位置へ
                        myRectTransform.position = TargetIconRectTransform.position;

                        //アンカーポジションの補正
                        offset.x = Mathf.Min(
                            myRectTransform.anchoredPosition.x, TrackingRect.rect.width - (
                            myRectTransform.sizeDelta.x / 2));
                        // Together with the min above, this caps x at TrackingRect's width minus
                        // half the arrow width and floors y at minus the height plus half the
                        // arrow height.
                        offset.y = Mathf.Max(
                            myRectTransform.anchoredPosition.y, -TrackingRect.rect.height + (
                            myRectTransform.sizeDelta.y / 2));
                        // With the next line, x ends in [w/2, width − w/2] and y in [−height +
                        // h/2, −h/2], which fits a top-left anchor. For example, width 600 and
                        // arrow width 80 clamp x 700 to 560 and x −20 to 40.
                        offset.x = Mathf.Max(offset.x, myRectTransform.sizeDelta.x / 2);
                        offset.y = Mathf.Min(offset.y, -myRectTransform.sizeDelta.y / 2);
                        myRectTransform.anchoredPosition = offset;

                        //矢印の方向を対象に向ける
                        Vector2 diffPos = targetPos - RectTransformUtility.WorldToScreenPoint(
                            cam, myRectTransform.position);
                        // Rotates the up axis onto the screen-space direction from the clamped
                        // arrow to the icon.
                        ArrowImage.rectTransform.localRotation = Quaternion.FromToRotation(
                            Vector3.up, diffPos.normalized);
                    }

                }).AddTo(trackingDisposable);
            }
        }

        private void OnDestroy()
        {
            if (trackingDisposable != null)
            {
                // Disposes the per-frame subscription along with the object.
                trackingDisposable.Dispose();
                trackingDisposable = null;
            }
        }
    }
}
