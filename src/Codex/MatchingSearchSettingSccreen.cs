/*
 * Lets the player choose room conditions and then join a room, either at random or by password.
 * Condition keys live in TemporarilySaved.conditionkeys; the condition dialog replaces them, and
 * the three labels are refreshed from the matching Roomrule rows. Both join buttons copy those
 * keys into DATAPOOL.ROOT.matchSetting, reset ownership, room info and password, and push the deck
 * selection screen. The screen also sets the play style to MultiJoin.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using Datapool.Staticdata;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.ScreenManagement;
using Codex.Matching;

namespace Codex{
	public class MatchingSearchSettingSccreen : ScreenBase {
		[SerializeField] private Button randomButton;
		[SerializeField] private Button passowrdButton;
		[SerializeField] private Image Mask;
		[SerializeField] private Button conditionChangeButton;
		[SerializeField] private Text conditionText1;
		[SerializeField] private Text conditionText2;
		[SerializeField] private Text conditionText3;

		protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			// The mask changes only when the screen argument is a bool; any other argument leaves
			// it as set in the scene.
			var mask = Argument as bool?;
			if(mask!=null){
				Mask.enabled=mask.Value;
			}
			conditionChangeButton.OnClickAsObservable().SelectMany(res=>
				SingletonBase<ScreenManager>.Instance.ShowDialog("MatchingConditionSettingDialog",TemporarilySaved.conditionkeys)
			).Select(go=>{
				var dialog = go.GetComponent<MatchingConditionSettingDialog>();
				return dialog;
			}).SelectMany(dialog=>{
				return dialog.onClickOkButtonAsObservable();
			}).Subscribe(keys=>{
				TemporarilySaved.conditionkeys=keys;
				setConditionText();
			}).AddTo(this.gameObject);

			// The two join buttons differ only in needPassword, which is 0 here and 1 for the
			// password button.
			randomButton.OnClickAsObservable().SelectMany(_ =>{
				//ランダム入室のためパスワード必要無し
				DATAPOOL.ROOT.matchSetting.needPassword = 0;
				DATAPOOL.ROOT.matchSetting.roomSettings=TemporarilySaved.conditionkeys;
				DATAPOOL.ROOT.matchSetting.matchingDeck =true;
				DATAPOOL.ROOT.matchSetting.roomOwner = false;
				// Clearing roominfo makes roomId fall back to the search result or "0".
				DATAPOOL.ROOT.matchSetting.roominfo = null;
				DATAPOOL.ROOT.matchSetting.password = string.Empty;
				return ScreenManager.Instance.PushScreen ( SCREEN_LIST.ENUM.MATCHING_DECK_SELECT_SCREEN);
			}).Subscribe().AddTo(this.gameObject);

			passowrdButton.OnClickAsObservable().SelectMany(_ => {
				//パスワード部屋検索
				DATAPOOL.ROOT.matchSetting.needPassword = 1;
				DATAPOOL.ROOT.matchSetting.roomSettings=TemporarilySaved.conditionkeys;
				DATAPOOL.ROOT.matchSetting.matchingDeck =true;
				DATAPOOL.ROOT.matchSetting.roomOwner = false;
				DATAPOOL.ROOT.matchSetting.roominfo = null;
				DATAPOOL.ROOT.matchSetting.password = string.Empty;
				return ScreenManager.Instance.PushScreen ( SCREEN_LIST.ENUM.MATCHING_DECK_SELECT_SCREEN);
			}).Subscribe().AddTo(this.gameObject);

			OnClickMenuSubject ()
				.Do ((key) => {
					Debug.Log ("/***************************" + key);
				})
				.Subscribe ((key) => {
				if (key == CONSTPARAM.Screensetting.ENUM_screen_key.EVENT_SELECT) {
					// Only EVENT_SELECT is handled: an under-construction screen is pushed
					// additively and its push is then dropped from history.
					ScreenManager.Instance.PushScreen (SCREEN_LIST.ENUM.UNDER_CONSTRUCTION, null, UnityEngine.ScreenManagement.LoadSceneMode.Additive).Do(_=>{
						ScreenManager.Instance.PopLastPushHistory();
					}).StartAsCoroutine();
				}
			}).AddTo (this.gameObject);

			setConditionText();
			// Marks joins started from this screen as MultiJoin.
			DATAPOOL.ROOT.matchSetting.playStyle = Matching.PlayStyle.Style_MultiJoin;
			yield break;

		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		private void setConditionText(){
			//roomSettingsにあるサーバ側で設定された数値から一致する行をstaticdata.roomruleから探索する
			var conditionRange = DATAPOOL.ROOT.Roomrule.FirstOrDefault(kvp=>kvp.Value.room_condition_type==(int)CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_RANGE&&kvp.Value.define_id==TemporarilySaved.conditionkeys[0]).Value;
			var conditionFor = DATAPOOL.ROOT.Roomrule.FirstOrDefault(kvp=>kvp.Value.room_condition_type==(int)CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_FOR&&kvp.Value.define_id==TemporarilySaved.conditionkeys[1]).Value;
			var conditionGoal = DATAPOOL.ROOT.Roomrule.FirstOrDefault(kvp=>kvp.Value.room_condition_type==(int)CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_GOAL&&kvp.Value.define_id==TemporarilySaved.conditionkeys[2]).Value;
			// Line breaks in the button texts are removed so that each label stays on one line.
			var range = conditionRange.button_text.Replace("\n",string.Empty);
			var target = conditionFor.button_text.Replace("\n",string.Empty);
			var purpose = conditionGoal.button_text.Replace("\n",string.Empty);
			conditionText1.text = range;
			conditionText2.text = target;
			conditionText3.text = purpose;
		}

	}
}
