/*
 * MP helpers: cost reduction, zero-MP and MP-block checks, and draining MP capped at what the
 * guardian holds.
 */
using System.Linq;

namespace jalraren.battle.v20150427
{
	using Datapool;
	using Datapool.Staticdata;

	internal static class mpproc {
		public static int estimate_consume_mp(this OAnyGuardian self, int src) {
			if(src == 0) {
				return 0;
			}
			if(self.reinforce.ContainsKey(71)) {
				liveEffects mpreduce = self.reinforce[71];
				self.__timeline.builder(self, CDXstorytype.ABILITY_PASSIVE, ability_id: mpreduce.ability).Append();
				// An integer percentage cut with a floor of 1. For example, cost 10 at 30 gives 7,
				// and cost 1 at 50 gives 0, which is raised to 1.
				src = src * (100 - mpreduce.abilityspec[1]) / 100;
				if(src <= 0) {
					src = 1;
				}
			}
			return src;
		}
		internal static bool is_infected_prevent_mp_up(this IAnyGuardian self) {
			return self.infect.ContainsKey(401);
		}
		internal static void indicate_active_prevent_mp_up(this IAnyGuardian self) {
		}
		internal static bool has_zero_mp(this IAnyGuardian self) {
			return self.reinforce.ContainsKey(72);
		}
		internal static void indicate_zero_mp(this IAnyGuardian self) {
			int d = 0;
			self.consume_mp(ref d);
		}
		public static void drain_mp(this OAnyGuardian self, int need_mp) {
			// Caps the drain at current MP: 5 MP against a need of 8 drains and logs 5.
			if(self.mp <= need_mp) {
				need_mp = self.mp;
			}
			self.__timeline.builder(self, CDXstorytype.MP_DAMAGE, need_mp).Append();
			self.consume_mp(ref need_mp);
		}
	}
}
