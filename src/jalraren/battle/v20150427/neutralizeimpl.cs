/*
 * Decides how a target cancels an incoming action, based on the action's disturbance type and the
 * reinforce and infect keys on the target. how_neutralize tries spoiling, then reflecting, then
 * counterattacking. It returns the first that applies, together with the ability ID of the effect
 * responsible.
 */
using System.Linq;

namespace jalraren.battle.v20150427
{
	using Datapool;
	using Datapool.Staticdata;

	using static awaken_ability;

	internal static class neutralizeimpl
	{
		public enum type
		{
			NONE,
			SPOILED,// 脱力
			REFLECT,// 反射
			COUNTER,// 反撃
		}
		internal static bool can_spoil_by(this IAnyGuardian target_g, awaken_ability.disturb_type distrub_type, out int by_ability_id) {
			by_ability_id = 0;
			bool isso = target_g.reinforce.ContainsKey(210);
			// Reinforce 210 spoils basic and physical actions and 211 spoils magical ones; heal
			// and other types are never spoiled.
			if(distrub_type == disturb_type.PHYSICAL || distrub_type == disturb_type.BASIC) {
				if(isso) {
					by_ability_id = target_g.reinforce[210].ability;
					return true;
				}
			}
			bool meashi = target_g.reinforce.ContainsKey(211);
			if(distrub_type == disturb_type.MAGICAL) {
				if(meashi) {
					by_ability_id = target_g.reinforce[211].ability;
					return true;
				}
			}
			return false;
		}
		internal static bool can_reflect_by(this IAnyGuardian target_g, awaken_ability.disturb_type distrub_type, out int by_ability_id) {
			by_ability_id = 0;
			bool namida = target_g.reinforce.ContainsKey(52);
			if(!namida) {
				return false;
			}
			// Reinforce 52 reflects magical and healing actions only.
			switch(distrub_type) {
			case awaken_ability.disturb_type.MAGICAL :
				by_ability_id = target_g.reinforce[52].ability;
				return true;
			case awaken_ability.disturb_type.HEAL:
				goto case awaken_ability.disturb_type.MAGICAL;
			default:
				return false;
			}
		}
		public static bool can_counterattack_by(this IAnyGuardian target_g, awaken_ability.disturb_type distrub_type, out int by_ability_id) {
			by_ability_id = 0;
			bool kousei = target_g.reinforce.ContainsKey(54);
			if(!kousei) {
				return false;
			}
			// Infect 501 or 502 blocks the counterattack; these are the same keys that cancel a
			// caster's own action in AbilityDispatcher.
			bool stun = target_g.infect.Keys.Any(o=> o== 501 || o == 502);
			if(stun) {
				return false;
			}
			switch(distrub_type) {
			case awaken_ability.disturb_type.BASIC :
			case awaken_ability.disturb_type.PHYSICAL :
			case awaken_ability.disturb_type.MAGICAL :
				by_ability_id = target_g.reinforce[54].ability;
				return true;
			default:
				return false;
			}
		}
		public static neutralizeimpl.type how_neutralize(this IAnyGuardian target_g, awaken_ability.disturb_type d_type, out int by_ability_id) {
			by_ability_id = 0;
			// Each helper resets by_ability_id to 0 before testing, so a NONE result always
			// reports 0. A target holding both 210 and 54 that faces a physical action is spoiled,
			// not countered.
			if(d_type == awaken_ability.disturb_type.NONE) {
				return type.NONE;
			}
			if(target_g.can_spoil_by(d_type, out by_ability_id)) {
				return type.SPOILED;
			}
			else if(target_g.can_reflect_by(d_type, out by_ability_id)) {
				return type.REFLECT;
			}
			else if(target_g.can_counterattack_by(d_type, out by_ability_id)) {
				return type.COUNTER;
			}
			return type.NONE;
		}
	}
}
