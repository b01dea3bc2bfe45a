/*
 * Shows the helpers from DATAPOOL.ROOT.helper.helper_list that are not marked used, one
 * HelperItemSet cell per helper under scrollContainer. InitialRequestData fetches the list, then
 * SetHelperData loads icon thumbnails, builds the cells and wires up cell clicks and the update
 * button. Choosing a cell, or AisingAction, pushes the SinglePlayDeckSelect screen and hands it
 * that cell's helper. The update button fetches the list again and refills the existing cells by
 * position. guardianCells holds the created cells and is torn down in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
namespace Codex
{
	public class HelperSelect : ScreenBase
	{
		//非常駐ヘルパーリスト

		private const int UPDATE_THROTTLE_TIME = 5;//ヘルパー一覧更新待ち時間
		[SerializeField] private GameObject helperSelectItem;
		[SerializeField] private GameObject scrollContainer;
		[SerializeField] private Button UpdateButton;
		[SerializeField] private GameObject VisibleDialogRes;
		[SerializeField] private GameObject SortDialogRes;
		[SerializeField] private Button BackButton;

		/// <summary>
		/// Cells are added in the same order as the index passed to CreateGuardianAsObservable, so
		/// position i holds the i-th unused helper, which ListUpdate relies on.
		/// </summary>
		private List<HelperItemSet> guardianCells = new List<HelperItemSet>();
		private int[] VisibleId = new int[1]{ 1 };
		private int[] OldVisibleId = new int[1]{ 1 };
		private int SortId = 1;
		private int oldSortId = 3;

		List<GameObject> StageObjectList = new List<GameObject>();

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// Both sheets load at once, and the coroutine ends only when both have finished.
			var sheet2 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);
			var sheet3 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.HOME, this);

			yield return Observable.WhenAll(
				sheet2, 
				sheet3
				).StartAsCoroutine();
		}


		protected override void OnDestroy()
		{
			//ガーディアンセルの消滅
			foreach (var cell in guardianCells)
			{
				// Cells are destroyed before base.OnDestroy runs, and the list is cleared so no
				// destroyed cell stays referenced.
				cell.gameObject.Destroy();
			}
			guardianCells.Clear();

			base.OnDestroy();
		}

		protected override void InitializeScreen()
		{
			BackButton.OnClickAsObservable().Subscribe(_ =>
				{
					ScreenManager.Instance.OnBackPressed();
				}).AddTo(gameObject);
		}

		public override void AisingAction ()
		{
			// Takes the first cell, which is the first unused helper in list order; with no cells
			// only the base action runs.
			var helper = guardianCells.FirstOrDefault ();
			if (helper == null) {
				base.AisingAction ();
				return;
			}
			CodexUtil.DLog (string.Format ("Aising Friend [{0}]",helper.helperUser.name));
			ScreenManager.Instance.PushScreen (SCREENID.SinglePlayDeckSelect)
				.ForEachAsync (go => {
					var screen = go.GetComponent<SinglePlayDeckSelectScreen>();
					if(screen!=null){
						screen.SetHelper(
							helper.guardianInfo, 
							helper.guardianInfo.gd,
							helper.helperUser
							);
					}
				}).StartAsCoroutine();
			base.AisingAction ();
		}

		private IEnumerator SetHelperData(int[] guardianIds)
		{
			// Thumbnails are loaded before any cell is built, so icons are ready when cells are
			// created.
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(guardianIds, GuardianThumnailType.Icon, this).StartAsCoroutine();

			// ヘルパリスト作成
			var index = 0;
			foreach (var cell in DATAPOOL.ROOT.helper.helper_list)
			{
				// Used helpers are skipped and do not advance index, so cell indices stay
				// contiguous from zero.
				if (cell.is_used == 1)
				{
					continue;
				}
				var go = scrollContainer.Add(helperSelectItem).GetComponent<HelperItemSet>();
				go.CreateGuardianAsObservable(cell, index,false).Subscribe().AddTo(gameObject);
				guardianCells.Add(go);
				index++;
			}

			// ヘルパセル選択時の挙動
			onClickAsObservable()
				.SelectMany(cell => ScreenManager.Instance.PushScreen(SCREENID.SinglePlayDeckSelect),
					(cell, go) => {
					// The click stream merges only cells that exist when it is subscribed, so it
					// must be set up after the build loop; each click pushes a new deck select
					// screen.
					var screen = go.GetComponent<SinglePlayDeckSelectScreen>();
					if(screen!=null){
						screen.SetHelper(
							cell.guardianInfo, 
							cell.guardianInfo.gd,
							cell.helperUser
						);
					}
					return cell;
				}).Subscribe().AddTo(gameObject);

			// 一覧更新
			UpdateButton.OnClickAsObservable()
				.SelectMany(a=>Observable.FromCoroutine(()=>ListUpdate()))
				.Delay (TimeSpan.FromSeconds (UPDATE_THROTTLE_TIME))
				.Do(a=>UpdateButton.interactable =true)
				.Do(a=>CodexUtil.DLog("Release"))
				.FirstOrDefault()
				.Repeat()
				.Subscribe().AddTo(this);
		}
		/// <summary>
		/// ヘルパー一覧を更新する
		/// </summary>
		private IEnumerator ListUpdate()
		{
			// The button stays disabled until the pipeline in SetHelperData re-enables it
			// UPDATE_THROTTLE_TIME seconds after this coroutine ends; FirstOrDefault with Repeat
			// then subscribes again for the next click.
			UpdateButton.interactable = false;
			CodexUtil.DLog ("Update");
			yield return ObservableJRpc.GetHelperList(true).StartAsCoroutine();
			// Distinct loads each guardian's icon once even when several helpers share it; used
			// helpers are included.
			var guardianIds = DATAPOOL.ROOT.helper.helper_list.Select(x=>x.gd.guardian_id).Distinct().ToArray();
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(guardianIds, GuardianThumnailType.Icon, this).StartAsCoroutine();

			var cells = guardianCells.Indexed ();
			var tasks = new List<IObservable<Unit>> ();

			var unusedHelpers = DATAPOOL.ROOT.helper.helper_list.Where (x => x.is_used != 1).ToList ();
			foreach(var cell in cells){
				// Existing cells are reused by position in the fresh list of unused helpers; a cell past the end of
				// the list gets null and is hidden. No cells are added here, so entries beyond the
				// current cell count are not shown.
				var helper = unusedHelpers.ElementAtOrDefault (cell.Index);
				var enable = helper != null;
				cell.Element.gameObject.SetActive (enable);
				// Every cell, hidden ones included, is refreshed, and WhenAll waits for all of
				// them before the coroutine ends.
				tasks.Add (cell.Element.CreateGuardianAsObservable (helper, cell.Index,true));
			}
			yield return Observable.WhenAll (tasks).StartAsCoroutine();
		}

		/// <summary>
		/// メニューから来た時
		/// </summary>
		/// <returns>The request data.</returns>
		public override IEnumerator InitialRequestData()
		{
			//	ヘルパー一覧取得
			yield return ObservableJRpc.GetHelperList (false).StartAsCoroutine();

			var guardianIds = DATAPOOL.ROOT.helper.helper_list.Select(x=>x.gd.guardian_id).Distinct().ToArray();

			// ヘルパー情報設定
			yield return Observable.FromCoroutine(()=>SetHelperData(guardianIds)).StartAsCoroutine();
		}

		public IObservable<HelperItemSet> onClickAsObservable ()
		{
			// Reads the container's children at call time and keeps only those with a
			// HelperItemSet component.
			IEnumerable<IObservable<HelperItemSet>> items = scrollContainer.Children ().OfComponent<HelperItemSet> ().Select (cell => cell.onClickAsObservable ());
			return items.Merge ();
		}

		// 画面更新
		private void UpdateScreen (List<HelperItemSet> selectionCell)
		{

			//ガーディアンセルの消滅
			foreach (var cell in guardianCells)
			{
				cell.gameObject.SetActive(false);
			}

			foreach (var cell in selectionCell)
			{
				cell.transform.SetSiblingIndex(selectionCell.Count - 1);
			}

			foreach (var cell in selectionCell)
			{
				cell.gameObject.SetActive(true);
			}
		}


	}
}
