/*
 * Shows a short "bonus battle" banner alongside a shaking camera. Awake looks up the child
 * RectTransforms by name. Start hides them and then schedules one fixed timeline in steps of 0.4
 * s. PlayWakingCamera runs in parallel, and its callback, not the tweens, decides when
 * OnCompleteEffect fires and the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using AbodeUtil;

namespace Codex
{
    public class BonusEffectController : TweenEffectBase
    {
        RectTransform BonusEffect;
        RectTransform Background;
        RectTransform Target;
        RectTransform BonusBattle;
        RectTransform DataTransfer;

        /// <summary>
        /// These lookups need children named Background, plus Target, BonusBattle and DataTransfer
        /// under it. Awake runs before Start, so the fields are set before the tweens use them.
        /// </summary>
        void Awake()
        {
            BonusEffect = transform.GetComponent<RectTransform>();
            Background = transform.Find("Background").GetComponent<RectTransform>();
            Target = Background.Find("Target").GetComponent<RectTransform>();
            BonusBattle = Background.Find("BonusBattle").GetComponent<RectTransform>();
            DataTransfer = Background.Find("DataTransfer").GetComponent<RectTransform>();
        }

        void Start()
        {
            //初期化
            BonusEffect.GetComponent<Image>().SetAlpha(0);
            Background.GetComponent<Image>().SetAlpha(0);
            DataTransfer.GetComponent<Image>().SetAlpha(0);

            // BonusBattle starts off to the left and slides to local X 0 during 0 to 0.4 s.
            BonusBattle.SetPositionX(-800);
            Target.SetPositionX(20);
            Target.GetComponent<Image>().SetAlpha(0);

            float time = 0.4f;

            LeanTween.alpha(BonusEffect, 0.6f, time);
            LeanTween.alpha(Background, 1, time);
            LeanTween.moveLocalX(BonusBattle.gameObject, 0, time);
            // DataTransfer and Target fade in during 0.4 to 0.8 s.
            LeanTween.alpha(DataTransfer, 1, time).setDelay(time);
            LeanTween.alpha(Target, 1, time).setDelay(time);

            // With a delay of time * 3, every piece leaves during 1.2 to 1.6 s, and BonusBattle
            // slides out to X 800.
            LeanTween.moveLocalX(BonusBattle.gameObject, 800, time).setDelay(time * 3);
            LeanTween.alpha(Target, 0, time).setDelay(time * 3);
            LeanTween.alpha(BonusEffect, 0, time).setDelay(time * 3);
            LeanTween.alpha(Background, 0, time).setDelay(time * 3);
            LeanTween.alpha(DataTransfer, 0, time).setDelay(time * 3);

            // The callback ends the effect, so the effect's lifetime depends on this camera call
            // rather than on the 1.6 s tween timeline.
            BattlePlayer.Instance.Controller3D.PlayWakingCamera(0.35f, 5, () =>
            {
                OnCompleteEffect();
                this.gameObject.Destroy();
            }, 0.1f);

        }
    }
}
