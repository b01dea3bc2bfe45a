using Datapool.Staticdata;

namespace Codex
{
    /// <summary>
    /// How a battle changed the player's rank: the fame (player exp) gained and the rank and exp
    /// before and after, from battleresult_t.userdata_changes ([0] before, [1] after).
    /// </summary>
    public class ResultPlayerChanges
    {
        public int getexp;
        public battleresult_userdata_changes_t before;
        public battleresult_userdata_changes_t after;

        public ResultPlayerChanges(battleresult_t result)
        {
            getexp = result.player_get_exp;
            var changes = result.userdata_changes;
            if (changes != null && changes.Length > 0)
            {
                before = changes[0];
                after = changes[changes.Length - 1];
            }
        }

        public bool IsRankup()
        {
            return before != null && after != null && after.rank > before.rank;
        }

        /// <summary>Exp still needed for the next rank after the battle; 0 at the top rank or without data.</summary>
        public int RemainExp()
        {
            if (after == null)
                return 0;
            var next = DATAPOOL.ROOT.Playerrank.findById(after.rank + 1);
            if (next == null)
                return 0;
            return System.Math.Max(0, next.total_exp - after.exp);
        }
    }
}
