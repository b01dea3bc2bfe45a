/*
 * Plays the boss-battle warning intro. Awake finds the named children and the three White stripes.
 * The Start coroutine waits for a sound effect to load, plays it, shakes the battle camera, and
 * runs a nested tween timeline. That timeline starts only after the background has opened
 * vertically. Inside it, a warning glow pulses, the white stripes sweep in a staggered sequence,
 * and everything zooms and fades out. The final fade-out of the dark backdrop reports completion,
 * destroys the object and stops the camera shake.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using System;
using System.Collections;
using UniRx;
using AbodeUtil;
using Cross;

namespace Codex
{
    public class BossAppearance : TweenEffectBase
    {
        private const int SE_ID = 218;
        RectTransform _Bg;
        RectTransform _Background;
        RectTransform _BossBattle;
        RectTransform _Warning;
        RectTransform _WarningBlor;
        /// <summary>
        /// Filled in Awake from children named White0, White1 and White2, so its length must match
        /// the number of such children.
        /// </summary>
        RectTransform[] _White = new RectTransform[3];

        void Awake()
        {
            _Bg = transform.GetComponent<RectTransform>();
            _Background = transform.FindChild("Back").GetComponent<RectTransform>();
            _BossBattle = _Background.Find("BossBattle").GetComponent<RectTransform>();
            _Warning = _Background.Find("Warning").GetComponent<RectTransform>();
            // The blur is a child named Warning nested under Warning.
            _WarningBlor = _Background.Find("Warning/Warning").GetComponent<RectTransform>();
            for (int i = 0; i < _White.Length; i++)
            {
                _White[i] = _Background.Find("White" + i).GetComponent<RectTransform>();
            }

        }

        IEnumerator Start()
        {
            //初期化
            _Background.SetScaleY(0f);
            _Bg.GetComponent<Image>().SetAlpha(0);

            float time = 0.5f;

            // Start is a coroutine so that the whole effect waits here until the sound has
            // finished loading.
            yield return SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID).StartAsCoroutine();
            SingletonBase<SePlayer>.Instance.Play(SE_ID);

            var battleCamera = BattlePlayer.Instance.Controller3D.BattleCamera;
            var camera = battleCamera.GetComponent<BattleMainCamera>().Camera;
            // Kept in a local so the final callback can stop the shake that was started on the
            // next line.
            var shake = camera.GetComponent<Shake>();
            StartCoroutine(BattleStageUtils.PlayShake(camera.gameObject, Shake.ShakeType.tender, 4f));

            LeanTween.alpha(_Bg, 1, time * 2).setEase(LeanTweenType.easeOutSine);
            // Everything in this callback is timed from the moment the background finishes
            // opening, 0.5 s after the sound plays.
            LeanTween.scaleY(_Background.gameObject, 1, time).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
            {
                LeanTween.scaleX(_WarningBlor.gameObject, 1.15f, time);
                LeanTween.alpha(_WarningBlor, 0f, time).setDelay(time / 2).setEase(LeanTweenType.easeOutSine);
                // Ticks at 0, 1, 2, 3 … seconds, and the Where filter passes only 0, 1 and 2,
                // giving three pulses. The timer itself keeps ticking until AddTo disposes it with
                // the object.
                Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
                          .Where(num => num < 3)
                          .AsObservable()
                          .Subscribe(current =>
                    {
                        LeanTween.scaleX(_WarningBlor.gameObject, 1.15f, time);
                        LeanTween.alpha(_WarningBlor, 0f, time).setDelay(time / 2).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                        {
                            // Each pulse resets the glow to alpha 0.5 and X scale 1, so the next
                            // pulse starts from the same state.
                            _WarningBlor.GetComponent<Image>().SetAlpha(0.5f);
                            _WarningBlor.SetScaleX(1);
                        });
                    })
                          .AddTo(this.gameObject);
                // The stripes are staggered by delay: White0 starts at once, White1 at 0.8 s and
                // White2 at 2.0 s after the open. Each of the later two snaps to Y scale 1 and
                // then stretches to 1.2.
                LeanTween.alpha(_White[0], 0, time * 2);
                LeanTween.scaleY(_White[0].gameObject, 1.2f, time * 2);

                LeanTween.alpha(_White[1], 0f, time * 3).setDelay(time * 1.6f);
                LeanTween.scaleY(_White[1].gameObject, 1f, time).setDelay(time * 1.6f);
                LeanTween.scaleY(_White[1].gameObject, 1.2f, time * 2).setDelay(time * 2.6f);

                LeanTween.alpha(_White[2], 0f, time * 3).setDelay(time * 4f);
                LeanTween.scaleY(_White[2].gameObject, 1f, time).setDelay(time * 4f);
                LeanTween.scaleY(_White[2].gameObject, 1.2f, time * 2).setDelay(time * 5f);

                // The zoom runs 3 s, while the background, the warning and the title all fade out
                // during 2.5 to 3.0 s.
                LeanTween.scale(_Background, new Vector3(1.3f, 1.3f, 1.3f), time * 6).setEase(LeanTweenType.easeInExpo);
                LeanTween.alpha(_Background, 0f, time).setDelay(time * 5f);
                LeanTween.alpha(_Warning, 0f, time).setDelay(time * 5f);
                LeanTween.alpha(_WarningBlor, 0f, time).setDelay(time * 5f);

                LeanTween.alpha(_BossBattle, 0f, time).setDelay(time * 5f);
                // The title's 3 s zoom is the step that ends the effect. Its callback fades the
                // dark backdrop out over 0.5 s and only then finishes.
                LeanTween.scale(_BossBattle, new Vector3(1.5f, 1.5f, 0), time * 6).setEase(LeanTweenType.easeInCirc).setOnComplete(() =>
                {
                    LeanTween.alpha(_Bg, 0, time).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                    {
                        OnCompleteEffect();
                        this.gameObject.Destroy();
                        // Uses the captured local shake. The camera shake is stopped at the very
                        // end, after the effect is reported done.
                        shake.StopShake();
                    });
                });
            });
        }

        void Update()
        {

        }
    }


}
