/*
 * Drives an InfiniteScroll list in which each row holds two gears. Assigning Screen sets the row
 * count from the gear list. OnPostSetupItems runs once the scroll objects exist: it hooks
 * OnUpdateItem, sizes the content height to the row count and collects each GearLine into
 * itemLines. OnUpdateItem then fills or hides a recycled row by its index, and the selection
 * methods forward to every collected line.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Codex
{
	/// <summary>リストスクロールのパーツ</summary>
	public class GearScrollContainer : UIBehaviour, IInfiniteScrollSetup
	{
		GearScreenCommon screen = null;
		public GearScreenCommon Screen
		{ 
			get
			{
				return screen;
			}
			set
			{
				screen = value;
				// The value must be non-null, since its GearList is read at once. Rows are rounded
				// up: 5 gears over 2 cells gives 3 rows, and 0 gears gives 0.
				HorizontalListCount = Mathf.CeilToInt((float)screen.GearList.Count / (float)HorizontalCellNum);
			}
		}

		private static readonly int HorizontalCellNum = 2;
		private int HorizontalListCount = 20;
		private List<GearLine> itemLines = new List<GearLine>();
		public List<GearLine> ItemLines 
		{ 
			get
			{
				return itemLines;
			}
			private set
			{
				itemLines = value;
			}
		}

		/// <summary>
		/// Refreshes every line already collected from the scroll view, then runs the post-setup
		/// pass again, which also appends the same lines to itemLines again.
		/// </summary>
		public void CreateCells()
		{
			foreach(var item in itemLines)
			{
				item.UpdateItemCells(screen);
			}
			OnPostSetupItems();
		}

		// スクロールオブジェクト生成完了時にコールされます
		public void OnPostSetupItems()
		{
			HorizontalListCount = Mathf.CeilToInt((float)screen.GearList.Count / (float)HorizontalCellNum); // スクロールオブジェクト生成完了時にアイテム数を最新化
			InfiniteScroll scrollView = GetComponent<InfiniteScroll>();
			// Removing before adding keeps a single subscription when this runs again, as it does
			// from CreateCells.
			scrollView.onUpdateItem.RemoveListener(OnUpdateItem);
			scrollView.onUpdateItem.AddListener(OnUpdateItem);

			ScrollRect scroll = GetComponentInParent<ScrollRect> ();
			if(scroll != null)
			{
				GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
			}

			// スクロール開始位置調整
			var rectTransform = GetComponent<RectTransform>();
			var pos = rectTransform.localPosition;
			pos.x = 0;
			rectTransform.localPosition = pos;
			// スクロール範囲調整
			var size = rectTransform.sizeDelta;
			// Content height is one item height per row, so an ItemScale of 100 and 3 rows gives
			// 300.
			size.y = scrollView.ItemScale * HorizontalListCount;
			rectTransform.sizeDelta = size;

			List<RectTransform> list = gameObject.GetComponent<InfiniteScroll>().m_itemList;

			foreach (RectTransform l in list)
			{
				var codexList = l.gameObject.GetComponent<GearLine>();
				if( codexList != null)
				{
					itemLines.Add(codexList);
				}
			}
		}

		public void OnUpdateItem(int itemCount, GameObject obj)
		{
			// インデックスが最大値を超えてたら非アクティブで返却
			if (itemCount < 0 || HorizontalListCount <= itemCount)
			{
				obj.SetActive(false);
				return;
			}

			obj.SetActive(true);

			GearLine cell = obj.GetComponentInChildren<GearLine>();
			cell.UpdateItemCells(itemCount, screen);
		}

		public void SetAllCellSelectableState( bool selectable )
		{
			foreach( var item in itemLines )
			{
				item.SetAllCellSelectableState( selectable );
			}
		}

		public void UnSetSelectionIcon()
		{
			foreach( var item in itemLines )
			{
				item.UnSetAllCellSelectionIcon();
			}
		}

		public void SetSelectionIcon()
		{
			foreach( var item in itemLines )
			{
				item.SetAllCellSelectionIcon();
			}
		}
	}
}
