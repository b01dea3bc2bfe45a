/*
 * A dialog where the player picks three room conditions and starts recruiting, either open or with
 * a password. On init it takes the saved condition keys, wires the buttons and shows the
 * conditions' button texts. The condition button opens a settings dialog seeded with the current
 * keys and saves the keys it returns. The two start buttons write the shared match setting, close
 * this dialog and push screen 24 additively. The close button closes it and signals
 * ClickAsObservable once.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.ScreenManagement;
using UniRx;

namespace Codex
{
    public class MatchingRecruitSelectDialog : ScreenBase
    {
        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button randomButton;

        [SerializeField]
        private Button passowrdButton;

        [SerializeField]
        Button conditionChangeButton;

        [SerializeField]
		Text conditionText1;

        [SerializeField]
		Text conditionText2;

        [SerializeField]
		Text conditionText3;

		/// <summary>
		/// Defaults used only until BeforeInitializeScreen replaces them with the saved keys.
		/// Indexes 0, 1 and 2 are matched against condition types 2, 3 and 1 in setConditionText.
		/// </summary>
		int[] conditionkeys = new int[] { 1, 3, 7 };
        readonly Subject<Unit> clickSubject = new Subject<Unit>();

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            conditionkeys = TemporarilySaved.conditionkeys;
			// Each tap loads the settings dialog prefab, shows it with the current keys and waits
			// for its OK. The returned keys are written both here and to TemporarilySaved, so a
			// later open of this dialog or of the recruit screen starts from them.
			conditionChangeButton.OnClickAsObservable()
							 .SelectMany(_ => AssetLoader.loadPrefab("MatchingConditionSettingDialog"))
							 .SelectMany((res) => ScreenManager.Instance.ShowDialog(res, conditionkeys))
                             .Select((go) =>
                                     {
                                         var diag = go.GetComponent<MatchingConditionSettingDialog>();
                                         return diag;
                                     }).SelectMany(dialog => dialog.onClickOkButtonAsObservable())
				.Subscribe((keys) =>
						   {
				TemporarilySaved.conditionkeys = conditionkeys = keys;

				setConditionText();
			}).AddTo(gameObject);
			
			// Closing goes through OnComplete, so whoever subscribed to ClickAsObservable learns
			// the dialog is gone.
			closeButton.OnClickAsObservable().Subscribe(_ =>
			                                            {
				ScreenManager.Instance.CloseDialog();
				OnComplete();
			}).AddTo(gameObject);

			// Both start buttons fill the same fields and differ only in needPassword: 0 here, 1
			// below. roomSettings receives the keys array itself. searchRoom is cleared so a room
			// picked from the search list is not carried into a new recruitment.
			randomButton.OnClickAsObservable()
				.SelectMany(_ =>
				           {
				DATAPOOL.ROOT.matchSetting.needPassword = 0;
				DATAPOOL.ROOT.matchSetting.roomSettings = conditionkeys;
				DATAPOOL.ROOT.matchSetting.matchingDeck = true;
				DATAPOOL.ROOT.matchSetting.searchRoom = null;
                ScreenManager.Instance.CloseDialog();
				return  ScreenManager.Instance.PushScreen(24, null, LoadSceneMode.Additive);
			}).Subscribe().AddTo(gameObject);

			passowrdButton.OnClickAsObservable()
				.SelectMany(_ =>
				           {
				DATAPOOL.ROOT.matchSetting.needPassword = 1;
				DATAPOOL.ROOT.matchSetting.roomSettings = conditionkeys;
				DATAPOOL.ROOT.matchSetting.matchingDeck = true;
				DATAPOOL.ROOT.matchSetting.searchRoom = null;
				ScreenManager.Instance.CloseDialog();
				
				return ScreenManager.Instance.PushScreen(24, null, LoadSceneMode.Additive);
			}).Subscribe().AddTo(gameObject);

			setConditionText();
			
			yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

		/// <summary>
		/// Needs at least three keys, and each key needs a Roomrule row with the matching type and
		/// define_id. The first such row in the table's order is used. Texts are shown as stored,
		/// newlines included.
		/// </summary>
		private void setConditionText()
		{
			var firstCondition = DATAPOOL.ROOT.Roomrule
				.FirstOrDefault(kvp => kvp.Value.room_condition_type == 2 
				                && kvp.Value.define_id == conditionkeys[0]);

			var parties = firstCondition.Value;

			var seconedCondition = DATAPOOL.ROOT.Roomrule
				.FirstOrDefault(kvp => kvp.Value.room_condition_type == 3 
				                && kvp.Value.define_id == conditionkeys[1]);

			var diff = seconedCondition.Value;

			var thirdCondition = 
				DATAPOOL.ROOT.Roomrule.FirstOrDefault(
					kvp => kvp.Value.room_condition_type == 1 
					&& kvp.Value.define_id == conditionkeys[2]).Value;
			
			conditionText1.text = parties.button_text;
			conditionText2.text = diff.button_text;
			conditionText3.text = thirdCondition.button_text;
		}

        /// <summary>
        /// Emits once and then completes. A second close sends nothing, and subscribers that arrive
        /// after this get only the completion.
        /// </summary>
        void OnComplete()
        {
            this.clickSubject.OnNext(Unit.Default);
            this.clickSubject.OnCompleted();
        }

        public IObservable<Unit> ClickAsObservable()
        {
            return clickSubject.AsUnitObservable();
        }
    }
}
