/*
 * Fills one row of guardian cells in a scrolling list. The row index picks a slice of the list
 * view's sorted visible guardians, and each cell in the row is set up from one entry. Setting up a
 * cell wires its deck mark, its disabled state while selling is off, a long-press that opens a
 * detail screen, and a click forwarded to the list view's subject. Long-press and click
 * subscriptions live in one composite that is thrown away at the start of each refresh and on
 * destroy. SetItemCountIndex must run before UpdateGuardianCells, because the row index decides
 * which entries the row shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Codex
{
	public class GuardianHorizontalList : Object2D
	{
		[SerializeField]
		private GuardianCellController[] cells;

		[SerializeField]
		private GuardianListCommon guardianListView;


		/// <summary>
		/// Holds only the long-press and click subscriptions from SetUpCell. It is replaced on each
		/// refresh, because a disposed CompositeDisposable immediately disposes anything added to
		/// it later.
		/// </summary>
		private CompositeDisposable disposableList = new CompositeDisposable();

		/// <summary>
		/// Row position within the scroll list. A negative value makes UpdateGuardianCells hide the
		/// whole row.
		/// </summary>
		[SerializeField]
		private int myItemCountIndex;

		public void SetItemCountIndex(int index)
		{
			myItemCountIndex = index;
		}

		public void SetAllCellSelectableState( bool selectable ) {
			foreach( GuardianCellController cell in cells ) {
				if(selectable)
				{
					cell.SelectAllResetAction();
				}
				else
				{
					cell.SelectMaxAction();
				}
			}
		}

		public void UnSetAllCellSelectionIcon(){
			foreach(var cell in cells){
				cell.unsetSelectionIcon();
			}
		}

		public void SetAllCellSelectionIcon(){
			foreach(var cell in cells){
				cell.updateSelectionIcon();
			}
		}

		public void SetUpCell( PlayerGuardianInfo info, GuardianCellController cellController, bool isDeck = false ) {
			// A deck mark is set only when isDeck is true and the list view has a deck list. A
			// guardian is marked when any deck entry shares its uniqueId.
			var deckUpdater = guardianListView.DeckGuardianCellInfoList;
			if(deckUpdater != null)
			{
				if(isDeck)
				{
					if(deckUpdater.Any(x => x.uniqueId == info.uniqueId))
					{
						cellController.DeckSetting(true);
					}
					else
					{
						cellController.DeckSetting(false);
					}
				}
			}

			// This subscription is tied to the row's GameObject rather than disposableList, so it
			// lasts until the row is destroyed, not just until the next refresh.
			cellController.CreateGuardianAsObservable( info)
					.Subscribe()
					.AddTo( gameObject );

			// While selling is disabled, deck-blocked ids are checked first. Locked, selected or
			// party guardians are disabled and also dropped from the shared sale-check collection.
			if(guardianListView.IsSellDisable)
			{
				if(guardianListView.DeckDisableUniqueIds.Length > 0 && guardianListView.DeckDisableUniqueIds.Contains(info.uniqueId))
				{
					cellController.setDisable();
				}
				else if(info.isLock || info.isSelection || info.isParty)
				{
					cellController.setDisable();
					ListCellManager.guardianSaleChecked.Remove(info);
				}
				else
				{
					cellController.setEnable();
				}
			}
			cellController.SetSortStatusMode(TemporarilySaved.SortKey);

			// The pushed screen's subscription is tied to this component, while the long-press
			// subscription itself goes into disposableList and ends on the next refresh.
			cellController.onLongDownAsObservable()
			.Subscribe(cell => {
				SingletonBase<ScreenManager>.Instance.PushScreen(25, new GuardianDetailScreen.GuardianDetailSetting(cell.GuardianInfo, false))
				.Subscribe()
				.AddTo( this );
			})
			.AddTo(disposableList);

			// Runs once for every cell set up, so it reapplies the list view's selectable flag to
			// the whole row each time.
			SetAllCellSelectableState(guardianListView.Selectable);

			// Clicks are forwarded only when the list view exposes a subject to receive them.
			if(guardianListView.onClickAsObservable != null)
			{
				cellController.onClickAsObservable()
				.Subscribe(cell => {
					CodexUtil.DLog("onclickcell = " + cell.name);
					guardianListView.onClickAsObservable.OnNext(cell);
				})
				.AddTo( disposableList );
			}
		}

		public void UpdateGuardianCells( bool isDeck = false)
		{
			// Dropping the previous subscriptions stops a reused row from firing handlers for
			// guardians it no longer shows.
			if( disposableList != null ) {
				disposableList.Dispose();
				disposableList = new CompositeDisposable();
			}

			if( myItemCountIndex < 0 ) {
				gameObject.SetActive( false );
				return;
			}

			var isActiveElement = false;

			var visibleCellInfoList = guardianListView.SortedVisibleGuardianCellInfoList;
			var numCellInfo = visibleCellInfoList.Count();

			for( int i = 0; cells.Length > i; ++i ) {
				var cell = cells[i];
				// Maps row and column to a flat list index. With five cells per row, row 3 column
				// 2 gives 3*5+2 = 17.
				var cellIndex = myItemCountIndex * cells.Length + i;
				cell.cellIndex = cellIndex;

				// Cells past the end of the list are hidden. With 17 entries and five-cell rows,
				// row 3 shows only entries 15 and 16.
				if( cellIndex >= numCellInfo ) {
					cell.gameObject.SetActive( false );
					continue;
				}

				var currentInfo = visibleCellInfoList[cellIndex];

				SetUpCell( currentInfo, cell, isDeck );
				cell.gameObject.SetActive( true );
				isActiveElement = true;
			}
			// The row stays visible only if at least one cell received an entry.
			gameObject.SetActive( isActiveElement );
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if( disposableList != null ) {
				this.disposableList.Dispose();
			}
		}
	}
}
