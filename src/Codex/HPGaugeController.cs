/*
 * Shows a guardian's HP as two sliders and a number, animated with LeanTween, and tracks an Alive,
 * Dying or Dead state. The green bar jumps to the new ratio, while the red bar eases to it over
 * one second as the number counts over the same second. SetHpDown and SetHpUp are the core paths,
 * and SetDamage and SetAfterHp start from the stored CurrentHp. When a gauge whose number is
 * hidden reaches zero, the subject from OnDeadAsync emits once and completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TMPro;
using Codex.CODEX.Web.BattleApi;

namespace Codex
{
	/// <summary>
	/// HPゲージ制御クラス
	/// </summary>
    public class HPGaugeController : Object2D
    {
        [SerializeField]
        private Slider hpRedBar;
        
        [SerializeField]
        private Slider hpGreenBar;
        
        [SerializeField]
        private TextMeshProUGUI hpText;

        [SerializeField]
        private TextMeshProUGUI HpShadow;

        /// <summary>
        /// Starts at 1 so that ratios have a value before Initialize sets the real maximum.
        /// </summary>
        [SerializeField, ReadOnly]
        private float MaxHp = 1;
        
        [SerializeField, ReadOnly]
        private float CurrentHp = 1;

		/// <summary>
		/// ガーディアンの状態（生死）
		/// </summary>
		public ReactiveProperty<GuardianDeadOrAliveState> guardianState 
			= new ReactiveProperty<GuardianDeadOrAliveState>(GuardianDeadOrAliveState.Alive);

		
		/// <summary>
		/// Death signal, raised from SetHpDown's completion callback and completed in OnDestroy.
		/// </summary>
		private UniRx.Subject<Unit> dead = new UniRx.Subject<Unit>();

        /// <summary>
        /// 死亡処理
        /// </summary>
		/// <returns>The async.</returns>
        public IObservable<Unit> OnDeadAsync()
        {
			// Each call replaces the subject, so only the most recent caller is notified.
			dead = new UniRx.Subject<Unit>();
            return dead;
        }

        public bool IsBoss { get; set; }

		/// <summary>
		/// HPゲージの初期化
		/// </summary>
		/// <param name="maxhp">Maxhp.</param>
		/// <param name="currentHp">Current hp.</param>
        public void Initialize(int maxhp, int currentHp)
        {
            // MaxHp is set now, but the bars and text update one frame later through SetHp.
            this.MaxHp = maxhp;
            this.SetHp(maxhp, currentHp);
        }

        private void SetHp(float maxHp, float currentHp) {
            // Deferred to the next frame and skipped entirely if hpText is missing. It animates
            // down from maxHp: max 200 with current 150 moves the red bar from 1.0 to 0.75.
            Observable.NextFrame().Subscribe(_ => {
                if (this.hpText != null) {
                    HpShadow.text =  currentHp.ToString();
                    this.hpText.text = currentHp.ToString();
                    this.SetHpDown(maxHp, currentHp);
                }
            }).AddTo(this.gameObject);
        }

		/// <summary>
		/// HPゲージの減算
		/// </summary>
		/// <param name="damage">Damage.</param>
        public void SetDamage(float damage)
        {
            // Damage 30 with CurrentHp 100 calls SetHpDown(100, 70), which then stores 70 as
            // CurrentHp.
            this.SetHpDown(this.CurrentHp, this.CurrentHp - damage);
        }

        /// <summary>
        /// HPの数値表示が無効か
        /// </summary>
        public bool IsEnemy
        {
            // IsEnemy is true exactly when the number text is disabled. Setting it true hides the
            // number and its shadow, and setting it false does nothing.
            get { return !this.hpText.enabled; }
            set
            {
                if (value)
                {
					this.HpShadow.enabled = false;
					this.hpText.enabled = false;
                }
            }
        }

		/// <summary>
		/// 回復後のHPの設定
		/// </summary>
		/// <param name="afterHp">After hp.</param>
        public void SetAfterHp(float afterHp)
        {
            this.SetHpUp(this.CurrentHp, afterHp);
        }
        
		/// <summary>
		/// ダメージ後のHPの設定
		/// </summary>
		/// <param name="beforeHp">Before hp.</param>
		/// <param name="afterHp">After hp.</param>
        public void SetHpDown(float beforeHp, float afterHp)
        {
			// HP is clamped at zero, so overkill damage stops the bars at empty.
			if (afterHp < 0)
			{
				afterHp = 0;
			}

            // Both ends become ratios of MaxHp: 80 to 20 out of 100 gives 0.8 to 0.2.
            float fromPer = (float) beforeHp / this.MaxHp;
            float perTo = (float) afterHp / this.MaxHp;

			if (perTo < 0)
			{
				perTo = 0;
			}

            // The green bar and CurrentHp update before the red tween starts. A second hit during
            // the tween therefore starts from the new value.
            hpGreenBar.value = perTo;
            CurrentHp = afterHp;
            LeanTween.value(hpRedBar.gameObject, fromPer, perTo, 1).setOnUpdate
            ((float value) =>
            {
				// Checked on every tween frame. The state moves from Alive to Dying as soon as the
				// animated ratio drops below GuardianDyingHpPer.
				if (value < GuardianController.GuardianDyingHpPer && this.guardianState.Value == GuardianDeadOrAliveState.Alive)
				{
					this.guardianState.Value = GuardianDeadOrAliveState.Dying;
				}
				hpRedBar.value = value;
            }).setOnComplete((x) => 
            {
                // When the tween ends at zero, Dying becomes Dead. Only gauges with a hidden
                // number emit on the death subject, and OnCompleted then ends that subject.
                if (perTo <= 0f)
				{
					if (this.guardianState.Value == GuardianDeadOrAliveState.Dying)
					{
						this.guardianState.Value = GuardianDeadOrAliveState.Dead;
					}
                    if (this.IsEnemy)
                    {
                        this.dead.OnNext(Unit.Default);
                        this.dead.OnCompleted();
                    }
                }
            });

            // The number only counts down while its text is active, so gauges with a hidden number
            // skip this tween.
            if (this.hpText.IsActive())
            {
                LeanTween.value(hpText.gameObject, beforeHp, afterHp, 1).setOnUpdate((float value) => {
					hpText.text = string.Empty + (int)value;
					HpShadow.text = string.Empty + (int)value;
                });
            }
        }
        
        public void SetHpUp(float beforeHp, float afterHp)
        {
			// afterHp is clamped to the range 0 to MaxHp and beforeHp to at least 0. For example,
			// afterHp 150 with MaxHp 120 becomes 120.
			if (beforeHp < 0)
			{
				beforeHp = 0;
			}
			if (afterHp < 0)
			{
				afterHp = 0;
			}
			if (afterHp > MaxHp)
			{
				afterHp = MaxHp;
			}
            float beforeHpPer = (float) beforeHp / this.MaxHp;
            float afterHpper = (float) afterHp / this.MaxHp;
            
			if (afterHpper < 0)
			{
				afterHpper = 0;
			}

			// The green bar is set to the target, then both bars follow the tween from the old
			// ratio to the new one.
			hpGreenBar.value = afterHpper;
			CurrentHp = afterHp;
           
            LeanTween.value(this.gameObject, beforeHpPer, afterHpper, 1).setOnUpdate
            ((float value) => { 
				//戦闘不能判定
				if (value > 0 && this.guardianState.Value == GuardianDeadOrAliveState.Dead)
				{
					// A heal above zero revives Dead to Dying, and reaching GuardianDyingHpPer
					// lifts Dying to Alive. Because both checks run on each frame, a heal from 0
					// to full passes through Dead, Dying and Alive in that order.
					this.guardianState.Value = GuardianDeadOrAliveState.Dying;
				}
				if (value >= GuardianController.GuardianDyingHpPer && this.guardianState.Value == GuardianDeadOrAliveState.Dying)
				{
					this.guardianState.Value = GuardianDeadOrAliveState.Alive;
				}
				hpGreenBar.value = value;
                hpRedBar.value = value;
            });

            // Unlike SetHpDown, this counts the number even when the text is inactive.
            LeanTween.value(this.gameObject, beforeHp, afterHp, 1).setOnUpdate((float value) => {
				hpText.text = string.Empty + (int)value; 
				HpShadow.text = string.Empty + (int)value;
            });
        }

        public void SealedMark() {
            CodexUtil.DLog("HP封印表示");
        }

        public void SealedMarkDisable() {
            CodexUtil.DLog("HP封印の解除");
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            // Completes the current death subject so that its subscribers end when the gauge is
            // destroyed.
            if (dead != null) {
                dead.OnCompleted();
                dead = null;
            }
        }
    }
}
