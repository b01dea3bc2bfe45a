/*
 * Lets the player pick three room conditions and start recruiting, open or with a password, as a
 * full screen. It uses the same condition keys, the same saved copy in TemporarilySaved and the
 * same match setting fields as the recruit dialog. It differs in showing the settings dialog by
 * name, calling CloseDialog(false), pushing screen 24 in single mode and stripping newlines from
 * the condition texts.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.ScreenManagement;
using UniRx;

namespace Codex
{
	public class MatchingRecruitSelectScreen : ScreenBase
	{
		[SerializeField]
		Button randomButton;

        [SerializeField]
        Button passowrdButton;

		[SerializeField]
		Button conditionChangeButton;

		[SerializeField]
		Text conditionText1;

		[SerializeField]
		Text conditionText2;

		[SerializeField]
		Text conditionText3;

		/// <summary>
		/// Serialized default that BeforeInitializeScreen overwrites with the saved keys before
		/// anything reads it.
		/// </summary>
		[SerializeField]
		int[] conditionkeys = new int[]{ 1, 3, 7 };
		
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			conditionkeys = TemporarilySaved.conditionkeys;
			// Opens the settings dialog with the current keys. On OK the new keys replace both
			// this field and the saved copy, and the texts are redrawn.
			conditionChangeButton.OnClickAsObservable()
				.SelectMany(_ => ScreenManager.Instance.ShowDialog("MatchingConditionSettingDialog", conditionkeys))
			                     .Select((go) => {
				var diag = go.GetComponent<MatchingConditionSettingDialog>();
				return diag;
			}).SelectMany(dialog => dialog.onClickOkButtonAsObservable())
				.Subscribe((keys) =>
				{
				TemporarilySaved.conditionkeys = conditionkeys = keys;

				setConditionText();
			}).AddTo(gameObject);

			// needPassword is 0 here and 1 for the password button. roomSettings shares the keys
			// array, searchRoom is cleared, and screen 24 replaces the current scene in single
			// mode.
			randomButton.OnClickAsObservable ()
				.SelectMany(_ =>
				 {
				DATAPOOL.ROOT.matchSetting.needPassword = 0;
				DATAPOOL.ROOT.matchSetting.roomSettings = conditionkeys;
				DATAPOOL.ROOT.matchSetting.matchingDeck = true;
				DATAPOOL.ROOT.matchSetting.searchRoom = null;
				ScreenManager.Instance.CloseDialog(false);
				return  ScreenManager.Instance.PushScreen(24, null, LoadSceneMode.Single);
			}).Subscribe().AddTo(gameObject);

			passowrdButton.OnClickAsObservable()
				.SelectMany(_ =>
				{
				DATAPOOL.ROOT.matchSetting.needPassword = 1;
				DATAPOOL.ROOT.matchSetting.roomSettings = conditionkeys;
				DATAPOOL.ROOT.matchSetting.matchingDeck = true;
				DATAPOOL.ROOT.matchSetting.searchRoom = null;
				ScreenManager.Instance.CloseDialog(false);
				
				return ScreenManager.Instance.PushScreen(24, null, LoadSceneMode.Single);
			}).Subscribe().AddTo(gameObject);

			setConditionText();


			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}
		/// <summary>
		/// Key indexes 0, 1 and 2 look for Roomrule rows of condition types 2, 3 and 1. Each key
		/// needs such a row, and the first one in table order is used.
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

			//名前に余計な改行が入ってるので取り除く
			string conditionName1 = parties.button_text.Replace("\n","");
			string conditionName2 = diff.button_text.Replace("\n","");
			string conditionName3 = thirdCondition.button_text.Replace("\n","");
			
			conditionText1.text = conditionName1;
			conditionText2.text = conditionName2;
			conditionText3.text = conditionName3;
		}
	}
}
