/*
 * Fades its CanvasGroup from 0 to 1 over 0.2 s on Start and leaves it shown. When the fade ends,
 * it pins alpha to 1 and, if a subject was requested, sends one OnNext followed by OnCompleted.
 */
using UnityEngine;
using Codex;
using UniRx;

namespace Codex
{
    [RequireComponent(typeof(CanvasGroup))]
    public class TurnViewAnimationMulti : MonoBehaviour
    {
        private Subject<Unit> turnAnim;

        private CanvasGroup canvasGroup;

        public IObservable<Unit> TurnAnimAsObservable()
        {
            if (turnAnim == null)
            {
                turnAnim = new Subject<Unit>();
            }
            return turnAnim;
        }

        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
        }

        void Start()
        {
            // アニメーション
            LTDescr action = LeanTween.value(gameObject, 0f, 1f, 0.2f).setEase(LeanTweenType.easeOutQuad);
            action.setOnUpdate((float value) =>
            {
                canvasGroup.alpha = value;
            });
            // Nothing here destroys the object, so the view stays visible after the signal.
            action.onComplete = () =>
            {
                canvasGroup.alpha = 1f;
                if (turnAnim != null)
                {
                    turnAnim.OnNext(Unit.Default);
                    turnAnim.OnCompleted();
                }
            };
        }
    }
}
