/*
 * Extension helpers for ability rows and for guardians' timed effects. Classifiers sort rows into
 * basic, physical and magical attacks. buff2data and reinforce2data turn a row into a liveEffects
 * entry, which ability_effect_add refreshes, replaces or adds while logging status icons to the
 * timeline. EnchantDecay counts each expireable effect down by one, and EnchantExpire logs and
 * purges entries that report expiry; both walk buff, debuff, reinforce and infect through
 * enumEnchants. trigger_is resolves an effect back to its ability row.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace jalraren.battle.v20150427
{
	using Datapool;
	using Datapool.Staticdata;

	public static class abilitymisc
	{
		public static bool is_basic_attack(this Datapool.Staticdata.Ability[] ability) {
			return ability.Length == 1 && ability[0].is_basic_attack();
		}
		public static bool is_basic_attack(this Datapool.Staticdata.Ability ability) {
			// Basic means a series head below 10000 with proc, type and magic all 0.
			return ability.ID == ability.series && ability.ID < 10000 && ability.proc == 0 && ability.type == 0 && ability.magic == 0;
		}
		internal static bool is_any_attack(this Datapool.Staticdata.Ability ability, int magic) {
			// Type 7 counts as an attack for either magic value, so it is both physical and
			// magical. Other rows must be series heads above 10000, so ID 10000 itself matches
			// neither.
			if(ability.type == 7) {
				return true;
			}
			return ability.ID == ability.series && ability.ID > 10000 && (ability.type == 0 || ability.type == 7 || ability.type == 4 || ability.type == 5 || ability.type == 10) && ability.magic == magic;
		}
		public static bool is_any_phisical_attack(this Datapool.Staticdata.Ability ability) {
			return ability.is_any_attack(0);
		}
		public static bool is_any_magical_attack(this Datapool.Staticdata.Ability ability) {
			return ability.is_any_attack(1);
		}
		public static int race_as(this IAnyGuardian self) {
			if(self is EnemyGuardian) {
				// Race comes from the enemy table, keyed by data_id as a string; any other
				// guardian gets -1.
				return DATAPOOL.ROOT.Enemy_guardian[self.data_id.ToString()].race;
			}
			return -1;
		}
		public static liveEffects buff2data(this Datapool.Staticdata.Ability ability_1, int centering=0, bool passive = false, bool visibility = false) {
			// abilityspec holds param_to and the effect value at index centering, so centering
			// must be a valid index into effect.
			return new liveEffects() {
				ability = ability_1.ID,
				abilityspec = new int[] { ability_1.param_to, ability_1.effect[centering] },
				live = ability_1.live,
				passive = passive,
				percent = 100,
				infinity = guardians_passive_abilities.is_mustbe_infinity(ability_1),
				visibility = visibility,
			};
		}
		public static void ability_effect_add(this OAnyGuardian whom, List<liveEffects> buff, Datapool.Staticdata.Ability ability_1, int centering, bool passive = false) {
			bool add_log = !guardians_passive_abilities.is_mustbe_invisible(ability_1);// CSVで明示で消す
			var newer = ability_1.buff2data(centering, passive);
			newer.visibility = add_log;
			// Only a visible entry with the same param_to counts as a match, and only the first
			// match is used.
			Func<liveEffects, bool> is_same_spec = ob => ob.abilityspec[0] == newer.abilityspec[0] && ob.is_icon_visible();
			if(buff.Any(is_same_spec)) {
				liveEffects r1 = buff.Where(is_same_spec).ToArray()[0];
				if(r1.ability == newer.ability) {
					r1.live = newer.live;// 上書きして終了 
					whom.__timeline.builder(whom, CDXstorytype.STATUS_ICON_LIVE, 0, ability_1.ID, new JALRARENTimeLine.detail { after = newer.live }).Append();
					return;
				}
				// 別のアビリティに切り替わるときは消えるのを待つ
				r1.forget();
				whom.EnchantExpire();

				// Ties keep the old value: an old 30 and a new 20 give a new entry carrying 30 and
				// the old ability ID.
				if(r1.abilityspec[1] >= newer.abilityspec[1]) {
					newer.abilityspec[1] = r1.abilityspec[1];// 最も効力がある方を採用
					newer.ability = r1.ability;
				}
			}
			buff.Add(newer);
			if(add_log) {
				whom.__timeline.builder(whom, CDXstorytype.STATUS_ICON_ADD, 0, ability_1.ID, new JALRARENTimeLine.detail { after = newer.live }).Append();
			}
			return;
		}
		public static liveEffects reinforce2data(this Datapool.Staticdata.Ability ability_1, int order, bool passive = false, bool visibility = false) {
			return new liveEffects() {
				ability = ability_1.ID,
				abilityspec = new int[]{ order, ability_1.effect[0] }, // <バフ効果>
				percent = 100,
				live = ability_1.live,
				passive = passive,
				visibility = visibility,
				infinity = guardians_passive_abilities.is_mustbe_infinity(ability_1),
			};
		}
		/// <summary>
		/// Reinforcements are keyed by proc, so a guardian holds at most one per proc. Unlike the
		/// list form, a replacement keeps the new ability ID even when it inherits the old,
		/// stronger value.
		/// </summary>
		public static void ability_effect_add(this OAnyGuardian whom, Dictionary<int, liveEffects> buff, Datapool.Staticdata.Ability ability_1, bool passive = false) {
			bool add_log = !guardians_passive_abilities.is_mustbe_invisible(ability_1);// CSVで明示で消す
			liveEffects newer = ability_1.reinforce2data(whom.order, passive);
			newer.visibility = add_log;
			if(ability_1.proc == 101) {// リフレクトのはああああ
				newer.percent_int = ability_1.effect[0];
			}
			liveEffects w;
			if(buff.ContainsKey(ability_1.proc)) {
				w = buff[ability_1.proc];
				if(w.ability == newer.ability) {
					w.live = newer.live; // 上書きして終了 
					whom.__timeline.builder(whom, CDXstorytype.STATUS_ICON_LIVE, 0, ability_1.ID, new JALRARENTimeLine.detail { after = newer.live }).Append();
					return;
				}
				// 別のアビリティに切り替わるときは消えるのを待つ
				w.forget();
				whom.EnchantExpire();
				if(w.abilityspec[1] >= newer.abilityspec[1]) {
					newer.abilityspec[1] = w.abilityspec[1];// 最も効力がある方を採用
				}
			}
			buff[ability_1.proc] = newer;
			if(add_log) {
				whom.__timeline.builder(whom, CDXstorytype.STATUS_ICON_ADD, 0, ability_1.ID, new JALRARENTimeLine.detail { after = newer.live }).Append();
			}
			return;
		}
		/// <summary>
		/// Enumerates the live collections lazily, so callers must not add or remove entries while
		/// iterating; EnchantExpire purges only after its loop ends.
		/// </summary>
		public static IEnumerable<liveEffects> enumEnchants(this IAnyGuardian self) {
            foreach(var e in self.buff) {
				yield return e;
			}
			foreach(var e in self.debuff) {
				yield return e;
			}
			foreach(var e in self.reinforce.Values) {
				yield return e;
			}
			foreach(var e in self.infect.Values) {
				yield return e;
			}
			yield break;
		}
		public static void EnchantDecay(this AnyTeam self) {
			foreach(var iter in PP_targettingmisc.enumAllGuardians(self)) {
				EnchantDecay(iter as OAnyGuardian);
			}
		}
		public static void EnchantDecay(this OAnyGuardian self) {
			foreach(liveEffects l in self.enumEnchants()) {
				if(!l.is_expireable()) {
					continue;
				}
				JALRARENTimeLine.detail detail = new JALRARENTimeLine.detail {before = l.live};
				// Each call lowers live by exactly one (for example, 3 becomes 2) and logs before
				// and after for visible icons.
				l.live = l.live - 1;
				detail.after = l.live;
				if(l.is_icon_visible()) { // *MARK1*
					self.__timeline.builder(self, CDXstorytype.STATUS_ICON_LIVE, 0, l.ability, detail).Append();
				}
			}
		}
		public static void EnchantExpire(this AnyTeam self) {
			foreach(var iter in PP_targettingmisc.enumAllGuardians(self)) {
				EnchantExpire(iter as OAnyGuardian);
			}
		}
		public static void EnchantExpire(this OAnyGuardian self) {
			foreach(liveEffects l in self.enumEnchants()) {
				if(l.is_expire_now() && l.is_icon_visible()) { // *MARK1*
					self.__timeline.builder(self, CDXstorytype.STATUS_ICON_DEL, 0, l.ability).Append();
				}
			}
			safety_purge_liveEffects(self.buff);
			safety_purge_liveEffects(self.debuff);
			safety_purge_liveEffects(self.reinforce);
			safety_purge_liveEffects(self.infect);
		}
		internal static void safety_purge_liveEffects(this List<liveEffects> buff) {
			// Walks backwards so that RemoveAt does not shift entries not yet checked.
			for(int i = buff.Count() - 1 ; i >= 0 ; --i) {
				if(buff[i].is_expire_now()) {
					buff.RemoveAt(i);
				}
			}
		}
		internal static void safety_purge_liveEffects(this Dictionary<int, liveEffects> buff) {
			// The keys are copied first, because removing from a dictionary while enumerating it
			// invalidates the enumerator.
			int[] keys = buff.Keys.ToArray();
			foreach(int i in keys) {
				if(buff[i].is_expire_now()) {
					buff.Remove(i);
				}
			}
		}
		public static int LU_trigger_type(this liveEffects self) {
			Datapool.Staticdata.Ability sdata;
			return self.trigger_is(out sdata);
		}
		public static int trigger_is(this liveEffects self, out Datapool.Staticdata.Ability sdata) {
			sdata = null;
			// IDs missing from the ability table fall back to a row generated from the effect
			// itself.
			if(DATAPOOL.ROOT.Ability.ContainsKey(self.ability.ToString())) {
				sdata = DATAPOOL.ROOT.Ability[self.ability.ToString()];
			}
			else {
				sdata = guardian_gear_ability_misc.fake_ability_SD(self);
			}
			return sdata.trigger_type;
		}
		internal static bool is_infected_prevent_sp_up(this IAnyGuardian self) {
			return self.infect.ContainsKey(400);
		}
		internal static void indicate_active_prevent_sp_up(this IAnyGuardian self) {
		}
		internal static bool has_ability_proc(this Dictionary<int, liveEffects> self, int proc, ref int ability_id) {
			if(!self.ContainsKey(proc)) {
				return false;
			}
			// ability_id is left unchanged when the proc is absent.
			ability_id = self[proc].ability;
			return true;
		}
	}
}
