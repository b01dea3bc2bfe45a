/*
 * Runs the gear sale screen, where the player picks up to 20 owned gears and sells them through a
 * confirmation dialog. The shared GearScreenCommon list is added only after both sprite sheets
 * have loaded, and it is set to screen type 9. Cell clicks come back through a subject, and the
 * choices are kept in ListCellManager.gearSaleChecked. That map links each GearInfo to an array of
 * {cell index, pick order}. Count changes on that map drive the counter text, the buttons and
 * whether cells can be picked. A finished sale clears the map and rebuilds the list without the
 * sold gears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	public class GearSaleScreen : ScreenBase
	{
		[SerializeField]
		GameObject gearListPrefab;
		GearScreenCommon gearListCommon;
		[SerializeField]
		GameObject saleCheckDialogRes;
		[SerializeField]
		Button DecideButton;
		[SerializeField]
		Button ResetButton;
		[SerializeField]
		Text SelectNum;
		List<GearInfo> gearList;
		/// <summary>
		/// Given to the list so that every cell click comes back here and goes to OnClickAction.
		/// </summary>
		Subject<GearListCell> onClickCellAsObservable = new Subject<GearListCell>();
		protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			var sheet1 = SpriteLoader.LoadSpriteSheet (CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);
			var sheet3 = SpriteLoader.LoadSpriteSheet (CONSTPARAM.Spritesheet.ENUM_ID.GEAR, this);

			yield return Observable.WhenAll (sheet1, sheet3)
				.StartAsCoroutine ();

			// Added only after both sprite sheets are loaded, since the list and its cells draw
			// from them.
			var listObj = base.gameObject.AddFirst (gearListPrefab, TransformCloneType.Origin, true);
			gearListCommon = listObj.GetComponent<GearScreenCommon> ();
			// Type 9 makes the list use the sale empty text and the sale scroll layout, turns off
			// its equip mode, and shows owned over maximum gears.
			gearListCommon.ScreenType = 9;
			gearListCommon.OnClickAsObservable = onClickCellAsObservable;

			yield return Observable.FromCoroutine (CreateGearList, false)
				.StartAsCoroutine ();
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		protected override void InitializeScreen ()
		{
			onClickCellAsObservable
				.Subscribe (cell => {
				OnClickAction (cell);
				}).AddTo (base.gameObject);

			// Zero picks turns off Decide and Reset. One to nineteen picks turns them on. At 20 or
			// more picks every cell is locked against new picks.
			ListCellManager.gearSaleChecked.ObserveCountChanged ().Subscribe (count => {
				SelectNum.text = count.ToString ();
				if (count == 0) {
					DecideButton.interactable = false;
					ResetButton.interactable = false;
					gearListCommon.SetAllCellSelectableState (true);
				} else if (count >= 20) {
					gearListCommon.SetAllCellSelectableState (false);
				} else {
					DecideButton.interactable = true;
					ResetButton.interactable = true;
					gearListCommon.SetAllCellSelectableState (true);
				}
			}).AddTo (base.gameObject);

			ResetButton.OnClickAsObservable ()
				.Subscribe (_ => {
				gearListCommon.UnSetSelectionIcon ();
				ListCellManager.gearSaleChecked.Clear ();
			}).AddTo (base.gameObject);

			DecideButton.OnClickAsObservable ()
				.SelectMany (_ => {
				var selected = ListCellManager.gearSaleChecked.Keys.Select (cell => cell).ToArray ();
				return ScreenManager.Instance.ShowDialog (saleCheckDialogRes, selected);
			}).Select (go => go.GetComponent<GearSaleCheckDialog> ())
				.SelectMany (dialog => dialog.SaledIdsAsObservable ())
				.FirstOrDefault ()
				.Repeat ()
				.CatchIgnore ((Exception ex) => CodexUtil.ELog ("GearSaleDecide [ex]:{0}", ex))
				.Subscribe (sale => {
				onSaleComplete (sale);
				gearListCommon.SetEnableEmptyText ();
			}).AddTo (base.gameObject);
		}

		private IEnumerator CreateGearList ()
		{
			gearList = DATAPOOL.ROOT.HaveGears ();

			yield return gearListCommon.CreateScreenAsync (gearList, false).StartAsCoroutine ();
		}

		private void OnClickAction (GearListCell cell)
		{
			//選択解除
			if (ListCellManager.gearSaleChecked.ContainsKey (cell.info)) {
				cell.unsetSelectionIcon ();
				// Index 1 holds the pick order that is shown on the cell icon.
				var selectionId = ListCellManager.gearSaleChecked [cell.info] [1];
				ListCellManager.gearSaleChecked.Remove (cell.info);
				if (ListCellManager.gearSaleChecked.Count > 0) {
					// Picks after the removed one move down by one. With A=1, B=2 and C=3,
					// removing B gives C=2, and the icons are then redrawn.
					ListCellManager.gearSaleChecked.ForEach (dicCell => {
						if (selectionId < dicCell.Value [1]) {
							var changedValue = dicCell.Value [1] - 1;
							dicCell.Value [1] = changedValue;
						}
					});
					gearListCommon.SetSelectionIcon ();
				}
			}
			//セット
			else {
				// The next pick number. A 21st pick is ignored.
				int count = ListCellManager.gearSaleChecked.Count + 1;
				if (count <= 20) {
					cell.setSelectionIcon (count);
					ListCellManager.gearSaleChecked.Add (cell.info, new int[] {cell.cellIndex, count});
				}
			}
		}

		/// <summary>
		/// Ons the sale complete.
		/// </summary>
		/// <param name="saleList">Sale list.</param>
		private void onSaleComplete (string[] saleList)
		{
			// Icons and the selection map are cleared first. The sold uniqueIds are then removed
			// from the list, and the counts are read again from the data pool.
			gearListCommon.UnSetSelectionIcon ();
			//ListCellManagerが保持しているリストをクリアする
			ListCellManager.gearSaleChecked.Clear ();

			gearListCommon.RemoveCell (saleList);
			gearList = DATAPOOL.ROOT.HaveGears ();
			gearListCommon.GearNumUpdate ();
			gearListCommon.SetAllCellSelectableState (true);
		}
	}
}
