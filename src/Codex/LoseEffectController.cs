/*
 * Plays the "you lose" screen. The Start coroutine waits for a sound effect to load, then dims the
 * screen and fades and shrinks the label. One second after the shrink ends, it destroys the object
 * and reports completion.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using AbodeUtil;
using UniRx;


namespace Codex
{
    public class LoseEffectController : TweenEffectBase
    {
        private const int SE_ID = 220;
        RectTransform _myRect;
        RectTransform _YouLose;

        void Awake()
        {
            _myRect = transform.GetComponent<RectTransform>();
            _YouLose = transform.FindChild("YouLose").GetComponent<RectTransform>();
        }

        IEnumerator Start()
        {
            //初期化
            _myRect.GetComponent<Image>().SetAlpha(0);
            _YouLose.GetComponent<Image>().SetAlpha(0);
            float time = 1f;

            // Nothing is tweened until the sound has loaded and started.
            yield return SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID).StartAsCoroutine();
            SingletonBase<SePlayer>.Instance.Play(SE_ID);

            LeanTween.alpha(_myRect, 0.5f, time).setEase(LeanTweenType.easeOutSine);
            // The label reaches full alpha in 0.8 s, ahead of the 1 s background dim.
            LeanTween.alpha(_YouLose, 1, time - 0.2f).setEase(LeanTweenType.easeInExpo);

            // Scales the label to 0.7 over 2 s. With the 1 s delayed call that follows, the effect
            // ends at about 3 s after the sound starts.
            LeanTween.scale(_YouLose, new Vector3(0.7f, 0.7f, 0), time * 2).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
            {
                LeanTween.delayedCall(1f, () =>
                {
                    // Unity defers the actual destruction to the end of the frame, so the
                    // OnCompleteEffect call on the next line still runs.
                    Destroy(this.gameObject);
                    OnCompleteEffect();
                });
            });
        }

        void Update()
        {

        }
    }
}
