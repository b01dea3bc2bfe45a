/*
 * Drives an infinite-scroll list of guardian rows with five cells per row. The row count is the
 * ceiling of the visible guardian count divided by five. It is recomputed when GuardianList is
 * assigned and again in OnPostSetupItems, and it sets the content height and bounds which row
 * indices OnUpdateItem shows. OnPostSetupItems hooks OnUpdateItem to the scroll's item-update
 * event and collects the row components, which the selection helpers then fan out to. GuardianList
 * must be set before OnPostSetupItems or UpdateGuardianCells run.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Codex
{
	public class GuardianItemControllerLimited : UIBehaviour, IInfiniteScrollSetup {
		public bool isDeck = false;

		/// <summary>
		/// Should match each row's cell count, since GuardianHorizontalList computes flat indices
		/// from its own cells.Length.
		/// </summary>
		private static readonly int HorizontalGuardianListCellNum = 5;
		public bool DeckSetting { set { isDeck = value; } }

		/// <summary>
		/// Stays at 20 until GuardianList is assigned or OnPostSetupItems runs.
		/// </summary>
		private int guardianHorizontalListCount = 20;

		public int GuardianHorizontalListCount {
			get { return guardianHorizontalListCount; }
			set { guardianHorizontalListCount = value; }
		}

		private GuardianListCommon guardianList;
		public GuardianListCommon GuardianList {
			get { return guardianList; }
			set {
				// For example, 12 visible guardians give ceil(12/5) = 3 rows.
				guardianList = value;
				// 一行にHorizontalGuardianListCellNum個セルを表示するので、必要数量はcellインフォをHorizontalGuardianListCellNumで割って出力
				guardianHorizontalListCount = Mathf.CeilToInt( ( float )guardianList.SortedVisibleGuardianCellInfoList.Count / ( float )HorizontalGuardianListCellNum );
			}
		}

		/// <summary>
		/// Filled by OnPostSetupItems from the scroll's item list. Every fan-out method below works
		/// on it.
		/// </summary>
		private List<GuardianHorizontalList> guardianHorizontalList = new List<GuardianHorizontalList>();
		public List<GuardianHorizontalList> GuardianHorizontalList {
			get { return guardianHorizontalList; }
			private set {
				guardianHorizontalList = value;
			}
		}

		public void SetAllCellSelectableState(bool selectable)
		{
			foreach(var horizontalList in guardianHorizontalList)
			{
				horizontalList.SetAllCellSelectableState( selectable );
			}
		}

		public void UnSetSelectionIcon(){
			foreach(var horizontalList in guardianHorizontalList){
				horizontalList.UnSetAllCellSelectionIcon();
			}
		}

		public void SetSelectionIcon(){
			foreach(var horizontalList in guardianHorizontalList){
				horizontalList.SetAllCellSelectionIcon();
			}
		}

		/// <summary>
		/// Refreshes the known rows, then reruns setup so the row count and content height follow
		/// the current list.
		/// </summary>
		public void UpdateGuardianCells()
		{
			foreach(var horizontalList in guardianHorizontalList){
				horizontalList.UpdateGuardianCells(isDeck);
			}
			OnPostSetupItems();
		}

		/// <summary>
		/// Each call adds rows to the list again, so repeated calls
		/// repeat the per-row updates.
		/// </summary>
		public void OnPostSetupItems()
		{
			// 一行にHorizontalGuardianListCellNum個セルを表示するので、必要数量はcellインフォをHorizontalGuardianListCellNumで割って出力
			guardianHorizontalListCount = Mathf.CeilToInt( ( float )guardianList.SortedVisibleGuardianCellInfoList.Count / ( float )HorizontalGuardianListCellNum );

			var infiniteScroll = GetComponent<InfiniteScroll>();
			// Removing the handler before adding it keeps it registered only once, however many
			// times setup runs.
			infiniteScroll.onUpdateItem.RemoveListener( OnUpdateItem );
			infiniteScroll.onUpdateItem.AddListener( OnUpdateItem );

			var scroll = GetComponentInParent<ScrollRect>();
			// Clamped movement stops scrolling past the content height set just below.
			if( scroll != null ) GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Clamped;

			var rtm = GetComponent<RectTransform>();
			var sz = rtm.sizeDelta;
			// For example, an ItemScale of 100 with 3 rows sets the height to 300.
			sz.y = infiniteScroll.ItemScale * guardianHorizontalListCount;
			rtm.sizeDelta = sz;

			var items = this.gameObject.GetComponent<InfiniteScroll>().m_itemList;
			foreach(RectTransform item in items)
			{
				GuardianHorizontalList horizontal = item.gameObject.GetComponent<GuardianHorizontalList>();
				if(horizontal != null)
				{
					guardianHorizontalList.Add( horizontal );
				}
			}
		}

		/// <summary>
		/// itemCount is the row index from the scroll. It is stored on the row before the bounds
		/// check. Indices outside 0 to count-1 hide the object, so with 3 rows, index 3 is hidden.
		/// </summary>
		public void OnUpdateItem( int itemCount, GameObject obj ) {
			var guardianHorizontal = obj.GetComponentInChildren<GuardianHorizontalList>();
			guardianHorizontal.SetItemCountIndex( itemCount );

			if( itemCount < 0 || itemCount >= guardianHorizontalListCount ) {
				obj.SetActive( false );
			}
			else {
				obj.SetActive( true );
				guardianHorizontal.UpdateGuardianCells(isDeck);
			}
		}

	}
}
