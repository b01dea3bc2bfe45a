/*
 * Builds the notice list dialog. It loads the saved per-notice records from PlayerPrefs, fetches
 * the notice entries over RPC, and clones one NoticeCell per entry into Container, pairing each
 * cell with its record. Category toggles then filter the cells through CellSort. ShowWebView swaps
 * the list for a detail pane, and the back button swaps it back. The cells list, prefLocalDatas
 * and selectedcell are filled in BeforeInitializeScreen and read later by the toggles, the close
 * button and InitializeScreen, and the records go back to PlayerPrefs only when the close button
 * is pressed.
 */
namespace Codex
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Datapool = Datapool;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using Unity.Linq;
	using System.Linq;

	/// <summary>
	/// お知らせ一覧.
	/// </summary>
	public class NoticeManager : ScreenBase {

		/// <summary>
		/// 上部に少し余裕を持たせる.
		/// スクロールした際に見切れないようにする
		/// </summary>
		protected const int topPadding = 10;

		/// <summary>
		/// 下部に少し余裕を持たせる.
		/// スクロールした際に見切れないようにする
		/// </summary>
		protected const int buttomPadding = 10;

		#region inspector field

		/// <summary>
		/// お知らせ項目をインスタンスで取得するビュー.
		/// </summary>
		[SerializeField]
		GameObject Container;

		[SerializeField]
		Button closeButton;
		[SerializeField]
		Button backButton;

		[SerializeField]
		NoticeCell NoticeCell;
		[SerializeField]
		RectTransform viewTrans;
		[SerializeField]
		GameObject baseBG;

		[SerializeField]
		ToggleReactiveProperty allToggle;
		[SerializeField]
		ToggleReactiveProperty noticeToggle;
		[SerializeField]
		ToggleReactiveProperty eventToggle;
		[SerializeField]
		ToggleReactiveProperty maintenanceToggle;
		[SerializeField]
		ToggleReactiveProperty updateToggle;

		[SerializeField]
		GameObject scrollViewBase;
		[SerializeField]
		GameObject bar;

		[SerializeField]
		GameObject detailbase;
		[SerializeField]
		Image detailicon;
		[SerializeField]
		GameObject detailnew;
		[SerializeField]
		Text detailtime;

		[SerializeField] WebViewSizeSetting View;

		#endregion

		#region private

		private const string NOTICE_DATA_KEY = "notice";
		/// <summary>
		/// Caps how many entries get cells. An entry past the first 20 still gets a cell when its
		/// infoId equals selectedinfoid.
		/// </summary>
		private const int MAX_NUM = 20;
		/// <summary>
		/// Every cell created for this dialog, in entry order. CellSort walks this list to show or
		/// hide cells.
		/// </summary>
		List<NoticeCell> cells = new List<NoticeCell>();
		private PrefData[] prefDatas;
		/// <summary>
		/// Per-notice records matched by ID. They are loaded from PlayerPrefs, extended with unseen
		/// entries, trimmed to the entries shown this time, and saved on close.
		/// </summary>
		List<PrefData> prefLocalDatas = new List<PrefData>();
		int selectedinfoid;
		/// <summary>
		/// The cell whose entry matches selectedinfoid, or null when no such cell was built.
		/// InitializeScreen opens its detail.
		/// </summary>
		NoticeCell selectedcell;
		private const int JAPAN_TIME = -9;
		#endregion

		#region ScreenBase
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield return Observable.StartAsCoroutine(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.HOME, this));
			// Without the saved key, prefLocalDatas stays the empty list from its initializer, so
			// every entry gets a fresh record marked new.
			if( PlayerPrefs.HasKey(NOTICE_DATA_KEY)){
				prefLocalDatas = GetObject<List<PrefData>>(NOTICE_DATA_KEY);
			}
			List<PrefData> prefList = new List<PrefData>();
			selectedinfoid = TemporarilySaved.selectedInfoId;
			// Reset after reading, so the handed-over selection applies to this opening only.
			TemporarilySaved.selectedInfoId = 0;
			CodexUtil.DLog("selectedinfoid:" + selectedinfoid);
			// Waits for the info RPC to finish before reading information_get. A missing response,
			// body or entry array skips cell building entirely.
			yield return Observable.StartAsCoroutine(ObservableJRpc.GetInfoData());
			if (DATAPOOL.ROOT.information_get != null && DATAPOOL.ROOT.information_get.responseBody != null
				&& DATAPOOL.ROOT.information_get.responseBody.entry != null) {
				for(int i = 0; i < DATAPOOL.ROOT.information_get.responseBody.entry.Length; i++)
				{
					CodexUtil.DLog("InfoID:" + DATAPOOL.ROOT.information_get.responseBody.entry[i].infoId);
					// Example: with 25 entries and selectedinfoid equal to the infoId at index 22,
					// cells are built for indexes 0 to 19 plus 22, which is 21 cells.
					if(i < MAX_NUM ||selectedinfoid == DATAPOOL.ROOT.information_get.responseBody.entry [i].infoId){
					var n_data = prefLocalDatas.Find (x => 
						x.ID == DATAPOOL.ROOT.information_get.responseBody.entry [i].infoId);
					bool newFlg = false;
					// An unseen notice gets a fresh record marked new, and it is added to
					// prefLocalDatas so it is saved on close.
					if (n_data == null) {
						//ないのでデフォ値
							var newData = new PrefData ();
						newData.ID = DATAPOOL.ROOT.information_get.responseBody.entry [i].infoId;
						newData.isNew = true;
						n_data = newData;
						prefLocalDatas.Add (newData);
					}
					else {
							newFlg = n_data.isNew;
					}
					// Clones the NoticeCell template as a child of Container, so the order of the
					// children follows the order of the entries.
					var cellobj = Container.Add (NoticeCell.gameObject, Unity.Linq.TransformCloneType.KeepOriginal).GetComponent<NoticeCell> ();
					cells.Add(cellobj);
					// SetData is started as a coroutine and is not awaited. It receives the entry,
					// this manager and the record.
					Observable.StartAsCoroutine(Observable.FromCoroutine (() =>
							cellobj.GetComponent<NoticeCell> ().SetData (
								DATAPOOL.ROOT.information_get.responseBody.entry [i],
								gameObject.GetComponent<NoticeManager> (),n_data
							)));
					prefList.Add(n_data);
					if(selectedinfoid == DATAPOOL.ROOT.information_get.responseBody.entry [i].infoId){
						selectedcell = cellobj;
					}
					}
				}
				// Intersect keeps, in prefLocalDatas order, each record also found in prefList.
				// PrefData has no Equals override and prefList holds the same references, so
				// records for notices not shown this time are dropped from storage.
				var sortData = prefLocalDatas.Intersect (prefList);
				prefLocalDatas = new List<PrefData> ();
				foreach (PrefData lists in sortData) {
					prefLocalDatas.Add (lists);
				}

				}
			// Runs after the cells exist, because ToggleSetting immediately calls CellSort over
			// them.
			ToggleSetting ();
			// Hides the web view, writes prefLocalDatas as JSON under the notice key and flushes
			// PlayerPrefs before closing the dialog.
			closeButton.OnClickAsObservable ().Subscribe (_ => {
				View.SetHide();
				SetObject<List<PrefData>>(NOTICE_DATA_KEY,prefLocalDatas);
				PlayerPrefs.Save();
				SingletonBase<ScreenManager>.Instance.CloseDialog(false);
			}).AddTo( gameObject );
			// Undoes ShowWebView: the list, tab bar and background return, while the detail pane
			// and the back button hide.
			backButton.OnClickAsObservable ().Subscribe (_ => {
				bar.SetActive(true);
				Container.SetActive(true);
				backButton.gameObject.SetActive(false);
				baseBG.gameObject.SetActive(true);
				detailbase.SetActive(false);
				View.HideWebView();
			}).AddTo( gameObject );
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			// Opens the handed-over notice's detail right away. Nothing happens when that notice
			// was not among the built cells.
			if(selectedcell != null){
				selectedcell.ViewDetail (gameObject.GetComponent<NoticeManager> ());
			}
		}
		/// <summary>
		/// Hides the list and tabs, fills the time and category icon from the entry, and loads
		/// infoBody into the web view. The new marker in the detail pane is always hidden.
		/// </summary>
		public void ShowWebView(info_entry_t tempparam){
			Container.SetActive(false);
			bar.SetActive(false);
			baseBG.gameObject.SetActive(false);
			backButton.gameObject.SetActive(true);
			detailbase.SetActive(true);
			detailnew.SetActive(false);
			detailtime.text = GetInformationTime(tempparam.startAt);
			detailicon.sprite = SpriteLoader.loadSprite(tempparam.GetCategoryIcon());
			View.showWebView (tempparam.infoBody);
		}
		/// <summary>
		/// Stores obj in PlayerPrefs as the JSON string from CodexUtil.ConvertJson.
		/// PlayerPrefs.Save is not called here.
		/// </summary>
		private void SetObject<T>(string key,T obj ){
			var tmp = CodexUtil.ConvertJson (obj);
			PlayerPrefs.SetString (key,tmp);
		}

		/// <summary>
		/// Reads the stored JSON string and converts it with CodexUtil.ToObject. The caller checks
		/// HasKey first.
		/// </summary>
		private T GetObject<T>(string key){
			var tmp = PlayerPrefs.GetString (key);
			T obj = CodexUtil.ToObject<T> (tmp);
			return obj;
		}
		/// <summary>
		/// Starts on the all tab with every cell shown, then wires each of the five toggles.
		/// Turning a toggle on swaps in its _on sprite and filters to its category, and turning it
		/// off restores the plain sprite.
		/// </summary>
		void ToggleSetting(){
			allToggle.Value.isOn = true;
			CellSort (PrefData.noticeType.ALL);
			// ObserveEveryValueChanged polls isOn every frame and emits on change.
			// Publish().RefCount() shares that one poll between the on and off subscriptions.
			var noticeObservable = allToggle.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount ();
			noticeObservable
				.Where (value => value)
				.Subscribe (_ => {
					allToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_all_on");
					CellSort (PrefData.noticeType.ALL);
				}).AddTo (gameObject);
			noticeObservable
				.Where (value => !value)
				.Subscribe (_ => {
					allToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_all");
				}).AddTo (gameObject);
			var noticeObservable2 = noticeToggle.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount ();
			noticeObservable2
				.Where (value => value)
				.Subscribe (_ => {
					noticeToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_info_on");
					CellSort(PrefData.noticeType.NOTICE);
				}).AddTo (gameObject);
			noticeObservable2
				.Where (value => !value)
				.Subscribe (_ => {
					noticeToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_info");
				}).AddTo (gameObject);
			var noticeObservable3 = eventToggle.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount ();
			noticeObservable3
				.Where (value => value)
				.Subscribe (_ => {
					eventToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_event_on");
					CellSort(PrefData.noticeType.EVENT);
				}).AddTo (gameObject);
			noticeObservable3
				.Where (value => !value)
				.Subscribe (_ => {
					eventToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_event");
				}).AddTo (gameObject);
			var noticeObservable4 = maintenanceToggle.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount ();
			noticeObservable4
				.Where (value => value)
				.Subscribe (_ => {
					maintenanceToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_maintenance_on");
					CellSort(PrefData.noticeType.MAINTENANCE);
				}).AddTo (gameObject);
			noticeObservable4
				.Where (value => !value)
				.Subscribe (_ => {
					maintenanceToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_maintenance");
				}).AddTo (gameObject);
			var noticeObservable5 = updateToggle.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount ();
			noticeObservable5
				.Where (value => value)
				.Subscribe (_ => {
					updateToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_update_on");
					CellSort(PrefData.noticeType.UPDATE);
				}).AddTo (gameObject);
			noticeObservable5
				.Where (value => !value)
				.Subscribe (_ => {
					updateToggle.Value.image.sprite = SpriteLoader.loadSprite("h_tab_update");
				}).AddTo (gameObject);
			
		}

		/// <summary>
		/// ALL shows every cell. Any other type shows only the cells whose type equals it and hides
		/// the rest.
		/// </summary>
		private void CellSort (PrefData.noticeType type)
		{
			if(type == PrefData.noticeType.ALL){
				foreach (NoticeCell item in cells) {
					item.gameObject.SetActive (true);
				}
				return;
			}
			foreach (NoticeCell item in cells) {
				if (item.type == type) {
					item.gameObject.SetActive (true);
				} else {
					item.gameObject.SetActive (false);
				}
			}
		}
		public string GetInformationTime(string time)
		{
			string resTime;
			var convertDate = TimeUtils.GetTimeConversionDateFromBridgeTime(time);
			// Non-JP apps get a month-first, 12-hour format, and JP apps get a year-first, 24-hour
			// format.
			if (!ApplicationManager.IsJpApp)
				resTime = convertDate.ToString("M/d/yyyy h:mm tt");
			else
				resTime = convertDate.ToString("yyyy/MM/dd HH:mm");
			
			// Example: 1:07 PM becomes 1:07 p.m. This only matches when the current culture's
			// designator is exactly AM or PM.
			resTime = resTime.Replace("AM", "a.m.").Replace("PM", "p.m.");
			return resTime;
		}
		private void dataSetting(bool isLogin)
		{
			
		}
		private void DrawChange(bool isLogin)
		{
			
		}
		#endregion
	}
	
}
