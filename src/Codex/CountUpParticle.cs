/*
 * Drives the particle and icon parts of a count-up effect with DOTween. StartEffect must run
 * first, because it caches the ParticleSystem that VibratoIcon later fades. StartEffect raises the
 * particle pivot, widens the emission cone, and signals once, when the count should start rising.
 * VibratoIcon flashes, scales and shakes an icon, then fades the particles, and signals when all
 * of that completes.
 */
using Codex;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using DG.Tweening;

namespace Codex
{
    public class CountUpParticle : Object2D
    {
        private ParticleSystem pSystem;
        private ParticleSystemRenderer pSystemRenderer;

        [Header("Particle")]
        [Button("test", "viewName")]
        public int viewName;

        [Header("Icon")]
        [SerializeField]
        float shake_duration = .8f;

        [SerializeField]
        float scale_duration = .2f;

        [SerializeField]
        float strength = 15.0f;

        [SerializeField]
        int vibrato = 100;

        [SerializeField]
        float randomize = 180.0f;

        public void test(){

        }
        /// <summary>
        /// パーティクル
        /// </summary>
        public IObservable<Unit> StartEffect(CountUp.debug__ debug)
        {
            // AsyncSubject delivers its single value even to a subscriber that arrives after it
            // completed.
            var subject = new AsyncSubject<Unit>();
            pSystem = GetComponent<ParticleSystem>();
            pSystemRenderer = pSystem.GetComponent<ParticleSystemRenderer>();
            // Particle modules are value-type handles onto the live system, so setting angle on
            // this copy changes the particles.
            var shape = pSystem.shape;

            pSystem.startColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            pSystemRenderer.pivot = new Vector3(0, 0, 0);

            shape.angle = 0f;//開始角度

            var sequence = DOTween.Sequence();
            // Example with defaults: the pivot rises from 0 to 15 over 1.3 s, while the joined
            // angle tween starts at 0.39 s and turns 0 to 30 over 0.3 s.
            sequence.Append(DOVirtual.Float(0.0f, debug.pivotY_end, debug.upper_duration, value => pSystemRenderer.pivot = new Vector3(0, value, 0)));
            //角度変更
            sequence.Join(DOVirtual.Float(0.0f, debug.angle_end, debug.angle_duration, value => shape.angle = value)
                          .SetDelay(debug.upper_duration * debug.angle_delay).OnStart(() => {
                              // カウント上昇するタイミングで
                              subject.OnNext(Unit.Default);
                              subject.OnCompleted();

                          }));


            return subject.AsObservable();
        }
        
        /// <summary>
        /// キャラを震わせる。
        /// </summary>
        public IObservable<Unit> VibratoIcon(Transform _icon, int count, float fadeOut_duration)
        {
            // Expects a child named "White" with an Image; its alpha gives the flash.
            var white = _icon.FindChild("White").GetComponent<Image>();
            var sequence = DOTween.Sequence();
            //点滅フェードイン 
            sequence.Append(white.DOFade(0.5f, shake_duration));//表示時間
            sequence.Join(_icon.DOScale(new Vector3(1.5f, 1.5f, 1), scale_duration));
            // The shake lasts shake_duration × count, so the second group waits for the longest of
            // the three. Example: count 3 gives 2.4 s, and the total is 2.4 + 0.8 = 3.2 s with the
            // default fade. With count 0 the first group takes 0.8 s.
            sequence.Join(_icon.DOShakePosition(shake_duration * count, strength, vibrato, randomize, true));//震える

            //点滅フェードアウト
            sequence.Append(_icon.DOScale(new Vector3(1f, 1f, 1), scale_duration));
            sequence.Join(white.DOFade(0.0f, shake_duration));

            // Uses pSystem set in StartEffect and fades the particles' start alpha from 1 to 0
            // together with the icon returning to normal.
            sequence.Join(DOVirtual.Float(1, 0, fadeOut_duration, value => pSystem.startColor = new Color(1.0f, 1.0f, 1.0f, value)));//フェードアウト
            
            return sequence.onCompleteAsObservable().AsUnitObservable();
        }
    }
}
