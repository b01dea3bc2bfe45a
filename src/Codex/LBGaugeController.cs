/*
 * Drives a fill-bar gauge capped at MaxSp and tweens both the main bar and the max bar from the
 * old fill ratio to the new one whenever the value changes. Start derives an is-full flag from
 * currentSp and uses its transitions to start or stop the blinking on the max bar's
 * MaxGaugeAnimation. PlayEffect drains the bar while a particle plays and forces the flag false.
 * StopEffect cancels that drain, refills the bar and forces the flag back true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    public class LBGaugeController : Object2D
    {
        /// <summary>
        /// LBバー
        /// </summary>
        [SerializeField]
        Image lbImage;

        /// <summary>
        /// MaxLBバー
        /// </summary>
        [SerializeField]
        Image maxLbImage;

        /// <summary>
        /// SEAL
        /// </summary>
        [SerializeField]
        Image sealMark;

        /// <summary>
        /// SPスキルパーティクル
        /// </summary>
        [SerializeField]
        ParticleSystem spSkillParticle;

        /// <summary>
        /// 現在のリミット値。
        /// </summary>
        [SerializeField]
        IntReactiveProperty currentSp = new IntReactiveProperty();

        /// <summary>
        /// 最大SP
        /// </summary>
        [SerializeField]
        int MaxSp = 100;

        /// <summary>
        /// Start replaces this with a property derived from currentSp, so writes made to this
        /// instance before Start reach no subscriber.
        /// </summary>
        ReactiveProperty<bool> IsMaxReactiveP = new ReactiveProperty<bool>(false);

        protected override void Awake()
        {
            base.Awake();
            sealMark.enabled = false;
        }

        protected override IEnumerator Start()
        {
            var maxGauge = maxLbImage.GetComponent<MaxGaugeAnimation>();

            // MaxSp is read inside the selector on each change, so a later SetMaxSp affects only
            // later values; the flag is not re-evaluated until currentSp changes.
            IsMaxReactiveP = currentSp.Select(x => x == MaxSp).ToReactiveProperty();

            // Subscribing delivers the current flag at once, so with a non-full gauge at start the
            // false branch runs StopAnimation and the max bar begins hidden.
            IsMaxReactiveP
                .Where(x => x)
                .Subscribe(x =>
                {
                    maxGauge.StartAnimation();
                })
                .AddTo(gameObject);


            IsMaxReactiveP
                .Where(x => !x)
                .Subscribe(x =>
                {
                    maxGauge.StopAnimation();
                })
                .AddTo(gameObject);
            yield break;
        }

        /// <summary>
        /// 最大リミットをセットして基準値を変更できる
        /// </summary>
        public void SetMaxSp(int max)
        {
            MaxSp = max;
        }

        /// <summary>
        /// リミットをセットして表示に反映させる
        /// </summary>
        public void SetNewSp(int newSp, bool isCritical)
        {
            // Animates from the last committed value, not from the fill currently on screen, so
            // rapid calls chain from committed values.
            SetSPValue(currentSp.Value, newSp, isCritical);
        }

        /// <summary>
        /// リミットを加算して表示に反映させる
        /// </summary>
        public void AddSp(int addsp)
        {
            // The sum is not checked here; SetSPValue clamps it, so 90 + 30 with MaxSp 100 commits
            // 100.
            SetSPValue(currentSp.Value, currentSp.Value + addsp);
        }

        public void SetSPValue(int beforeSP, int afterSP, bool isCritical=false)
        {
            // Values above MaxSp are clamped before the ratio is taken. For example, with MaxSp
            // 100, beforeSP 40 and afterSP 130, afterSP becomes 100, the rates are 0.4 and 1.0,
            // and the bar tweens from 0.4 to 1.0 over one second.
            afterSP = afterSP <= MaxSp ? afterSP : MaxSp;
            // A zero value gives rate 0 without dividing.
            var beforeRate = beforeSP == 0 ? 0 : (float)beforeSP / (float)MaxSp;
            var currentRate = afterSP == 0 ? 0 : (float)afterSP / (float)MaxSp;
            // Committing before the tween starts makes the completion check below compare against
            // the final value.
            currentSp.Value = afterSP;
            if (isCritical)
            {
                // The max bar is shown for critical updates so it fills along with the main bar.
                // On completion it is hidden again unless the gauge is at its maximum.
                maxLbImage.gameObject.SetActive(true);
            }

            // The tween is keyed to lbImage's GameObject, which is the key StopEffect cancels
            // through LeanTween.cancel.
            LeanTween.value(lbImage.gameObject, beforeRate, currentRate, 1)
                .setOnUpdate((float value) =>
                {
                    lbImage.fillAmount = value;
                    maxLbImage.fillAmount = value;
                })
                .setOnComplete(() =>
                {
                    // currentSp is read when the tween finishes, so if a newer update reached
                    // MaxSp in the meantime, the max bar stays visible.
                    if (currentSp.Value != MaxSp)
                    {
                        maxLbImage.gameObject.SetActive(false);
                    }
                });
        }

        /// <summary>
        /// SP覚醒時の特殊エフェクト
        /// </summary>
        public void PlayEffect(Vector3 pos)
        {
            // Drains the fill from full to empty over the particle system's configured duration.
            var anime = LeanTween.value(lbImage.gameObject, 1f, 0f, spSkillParticle.duration);
            anime.setOnUpdate((float value) =>
            {
                lbImage.fillAmount = value;
            });
            var particle = spSkillParticle.GetComponent<SpSkillParticle>();
            particle.AnimeStart(pos);
            spSkillParticle.Play();
            // Forcing the flag false fires the blink subscriber, which stops and hides the max bar
            // during the effect; the next change of currentSp overwrites this value.
            IsMaxReactiveP.Value = false;
        }

        /// <summary>
        /// SP覚醒エフェクトを止める
        /// </summary>
        public void StopEffect()
        {
            LeanTween.cancel(lbImage.gameObject);
            lbImage.fillAmount = 1;
            // Setting the flag true restarts the max-bar blink even though currentSp is unchanged.
            IsMaxReactiveP.Value = true;

            spSkillParticle.Stop();
            spSkillParticle.Clear();
            var particle = spSkillParticle.GetComponent<SpSkillParticle>();
            particle.Stop();
        }

        /// <summary>
        /// SEALパーツを有効
        /// </summary>
        public void SealedMark()
        {
            sealMark.enabled = true;
        }

        /// <summary>
        /// SEALパーツを無効
        /// </summary>
        public void SealedMarkDisable()
        {
            sealMark.enabled = false;
        }
    }
}
