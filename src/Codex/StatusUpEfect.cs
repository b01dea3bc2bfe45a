using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    /// <summary>
    /// The "+N" pop-up shown over a guardian stat when it rises (level up or a status item): it
    /// floats up and fades out, reports its end once and removes itself.
    /// </summary>
    public class StatusUpEfect : MonoBehaviour
    {
        const float RiseDistance = 30f;
        const float Duration = 1f;
        const float FadeStart = 0.6f;

        [SerializeField]
        private Text valueText;

        private readonly AsyncSubject<GameObject> animationEnd = new AsyncSubject<GameObject>();
        private bool started;

        /// <summary>Shows the gain and starts the pop-up.</summary>
        public void setValue(int value)
        {
            var text = valueText != null ? valueText : GetComponentInChildren<Text>();
            if (text != null)
                text.text = "+" + value;

            if (started)
                return;
            started = true;

            var group = gameObject.GetComponent<CanvasGroup>();
            if (group == null)
                group = gameObject.AddComponent<CanvasGroup>();
            group.alpha = 1f;
            var from = transform.localPosition;
            LeanTween.value(gameObject, 0f, 1f, Duration)
                .setOnUpdate((float t) =>
                {
                    transform.localPosition = from + new Vector3(0f, RiseDistance * t, 0f);
                    group.alpha = t < FadeStart ? 1f : 1f - (t - FadeStart) / (1f - FadeStart);
                })
                .setOnComplete(() =>
                {
                    animationEnd.OnNext(gameObject);
                    animationEnd.OnCompleted();
                    Destroy(gameObject);
                });
        }

        /// <summary>Emits the pop-up's object once when it has finished, then completes.</summary>
        public IObservable<GameObject> AnimationEndAsObservable()
        {
            return animationEnd.AsObservable();
        }
    }
}
