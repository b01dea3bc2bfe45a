/*
 * Compares two snapshots of an accepted quest and reports progress when the last open otukai's
 * item count in after is greater than the one in before.
 */
using System.Linq;

namespace Codex.Quest
{
    ///<summary>
    /// クリアされたお使いを表すクラス
    ///</summary>
    public class QuestChangeInfo
    {
        public QuestReceiveInfo before;
        public QuestReceiveInfo after;

        public bool ProgressChanged()
        {
            return before.OpenOtukaiList().LastOrDefault().itemNum 
                < after.OpenOtukaiList().LastOrDefault().itemNum;
        }
    }
}
