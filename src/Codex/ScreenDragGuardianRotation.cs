/*
 * Spins a guardian object around its Y axis as the user drags across its image, then adds an eased
 * spin after a fast swipe. SetDragGuardianRotation must be called first: it stores the target and
 * the image width and attaches the drag, pointer-down and end-drag triggers. Pointer-down cancels
 * any running spin and opens a swipe window. A fast frame during the drag, checked in Update, or a
 * fast last frame at end-drag starts the eased spin through AddDragPower.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;

namespace Codex
{
    public class ScreenDragGuardianRotation : MonoBehaviour
    {
        [SerializeField] float rotationTimeAfterDragEnd = 0.35f;
        [SerializeField] float dragEndRotationValidPow = 12.0f;

        bool onDragDone = true;
        float guardianImageWidth;
        float rotationYpow;
        bool dragging;
        GameObject guardianObject;
        float currentDeltaX;

        void Start()
        {
        }

        void Update()
        {
            // ドラッグ中、ドラッグ終了イベント前に右スワイプが加速されていたら
            // ドラッグ終了加速として扱いたいのでここで処理を書いておく
            if (dragging & !onDragDone & Math.Abs(currentDeltaX) > dragEndRotationValidPow)
            {
                AddDragPower(currentDeltaX);
                currentDeltaX = 0;
                onDragDone = true;
            }
        }

        public void SetDragGuardianRotation(RawImage guardianImage, GameObject guardianObject)
        {
            this.guardianObject = guardianObject;

            // 回転するガーディアン画像のwidthを取得 
            guardianImageWidth = guardianImage.rectTransform.rect.width;

            // ガーディアンのドラッグを検知して回転と回転の速度から回転のイージングを行う
            var otriggerDrag = guardianImage.gameObject.SafeAddComponent<ObservableDragTrigger>();
            otriggerDrag
                .OnDragAsObservable()
                .Subscribe(e =>
                {
                    // The scale is 360 degrees per image width, in the opposite direction: with a
                    // 400-wide image, a delta of 10 turns the object by -9.
                    float rotationY = -e.delta.x * (180 / (guardianImageWidth / 2));
                    guardianObject.transform.Rotate(new Vector3(0f, rotationY));

                    dragging = e.dragging;
                    currentDeltaX = e.delta.x;
                }).AddTo(guardianObject);

            var otriggerDown = guardianImage.gameObject.SafeAddComponent<ObservablePointerDownTrigger>();
            otriggerDown
                .OnPointerDownAsObservable()
                .Subscribe(e =>
                {
                    LeanTween.cancel(guardianObject);
                    dragging = e.dragging;
                    // LeanTween.cancel 後、イージングを開始する事を
                    // ドラッグ終了時のみに行いたい(ドラッグ途中で行うと正しく回りません）
                    onDragDone = false;
                }).AddTo(guardianObject);

            var otriggerDragEnd = guardianImage.gameObject.SafeAddComponent<ObservableEndDragTrigger>();
            otriggerDragEnd
                .OnEndDragAsObservable()
                .Subscribe(e =>
                {
                    // ドラッグ終了時にスワイプしていたら
                    if (Math.Abs(e.delta.x) > dragEndRotationValidPow)
                    {
                        AddDragPower(e.delta.x);
                    }
                    dragging = e.dragging;
                    onDragDone = true;
                    currentDeltaX = 0;
                }).AddTo(this);
        }

        void AddDragPower(float deltaX)
        {
            if (guardianObject != null)
            {
                LeanTween.cancel(guardianObject);

                // Uses the same scale as the drag: a delta of 20 on a 400-wide image starts the
                // spin at -18.
                rotationYpow = -deltaX * (180 / (guardianImageWidth / 2));
                // Each tween update applies the current value as one more rotation step, so the
                // per-update turn shrinks from rotationYpow to 0 over rotationTimeAfterDragEnd
                // seconds.
                Action<float> rotationAction = (rotation) =>
                {
                    guardianObject.transform.Rotate(new Vector3(0f, rotation));
                };
                LeanTween.value(guardianObject, rotationAction, rotationYpow, 0f, rotationTimeAfterDragEnd)
                    .setEase(LeanTweenType.easeOutQuart);
            }
        }

    }

}
