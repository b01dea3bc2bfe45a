/*
 * Shows room search results as fixed 144-unit rows, copying the given list before refreshing the
 * table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Codex.Matching{
	public class MatchingRoomListTableView: TableViewController<SearchRoomResult> {

		protected override float CellHeightAtIndex (int index)
		{
			return 144f;
		}

		public void CreateTableData(List<SearchRoomResult> data){
			tableData = data.ToList ();
			UpdateContents ();
		}
	}
}
