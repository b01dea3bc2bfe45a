/*
 * The panel of AI type buttons for the guardian being edited. In Awake, the Balance, Recovery and
 * Saving buttons are enabled only if the matching battler skill has been learned. A lock button is
 * shown over each type that is not learned, and clicking it hides the window canvas while that
 * skill's lock dialog is open. AISelectObservable turns presses of the five type buttons into the
 * History value each one stands for.
 */
using System;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace Codex{
    public class AISelectWindowController : Object2D
    {
      
        [SerializeField]
        Button AttackButton;

        [SerializeField]
        Button BalanceButton;

        [SerializeField]
        Button RecoveryButton;

        [SerializeField]
        Button SavingButton;

        [SerializeField]
        Button AIOffButton;

        [SerializeField]
        Button BalanceLockButton;

        [SerializeField]
        Button RecoveryLockButton;

        [SerializeField]
        Button SavingLockButton;

        [SerializeField]
        Canvas aiWindowCanvas;

        protected override void Awake()
        {
            base.Awake();

            // The learned result is written to interactable and also kept in a local to drive the
            // lock overlay.
            var unlockBalance = BalanceButton.interactable = PlayerSkillExtension.Learned(DATAPOOL.ROOT.playerskill,TransJob.TJOB_BATTLER,(int)INDIVIDUAL_ID.TRANS_SKILL_AI_BALANCE);
            BalanceLockButton.gameObject.SetActive(!unlockBalance);

            var unlockRecovery = RecoveryButton.interactable = PlayerSkillExtension.Learned(DATAPOOL.ROOT.playerskill,TransJob.TJOB_BATTLER,(int)INDIVIDUAL_ID.TRANS_SKILL_AI_RECOVERY);
            RecoveryLockButton.gameObject.SetActive(!unlockRecovery);

            var unlockSaving = SavingButton.interactable = PlayerSkillExtension.Learned(DATAPOOL.ROOT.playerskill,TransJob.TJOB_BATTLER,(int)INDIVIDUAL_ID.TRANS_SKILL_AI_SAVING);
            SavingLockButton.gameObject.SetActive(!unlockSaving);


            // Only one click is taken per cycle, and the canvas is re-enabled for each value the
            // dialog stream emits. Repeat resubscribes after the click and its dialog stream have
            // completed, so clicks during the dialog are not heard and the next click starts a new
            // cycle. The empty Subscribe is what starts the chain.
            BalanceLockButton
                .OnClickAsObservableOnce()
                .SelectMany(_ => 
				{
					aiWindowCanvas.enabled = false;
					return PlayerSkillExtension.LockDialog(DATAPOOL.ROOT.playerskill,TransJob.TJOB_BATTLER,(int)INDIVIDUAL_ID.TRANS_SKILL_AI_BALANCE);
				})
				.Do(_ => aiWindowCanvas.enabled = true)
                .Repeat()
                .Subscribe(_ => {})
                .AddTo(gameObject);

            RecoveryLockButton
                .OnClickAsObservableOnce()
				.SelectMany(_ => 
				{
					aiWindowCanvas.enabled = false;
					return PlayerSkillExtension.LockDialog(DATAPOOL.ROOT.playerskill,TransJob.TJOB_BATTLER,(int)INDIVIDUAL_ID.TRANS_SKILL_AI_RECOVERY);
				})
				.Do(_ => aiWindowCanvas.enabled = true)
                .Repeat()
                .Subscribe(_ => {})
                .AddTo(gameObject);

            SavingLockButton
                .OnClickAsObservableOnce()
				.SelectMany(_ => 
				{
					aiWindowCanvas.enabled = false;
					return PlayerSkillExtension.LockDialog(DATAPOOL.ROOT.playerskill,TransJob.TJOB_BATTLER,(int)INDIVIDUAL_ID.TRANS_SKILL_AI_SAVING);
				})
				.Do(_ => aiWindowCanvas.enabled = true)
                .Repeat()
                .Subscribe(_ => {})
                .AddTo(gameObject);
        }

        /// <summary>
        /// Each call returns a fresh merged stream. Non-interactable buttons emit no clicks, so
        /// locked types cannot be chosen; Attack and Off have no lock.
        /// </summary>
        public IObservable<int> AISelectObservable()
        {
            return
                Observable.Merge(
                AttackButton.OnClickAsObservable()
                    .Select(x => (int) GuardianAIActiveType.History.Attack),
                BalanceButton.OnClickAsObservable()
                    .Select(x => (int) GuardianAIActiveType.History.Balance),
                RecoveryButton.OnClickAsObservable()
                    .Select(x => (int) GuardianAIActiveType.History.Recovery),
                SavingButton.OnClickAsObservable()
                    .Select(x => (int) GuardianAIActiveType.History.Saving),
                AIOffButton.OnClickAsObservable()
                    .Select(x => (int) GuardianAIActiveType.History.Off)
                 );
        }
    }
}
