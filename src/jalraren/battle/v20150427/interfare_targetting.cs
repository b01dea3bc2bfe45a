/*
 * Redirects an enemy target to a covering guardian, meaning one holding reinforce 100, and logs
 * that guardian's passive.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace jalraren.battle.v20150427
{
	using Datapool;
	using Datapool.Staticdata;

	public static class interfare_targetting
	{
		public static bool has_covering(this AnyTeam self) {
			return PP_targettingmisc.enumAllGuardians(self).Any(o=>o.reinforce.ContainsKey(100));
		}
		public static void interfere_targetting_cause_covered(this AnyTeam team, ref int target_num) {
			if(!team.has_covering()) {
				return;
			}
			int copy_target_num = target_num;
			// Takes the first covering guardian other than the current target; if only the target
			// itself covers, the target stays unchanged.
			IEnumerable<IAnyGuardian> rev = PP_targettingmisc.enumAllGuardians(team).Where(o=> o.order != copy_target_num && o.reinforce.ContainsKey(100));
			foreach(IAnyGuardian x in rev) {
				target_num = copy_target_num = x.order;
				(x as OAnyGuardian).__timeline.builder(x, CDXstorytype.ABILITY_PASSIVE, ability_id: x.reinforce [100].ability).Append();
				break;
			}
		}
	}

}
