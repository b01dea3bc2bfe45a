/*
 * Plays the stage-clear celebration as a coroutine of sequential phases. The phases are: dim the
 * background, grow the "stage clear" text with its blur and line, then a speed-clear phase, then a
 * first-clear phase. Each of the last two phases waits for its optional animation to end and for
 * the blur fade. IsSpeedClear and IsFirstClear are read only when the coroutine reaches their
 * phases, not in Start. After the last phase the effect reports completion and destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using System.Collections;
using Codex;
using AbodeUtil;
using UniRx;

namespace Codex
{
    public class StageClearEffectController : TweenEffectBase
    {
        [SerializeField]
        RectTransform _myRect;
        [SerializeField]
        RectTransform _StageClear;
        [SerializeField]
        RectTransform _Blor;
        [SerializeField]
        RectTransform _Line;
        [SerializeField]
        RectTransform _Obi;
        [SerializeField]
        GameObject _Particle;
        [SerializeField]
        RectTransform _ParticlePos;

        [SerializeField]
        GameObject speedClear;
        [SerializeField]
        GameObject firstClear;

        /// <summary>
        /// Read roughly 1.75 s into the coroutine, after the 0.25 s dim and the 1.5 s text scale,
        /// so it can still be set after Start.
        /// </summary>
        [ReadOnly]
        public bool IsSpeedClear;
        [ReadOnly]
        public bool IsFirstClear;

        void Start()
        {

            //初期化
            _myRect.GetComponent<Image>().SetAlpha(0f);
            _StageClear.GetComponent<Image>().SetAlpha(0f);
            _Blor.GetComponent<Image>().SetAlpha(0f);
            _Line.SetScaleX(0);
            _Obi.SetScaleX(0f);
            //拡大率
            _StageClear.SetScale(new Vector3(0.5f, 0.5f, 1f));
            //コルーチンをスタートする
            StartCoroutine(EffectCoroutine());

        }

        /// <summary>
        /// コルーチン版演出
        /// </summary>
        /// <returns></returns>
        IEnumerator EffectCoroutine()
        {
            // Every duration below is a multiple of this value, for example time * 0.25 is 0.25 s.
            float time = 1;

            //背景のアルファを変化させる
            var alphaTween = LeanTween.alpha(_myRect, 0.5f, time * 0.25f).setEase(LeanTweenType.easeInQuart);
            // The coroutine waits here until the dim finishes.
            yield return alphaTween.OnCompleteAsync().StartAsCoroutine();

            //文字を拡縮させる
            LeanTween.alpha(_StageClear, 1, time * 1.5f).setDelay(0.1f).setEase(LeanTweenType.easeInQuart);
            LeanTween.alpha(_Blor, 0.6f, time * 1.5f).setDelay(0.1f).setEase(LeanTweenType.easeInQuart);
            // Delayed by 1.5 s, so the blur's growth runs on through the next phase rather than
            // within this one.
            LeanTween.scale(_Blor, new Vector3(1.2f, 1.2f, 0), time * 2).setDelay(time * 1.5f).setEase(LeanTweenType.easeOutCirc);
            LeanTween.scaleX(_Line.gameObject, 1, time * 1.5f - 0.3f).setDelay(0.3f).setEase(LeanTweenType.easeInExpo);
            var scaleTween = LeanTween.scale(_StageClear, new Vector3(1f, 1f, 1f), time * 1.5f);
            scaleTween.setEase(LeanTweenType.easeInExpo);
            // The coroutine waits for the text to reach full size, 1.5 s, before showing the clear
            // extras.
            yield return scaleTween.OnCompleteAsync().StartAsCoroutine();
            //スピードを演出を表示
            //エフェクト表示
            IObservable<Unit> spclear;
            if (IsSpeedClear)
            {
                //スピードクリア
                speedClear.SetActive(true);
                // FirstOrDefault completes after the first end-of-animation event. If that event
                // never arrives, the WhenAll below never finishes.
                spclear = speedClear.GetComponent<UnityAnimationBase>().onEndAnimation().AsUnitObservable().FirstOrDefault();
            }
            else
            {
                //通常クリア
                spclear = Observable.Empty<Unit>();
            }

            //エフェクト表示
            _Particle.SetActive(true);
            _ParticlePos.SetPositionZ(-80f);

            //線を伸ばす
            LeanTween.scaleX(_Obi.gameObject, 1, time / 10f).setEase(LeanTweenType.easeInExpo);
            //文字のブラーを消す
            alphaTween = LeanTween.alpha(_Blor, 0f, time * 1.5f).setEase(LeanTweenType.easeInQuart);

            // Continues only when both the speed-clear animation and the 1.5 s blur fade have
            // completed.
            yield return Observable.WhenAll(spclear, alphaTween.OnCompleteAsync().AsUnitObservable())
                                   .StartAsCoroutine();

            //ファーストクリアを演出を表示
            //エフェクト表示
            IObservable<Unit> fstclear;
            if (IsFirstClear)
            {
                //ファーストクリア
                firstClear.SetActive(true);
                // Same pattern as the speed-clear phase, waiting for the first end-of-animation
                // event.
                fstclear = firstClear.GetComponent<UnityAnimationBase>().onEndAnimation().AsUnitObservable().FirstOrDefault();
            }
            else
            {
                fstclear = Observable.Empty<Unit>();
            }

            //エフェクト表示
            _Particle.SetActive(true);
            _ParticlePos.SetPositionZ(-80f);

            //線を伸ばす
            LeanTween.scaleX(_Obi.gameObject, 1, time / 10f).setEase(LeanTweenType.easeInExpo);
            //文字のブラーを消す
            alphaTween = LeanTween.alpha(_Blor, 0f, time * 1.5f).setEase(LeanTweenType.easeInQuart);

            yield return Observable.WhenAll(fstclear, alphaTween.OnCompleteAsync().AsUnitObservable())
                                   .StartAsCoroutine();


            // Reached only after both clear phases have finished.
            OnCompleteEffect();
            gameObject.Destroy();
        }
    }
}
