/*
 * Enemy-specific battle UI made of an HP gauge, a name banner and a fade-out. Start runs the base
 * Start and subscribes to the gauge's death signal, which makes the UI fade out and destroy
 * itself. The HP overrides forward to the gauge. The name banner is either animated once by
 * CreateEnemyName or forced visible by ShowEnemyName, which cancels any running animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using UniRx;
using DG.Tweening;

namespace Codex
{
	public class EnemyUIController : EnemyBaseUIController
	{
        [SerializeField]
        private HPGaugeController hpGauge;
        
        [SerializeField]
        private Image nameBack;
        
        [SerializeField]
        private TextMeshProUGUI nameText;

        protected override IEnumerator Start()
        {
            // The base Start is launched as its own coroutine, not awaited, so the lines below run
            // without waiting for it.
            StartCoroutine(base.Start());
            
            // OnDeadAsync replaces the gauge's subject on every call, so this must be the gauge's
            // only death subscriber. When the gauge reaches zero, this UI fades out and is
            // destroyed.
            this.hpGauge.OnDeadAsync()
                .SubscribeWithState(this, (_, _this) => {
                    _this.FadeAndDestroyUI();
                })
                .AddTo(this.gameObject);
            
            yield break;
        }

        public override void FadeAndDestroyUI()
        {
            base.FadeAndDestroyUI();

            // Needs a CanvasGroup on this object.
            var cg = GetComponent<CanvasGroup>();
            
            CanvasGroup questCanvas = null;
            // The quest mark parent is optional. When it is set and has a CanvasGroup, it fades in
            // step with the enemy UI.
            if (questMarkParent != null)
            {
                questCanvas = questMarkParent.GetComponent<CanvasGroup>();
            }
            
            // Alpha goes from 1 to 0 over one second, and setDestroyOnComplete destroys this
            // GameObject when the tween ends.
            var tween = LeanTween
                .value(gameObject, 1f, 0f, 1f)
                .setOnUpdate((float x) =>
                {
                    cg.alpha = x;
                    if (questCanvas != null)
                        questCanvas.alpha = x;
                })
                .setDestroyOnComplete(true);
        }

        private Sequence seq;
        
        public override void CreateEnemyName()
        {
            // Background and name text fade in together over 0.5 s, hold for 1 s, then fade out
            // together over 0.5 s, which makes 2 s in total. After that the background object is
            // hidden.
            seq = DOTween.Sequence();
            seq.Append(
                this.nameBack.DOFade(1, 0.5f)
                .SetEase(Ease.InBack)
            );
            seq.Join(
                DOVirtual.Float(0, 1, 0.5f, (v) =>
                {
                    Color c = this.nameText.color;
                    c.a = v;
                    this.nameText.color = c;
                })
                .SetEase(Ease.InBack)
            );
            seq.AppendInterval(1f);
            seq.Append(
                this.nameBack.DOFade(0, 0.5f)
                .SetEase(Ease.InBack)
            );
            seq.Join(
                DOVirtual.Float(1, 0, 0.5f, (v) =>
                {
                    Color c = this.nameText.color;
                    c.a = v;
                    this.nameText.color = c;
                })
                .SetEase(Ease.InBack)
            );
            seq.OnComplete(() =>
            {
                this.nameBack.gameObject.SetActive(false);
            });
        }

        public override void ShowEnemyName()
        {
            // Killing the sequence stops it before its completion callback can hide the banner.
            // Both alphas are then forced to 1.
            if (seq != null)
            {
                seq.Kill();
                seq = null;
            }
            this.nameBack.gameObject.SetActive(true);
            this.nameBack.SetAlpha(1);
            var c = this.nameText.color;
            c.a = 1;
            this.nameText.color = c;
        }

        public override void HideEnemyName()
        {
            this.nameBack.gameObject.SetActive(false);
        }
        
        protected override void SetGuardian(EnemyGuardian_Net guardian)
        {
            this.hpGauge.Initialize(maxhp: guardian.maxhp, currentHp: guardian.hp);
            // Builds other than the Japanese one scale the name text by the shared English text
            // scale.
            if (!ApplicationManager.IsJpApp)
            {
                nameText.gameObject.transform.localScale = TextLocalize.ENG_TEXT_SCALE;
            }
            this.nameText.text = GuardianInfo.name;
        }
        
        public override void HpUp(int before, int after)
        {
            this.hpGauge.SetHpUp(before, after);
        }
        
        public override void HpDown(int before, int after, int damage)
        {
            this.hpGauge.SetHpDown(before, after);
        }
        
        public override void SetHp(int after, int part)
        {
            this.hpGauge.SetAfterHp(after);
        }
	}
}
