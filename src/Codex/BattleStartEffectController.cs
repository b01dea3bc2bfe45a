/*
 * Plays the battle-start banner, where a stage title slides in and fades in, then fades out over
 * the scene. SetStage fills in the title text and hides it. StartAnimation then runs the tweens
 * and, after a 2-second timer, hands off to the 3D controller's stage-start camera work. That
 * camera work's completion callback reports the effect as finished and destroys the object.
 * Assigning onSlideIn schedules its own callback independently of StartAnimation.
 */
using System;
using Datapool.Staticdata;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using AbodeUtil;

namespace Codex
{
    public class BattleStartEffectController : TweenEffectBase
    {
        [SerializeField]
        private RectTransform StageName;
        [SerializeField]
        private RectTransform TitleName;
        [SerializeField]
        private RectTransform fadeView;

        /// <summary>
        /// Write-only: each assignment schedules the given callback 3 seconds from the moment of
        /// assignment, whether or not StartAnimation has run.
        /// </summary>
        public Action onSlideIn
        {
            set { LeanTween.delayedCall(3, value); }
        }

        public void SetStage(Stagelist stage)
        {
            // The title reads "<area name> <stage name>", separated by one space.
            var area = stage.AreaList();
            var titleText = TitleName.GetComponent<Text>();
            titleText.text = string.Format("{0} {1}", area.name, stage.name);
            // The text starts invisible so that StartAnimation's 0 to 1 alpha tween is what
            // reveals it.
            titleText.SetAlpha(0);
        }

        public void StartAnimation()
        {
            // Clears any tweens still running on these objects so that calling StartAnimation
            // again restarts cleanly instead of stacking tweens.
            LeanTween.cancel(this.gameObject);
            LeanTween.cancel(StageName.gameObject);
            LeanTween.cancel(TitleName.gameObject);
            const float fadeTime = 1.5f;
            LeanTween.moveLocalX(TitleName.gameObject, 0f, fadeTime);
            var title = TitleName.GetComponent<Text>();
            // Fades the title text in over the same 1.5 s as its slide to local X 0.
            LeanTween.value(TitleName.gameObject, 0f, 1f, fadeTime)
                .setOnUpdate(value =>
                {
                    var color = title.color;
                    color.a = value;
                    title.color = color;
                });
            // The following four tweens all wait out the 1.5 s slide-in, then run for 2 s with
            // easeInCubic, so the fade-out spans 1.5 s to 3.5 s.
            LeanTween.alpha(fadeView, 0f, 2.0f)
                .setDelay(fadeTime)
                .setEase(LeanTweenType.easeInCubic);
            LeanTween.alpha(StageName, 0f, 2.0f)
                .setDelay(fadeTime)
                .setEase(LeanTweenType.easeInCubic);
            LeanTween.textAlpha(TitleName, 0f, 2.0f)
                .setDelay(fadeTime)
                .setEase(LeanTweenType.easeInCubic);
            LeanTween.scale(fadeView, new Vector3(1.5f, 1.5f), 2.0f)
                .setDelay(fadeTime)
                .setEase(LeanTweenType.easeInCubic);
            // Fires at 2 s, while the fade-out is still in progress. AddTo disposes the
            // subscription if the object is destroyed before then.
            Observable
                .Timer(TimeSpan.FromSeconds(2))
                .Subscribe(_ =>
                {
                    //カメラワーク
                    StartCoroutine(BattlePlayer.Instance.Controller3D.ApplyStageStartCameraWork(() =>
                                                                                                {
                        // Runs only once the camera work's callback fires, after the banner
                        // timeline is already under way.
                        OnCompleteEffect();
                        this.gameObject.Destroy();
                                                                                                }));
                })
                .AddTo(gameObject);
        }
    }
}
