/*
 * Plays the transition banner shown when the next boss area starts. AreaNumber selects which
 * numeral sprite is shown. Start resets alphas and positions, then launches independent tweens.
 * One of them, on BattleChangeEffect, destroys the object about 2.7 s in. Another fades the
 * CanvasGroup from 1.7 s to 2.7 s and reports completion.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;
using AbodeUtil;

namespace Codex
{
    public class BossChangeEffectController : TweenEffectBase
    {
        [SerializeField]
        RectTransform BattleChangeEffect;
        [SerializeField]
        RectTransform Background;
        [SerializeField]
        RectTransform DataTransfer;
        [SerializeField]
        RectTransform Target;
        [SerializeField]
        RectTransform NextAreaNumber;
        [SerializeField]
        RectTransform Number;

        /// <summary>
        /// Read only in Start, so it must be assigned before the first frame. For example, a value
        /// of 3 loads the sprite "boss_title_moji3".
        /// </summary>
        int areaNumber = 1;
        public int AreaNumber
        {
            get { return areaNumber; }
            set { areaNumber = value; }
        }

        void Start()
        {
            //初期化
            BattleChangeEffect.GetComponent<Image>().SetAlpha(0);
            Background.GetComponent<Image>().SetAlpha(0);
            DataTransfer.GetComponent<Image>().SetAlpha(0);
            Target.GetComponent<Image>().SetAlpha(0);

            Number.SetImage(SpriteLoader.loadSprite("boss_title_moji" + areaNumber));

            // NextAreaNumber starts at anchored X -800 and Target starts at X 20. The tweens below
            // then move them.
            NextAreaNumber.SetAnchoredPosX(-800);
            Target.SetAnchoredPosX(20);

            // Fades in over 0 to 1 s, waits 0.7 s, and fades out over 1.7 to 2.7 s. The object is
            // destroyed when that fade-out ends.
            LeanTween.alpha(BattleChangeEffect, 0.6f, 1).setOnComplete(_ =>
            {
                LeanTween.alpha(BattleChangeEffect, 0, 1).setDelay(0.7f).setOnComplete(x => this.gameObject.Destroy());
            });

            LeanTween.alpha(Background, 1, 0.5f);
            LeanTween.alpha(DataTransfer, 1, 0.5f).setDelay(0.5f).setOnComplete(x =>
            {
                LeanTween.alpha(DataTransfer, 0, 1).setDelay(1f);
            });

            // Slides in to (-50, 0) within 0.5 s, then slides out to (800, 0) during 1.9 to 2.4 s.
            LeanTween.move(NextAreaNumber, new Vector2(-50, 0), 0.5f).setEase(LeanTweenType.easeOutCubic).setOnComplete(_ =>
            {
                LeanTween.move(NextAreaNumber, new Vector2(800, 0), 0.5f).setDelay(1.4f).setEase(LeanTweenType.easeOutCubic);
            });

            LeanTween.alpha(Target, 1, 0.5f).setDelay(0.8f);
            LeanTween.move(Target, new Vector2(185, 0), 0.5f).setDelay(0.8f);

            var canvasGroup = GetComponent<CanvasGroup>();
            // Fades the whole group from 1 to 0 during 1.7 to 2.7 s. OnCompleteEffect is tied to
            // this tween rather than to the destroy callback.
            var tween = LeanTween.value(gameObject, 1f, 0f, 1f).setOnUpdate(value => canvasGroup.alpha = value).setDelay(1.7f);
            tween.onComplete = () => OnCompleteEffect();
        }
    }
}
