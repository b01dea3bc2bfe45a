/*
 * Shows RankingTableData rows in a table view with a fixed cell height of 68 and remembers the
 * current user's row so scrolling can default to it. That default is zero until CreateTableData
 * finds a row marked isMine.
 */
using System.Linq;
using UnityEngine;

namespace Codex.Ranking
{
    public class RankingTableView : TableViewController<RankingTableData>
    {
        private int mineIndex = 0;

        [Button("method", "viewName")]
        public int viewName;

        public int indexx;


        protected override float CellHeightAtIndex(int index)
        {
            return (68);
        }

        public void CreateTableData(System.Collections.Generic.List<RankingTableData> list, bool isUpdate = false)
        {
            // Existing data is replaced only when isUpdate is set or nothing is loaded yet;
            // otherwise the call does nothing.
            if (isUpdate || tableData.NullOrEmpty())
            {
                this.tableData = list;
                if (!this.tableData.NullOrEmpty()){
                    RankingTableData mineData = this.tableData.FirstOrDefault(x => x.isMine);
                    // When no row belongs to the user, mineIndex keeps its previous value.
                    if (mineData != null)this.mineIndex = mineData.cellIndex - 1;
                    this.UpdateContents();
                }
            }
        }
        
        public override void MoveScrollBarPos(int index = -1, float duration = 0.5f)
        {
            int i = index == -1 ? this.mineIndex : index;
            base.MoveScrollBarPos(i, duration);
        }

        public void method()
        {
            base.MoveScrollBarPos(indexx, 0.5f);
        }
        
    }
}
