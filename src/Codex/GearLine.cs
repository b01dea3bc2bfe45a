/*
 * One row of a gear list, built from a fixed array of cell objects. UpdateItemCells maps the row
 * index to a slice of the screen's GearList and first disposes the row's earlier subscriptions. It
 * then sets up each cell that has data: a tap is forwarded to the screen's click subject, and a
 * long press opens the detail dialog. The other methods apply selection state or icons to every
 * cell in the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Datapool.Staticdata;
using UnityEngine;
using UniRx;
using UniRx.Triggers;


namespace Codex
{
	/// <summary>
	/// 1行のセルの情報.
	/// </summary>
	public class GearLine : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] cells;
		[SerializeField]
		GameObject GearDetailDialog;

		/// <summary>
		/// Remembers the row index so that UpdateItemCells(screen) can refresh the same row again.
		/// </summary>
		private int myItemCountIndex;

		/// <summary>
		/// Subscriptions made for the cells' current data. They are disposed on each refresh so
		/// that reused cells do not keep firing old handlers.
		/// </summary>
		List<IDisposable> disposableList = new List<IDisposable> ();

		/// <summary>
		/// Returns an empty list when cells is null. A cell without a GearListCell component adds a
		/// null entry.
		/// </summary>
		public List<GearListCell> GuardianItemCellControllers ()
		{

			var cellControllers = new List<GearListCell> ();
			if (cells != null)
			{
				foreach (var cell in cells)
				{
					cellControllers.Add (cell.GetComponent<GearListCell> ());
				}
			}
			return cellControllers;
		}

		/// <summary>
		/// Sets up cell.
		/// </summary>
		/// <param name="itemcell">Itemcell.</param>
		public void SetUpCell (GearInfo info, GearListCell itemcell, GearScreenCommon screen)
		{
			itemcell.gameObject.name = info.Name;

			//終了時にはDisposeしてね(仕方無し・・)
			itemcell.SetData (info, screen.ScreenType);
			// Taps are forwarded only when the screen provides a click subject. A long press is
			// always wired up.
			if (screen.OnClickAsObservable != null)
			{
				var d = itemcell.OnClickCellAsObservable ()
				   .Subscribe (cell =>
					   {
						   screen.OnClickAsObservable.OnNext (cell);
					   })
				   .AddTo (this.gameObject);
				disposableList.Add (d);
			}


			var d2 = itemcell.onLongDownAsObservable ()
				.SelectMany (cell => SingletonBase<ScreenManager>.Instance.ShowDialog (GearDetailDialog, cell.info))
				.Subscribe ()
				.AddTo (this.gameObject);
			disposableList.Add (d2);

		}


		/// <summary>
		/// Updates the item cells.
		/// </summary>
		/// <param name="screen">Screen.</param>
		public void UpdateItemCells (GearScreenCommon screen)
		{

			UpdateItemCells (myItemCountIndex, screen);
		}

		public void UpdateItemCells (int itemCount, GearScreenCommon screen)
		{

			myItemCountIndex = itemCount;

			//終了時にはDisposeしてね(仕方無し・・)
			foreach (var d in disposableList)
			{
				// Disposal happens before the null check, so passing a null screen clears the
				// handlers but leaves the cells' visibility unchanged.
				d.Dispose ();
			}

			disposableList.Clear ();

			if (screen == null)
				return;

			List<GearInfo> myItems = screen.GearList;

			for (var i = 0; i < cells.Length; i++)
			{
				GearListCell controller = cells [i].GetComponent<GearListCell> ();

				// For example, row 2 with 4 cells uses data indices 8 to 11. If the list has 10
				// items, the last two cells are hidden.
				var dataIndex = (itemCount * cells.Length) + i;

				if (myItems.Count <= dataIndex)
				{
					//取得できないデータのセルは非表示にする.
					controller.gameObject.SetActive (false);
				}
				else
				{
					var data = myItems [dataIndex];
					SetUpCell (data, controller, screen);
					controller.gameObject.SetActive (true);

				}
			}

		}

		public void SetAllCellSelectableState (bool selectable)
		{

			foreach (var cell in this.cells)
			{
				GearListCell controller = cell.GetComponent<GearListCell> ();

				if (selectable)
				{
					controller.SelectAllResetAction ();
				}
				else
				{
					controller.SelectMaxAction ();

				}

			}
		}

		public void UnSetAllCellSelectionIcon ()
		{
			foreach (var cell in this.cells)
			{
				GearListCell controller = cell.GetComponent<GearListCell> ();

				controller.unsetSelectionIcon ();
			}
		}

		public void SetAllCellSelectionIcon ()
		{
			foreach (var cell in this.cells)
			{
				GearListCell controller = cell.GetComponent<GearListCell> ();

				controller.updateSelectionIcon ();
			}
		}
	}
}
