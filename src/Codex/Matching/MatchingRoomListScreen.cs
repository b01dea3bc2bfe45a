/*
 * Lists matchable rooms from a server search that uses the room conditions in
 * DATAPOOL.ROOT.matchSetting, and shows those conditions as text. A search runs each time the
 * screen appears, after a research click and after a confirmed condition change. Each search
 * clears the shared rooms list, refills it from the RoomSearch response and loads the leader icon
 * sprite sheets, and then the table is rebuilt from the list. The menu subject sends the player
 * back to the home screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.ScreenManagement;
using UnityEngine.UI;
using System.Linq;

namespace Codex.Matching{
	public class MatchingRoomListScreen : ScreenBase {
		[SerializeField] private Button resetConditionButton;
		[SerializeField] private Button researchButton;
		[SerializeField] private Text roomRangeText;
		[SerializeField] private Text roomTargetText;
		[SerializeField] private Text roomPurposeText;
		[SerializeField] private Text notFoundtext;
		[SerializeField] private GameObject notFoundbg;
		[SerializeField] private MatchingRoomListTableView tableView;
		/// <summary>
		/// Filled by RoomSearchAsync and read by createRoomListView; the table view takes a copy,
		/// so clearing this list does not change rows already shown.
		/// </summary>
		private List<SearchRoomResult> rooms = new List<SearchRoomResult> ();

		/// <summary>
		/// Handle of the search started on appear, disposed before a new one starts and on destroy.
		/// </summary>
		private IDisposable searchRequest;

		protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			SetConditionText ();
			yield break;
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();

			onClickResearchButton().Subscribe(_=>{
				createRoomListView();
			}).AddTo(this);

			onClickResetConditionButton().Subscribe(_=>{
				createRoomListView();
			}).AddTo(this);

			// The not-found text and background start hidden; the background is only touched when
			// the text is assigned.
			if(notFoundtext!=null){
				notFoundtext.enabled=false;
				notFoundbg.SetActive(false);
			}
			OnClickMenuSubject ()
				.Do ((key) => {
					Debug.Log ("/***************************[" + name  + "]" + key);
				})
				.Subscribe ((key) => {
					// EVENT_SELECT stores option 1 and any other key stores 2 before the home
					// screen is set as next.
					TemporarilySaved.home_option_id = key==CONSTPARAM.Screensetting.ENUM_screen_key.EVENT_SELECT?1:2;
					SingletonBase<ScreenManager>.Instance.SetNextScreen (SCREEN_LIST.ENUM.HOME_SCREEN).StartAsCoroutine();
				})
				.AddTo (this.gameObject);
		}

		//条件設定の値からテキストを変更する
		void SetConditionText(){
			MatchingSetting setting = DATAPOOL.ROOT.matchSetting;
			string range = setting.roomRangeText.Replace ("\n", string.Empty);
			string purpose = setting.roomPurposeText.Replace ("\n", string.Empty);
			string target = setting.roomTargetText.Replace ("\n", string.Empty);
			roomRangeText.text = range;
			roomPurposeText.text = purpose;
			roomTargetText.text = target;
		}

		private void createRoomListView(){
			CodexUtil.DLog ("createRoomListview Start");
			tableView.CreateTableData (rooms);
			int count = rooms.Count ();

			if(notFoundtext!=null){
				// An empty result shows the not-found text and background, and any result hides
				// them.
				var f = count == 0 ? true : false;
				notFoundtext.enabled=f;
				notFoundbg.SetActive(f);
			}
			CodexUtil.DLog ("createRoomListview End");
		}


		/// <summary>
		/// Takes a single click, runs one search, and resubscribes through RepeatUntilDestroy only
		/// after that search completes, so clicks made while a search is running start no second
		/// search.
		/// </summary>
		private IObservable<Unit> onClickResearchButton(){
			return
				researchButton.OnClickAsObservableOnce().SelectMany(_ =>
					RoomSearchAsync()
				).RepeatUntilDestroy(this);
		}

		private IObservable<Unit> onClickResetConditionButton(){
			return
				resetConditionButton.OnClickAsObservable()
				.SelectMany(_=>{
					var settings = DATAPOOL.ROOT.matchSetting.roomSettings.ToList();
					// The dialog receives the three current settings with an extra 1 appended as a
					// fourth value.
					settings.Add(1);
					return SingletonBase<ScreenManager>.Instance.ShowDialog("MatchingConditionSettingDialog",settings.ToArray());
				})
				.SelectMany(go=>{
					var dialog = go.GetComponent<MatchingConditionSettingDialog>();
					return dialog.onClickOkButtonAsObservable();
				}).Do(newSettings=>{
					// The roomSettings setter reads the first three values of the dialog result as
					// range, target and purpose.
					DATAPOOL.ROOT.matchSetting.roomSettings=newSettings;
					SetConditionText();//画面上の条件設定文を変更
				}).SelectMany(_=>{
					return RoomSearchAsync();
				});
		}

		private IObservable<Unit> RoomSearchAsync(){
			var settings = DATAPOOL.ROOT.matchSetting.roomSettings;
			CodexUtil.DLog (string.Format("/*/setting {0}" ,settings.ToResult()));
			// The list is cleared when this method is called, not when the returned observable is
			// subscribed.
			rooms.Clear();
			// Settings follow the roomSettings order, so indexes 0, 1 and 2 go out as range,
			// target and purpose.
			return
				ObservableJRpc.RoomSearch(settings[0],settings[1],settings[2])
				.SelectMany(response=>{
					foreach( var room in response){
						rooms.Add(new SearchRoomResult(room));
					}
					return SpriteLoader.LoadSpriteSheets(rooms.Select(s=>s.leaderGuardian.TpsheetIcon()),this);
				});
		}

		public override void onBackPressed ()
		{
			base.onBackPressed ();
			DATAPOOL.ROOT.matchSetting.matchingDeck =true;
		}

		public override void ViewDidAppear ()
		{
			base.ViewDidAppear ();
			if (searchRequest != null) {
				searchRequest.Dispose ();
			}
			searchRequest = 
				RoomSearchAsync ()
					.Subscribe ((_) => {
						this.createRoomListView ();
					});
			// A pending kick flag is consumed once: open dialogs are closed, the connecting
			// indicator is hidden, and a room-left dialog is shown that closes itself when
			// answered.
			if (DATAPOOL.ROOT.matchSetting.isKickFromRoom)
			{
				DATAPOOL.ROOT.matchSetting.isKickFromRoom = false;
				SingletonBase<ScreenManager>.Instance.CloseDialog(true);
				SingletonBase<ScreenManager>.Instance.HideConnecting();
				ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.ROOM_LEAVED)
					.Subscribe(__ => SingletonBase<ScreenManager>.Instance.CloseDialog(false)).AddTo(this);
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (searchRequest != null) {
				searchRequest.Dispose ();
			}
		}

	}
}
