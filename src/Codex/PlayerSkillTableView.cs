/*
 * Table controller for the skill screen. It rebuilds rows from the static skill table, refreshes
 * the cells and then updates the screen's skill-point display. Every row has a fixed height of
 * 328.
 */
using Datapool.Staticdata;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;


namespace Codex
{
	public class PlayerSkillTableView : TableViewController<PlayerSkillTableData>
	{
		public PlayerSkillScreen psScreen;

		protected override float CellHeightAtIndex(int index)
		{
			return 328.0f;
		}

		public void CreateTableData()
		{
			this.tableData = DATAPOOL.ROOT.Playerskill.ToPSTableData().ToList();
			UpdateContents();
			// The point display is refreshed last, so it follows every rebuild, including those
			// after a skill is learned.
			psScreen.SetSkillPoint ();

		}

	}
	
	
}
