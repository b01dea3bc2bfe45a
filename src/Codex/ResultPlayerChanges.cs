using System;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>
	/// What a battle changed for the player: the exp gained and the rank and exp before and after
	/// (battleresult_t.userdata_changes holds [0] before, [1] after).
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

		/// <summary>Exp still needed after the battle to reach the next rank (0 at the last rank).</summary>
		public int RemainExp()
		{
			if (after == null)
			{
				return 0;
			}
			Playerrank next = DATAPOOL.ROOT.Playerrank.findById(after.rank + 1);
			return next == null ? 0 : Math.Max(0, next.total_exp - after.exp);
		}
	}
}
