/*
 * Shows the trophy museum with one tab per trophy room. InitialRequestData fetches the trophy
 * clear list from the server first. BeforeInitializeScreen then builds the tabs and two lists per
 * room, a normal one and a lit one, keyed by room ID in two dictionaries. It wires each tab's
 * toggle to ChangeView and hides every view except the start room's. ChangeView swaps the visible
 * pair by hiding the active views and showing the chosen room's.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;
using Unity.Linq;

namespace  Codex
{
	// トロフィー
	public class TrophyMuseumScreen : ScreenBase
	{
		[SerializeField]
		private GameObject parentTabs;
		[SerializeField]
		private GameObject TabButton;
		[SerializeField]
		private GameObject TrophyList;
		[SerializeField]
		private GameObject ViewContainer;
		[SerializeField]
		private GameObject LightViewContainer;
		[SerializeField]
		private Camera bgTex;

		private UnityEngine.UI.Toggle[] Tabs;
		private int startPage = 0;
		private Dictionary<int, GameObject> trophyViewDic = new Dictionary<int, GameObject>();
		private Dictionary<int, GameObject> lightViewDic = new Dictionary<int, GameObject>();

		protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			// Tabsリストのセットアップ
			var tabs = SetUpTab ();

			// Each room with a tab gets its trophy list and its lit list, as ChangeView shows them.
			foreach (var tab in Tabs) {
				// SetUpTab names tabs "Room_<ID>", so stripping the prefix recovers the room ID,
				// for example "Room_3" → 3.
				int room = int.Parse(tab.gameObject.name.Replace("Room_",string.Empty));
				trophyViewDic[room] = ViewContainer.Add (TrophyList);
				lightViewDic[room] = LightViewContainer.Add (TrophyList);
				// The lists are built one after another; the second call passes true to build the
				// lit version.
				yield return trophyViewDic[room].GetComponent<TrophyListController> ().CreateTrophyListAsObservable (room).StartAsCoroutine ();
				yield return lightViewDic[room].GetComponent<TrophyListController> ().CreateTrophyListAsObservable (room, true).StartAsCoroutine ();
			}

			foreach (var t in tabs) {
				// Skip(1) drops the value the toggle stream emits on subscribe, so only later
				// toggle changes switch views. Index i is the tab's position in the array, which
				// lines up with Tabs because both hold the same active toggles.
				t.Element.OnValueChangedAsObservable ().Skip (1).Select (_ => t.Index).SelectMany (i => {
					var name = Tabs[i].gameObject.name.Replace("Room_",string.Empty);
					int room = int.Parse(name);
					return ChangeView(room);
				}).Subscribe().AddTo (this);
			}

			// startPage holds the ID of the first room that got a tab, so that room's views are
			// the only ones left visible.
			foreach (var d in trophyViewDic) {
				if (d.Key != startPage) {
					d.Value.SetActive (false);
				}
			}
			foreach (var d in lightViewDic) {
				if (d.Key != startPage) {
					d.Value.SetActive (false);
				}
			}
			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield return ObservableJRpc.GetTrophyList().StartAsCoroutine ();
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy ();
		}

		// Tabボタンを作成してTabs配列にセットする
		private System.Linq.IndexedItem<UnityEngine.UI.Toggle>[] SetUpTab ()
		{
			List<UnityEngine.UI.Toggle> toggles = new List<UnityEngine.UI.Toggle> ();
			// トロフィールームのTabを作成する
			startPage = 0;
			// Tabs appear in the order of the room dictionary's values.
			foreach (var roomData in DATAPOOL.ROOT.Trophyroom.Values) {
				var go = parentTabs.Add (TabButton);
				go.name = "Room_" + roomData.ID;
				go.SetActive(false);

				var text = go.transform.Find("Name").GetComponent<UnityEngine.UI.Text>();
				if (text != null) {
					text.text = roomData.name;
				}


				// A room gets an active tab only if at least one of its trophies has visible == 1.
				// Other rooms keep an inactive button and are left out of Tabs.
				var sdTrophyData = (from trp in DATAPOOL.ROOT.Trophy.Select (x => x.Value)
				                    where trp.visible == 1 && trp.room == roomData.ID
				                    select trp).FirstOrDefault();

				if (sdTrophyData != null) {
					// トグルを設定する
					var toggle = go.GetComponent<UnityEngine.UI.Toggle> ();
					toggles.Add (toggle);
					go.SetActive (true);

					// Zero means "not set yet", so the first qualifying room becomes the start
					// page and its toggle is turned on.
					if (startPage == 0) {
						startPage = roomData.ID;
						toggle.isOn = true;
					}
				}
			}

			Tabs = toggles.ToArray ();
			// Every toggle in Tabs was activated above, so the filter keeps all of them. Indexed
			// pairs each one with its position.
			return Tabs.Where (t => t.gameObject.activeSelf).Indexed ().ToArray ();
		}

		// Viewの変更
		private IObservable<UniRx.Unit> ChangeView (int index)
		{
			// 現在のものを非表示にする
			var activeGo = trophyViewDic.Select (x => x.Value.gameObject).Where (go => go.activeSelf).FirstOrDefault ();
			activeGo.SetActive (false);
			var activeGo2 = lightViewDic.Select (x => x.Value.gameObject).Where (go => go.activeSelf).FirstOrDefault ();
			activeGo2.SetActive (false);

			// 変更のものを表示する
			if (trophyViewDic.ContainsKey (index)) {
				trophyViewDic[index].gameObject.SetActive(true);
				lightViewDic[index].gameObject.SetActive(true);
				return Observable.Return (Unit.Default);
			}
			return Observable.Return (Unit.Default);
		}
	}
}
