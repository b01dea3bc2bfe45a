/*
 * Applies one static ability to a guardian at once, choosing the effect by the ability's proc
 * code. The harmful path changes SP fields that only enemy guardians have, deals damage, strips a
 * buff or drains MP. The helpful path revives, clears an infection, raises MP or SP, heals or
 * marks a runaway. Proc 90 ends by throwing a bounce object for the caller to catch. The exception
 * types below report a missing MP, SP or HP resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace jalraren.battle.v20150427
{
	/// <summary>
	/// PP abilitymisc.
	/// </summary>
	public static class PP_abilitymisc
	{
		/// <summary>
		/// Max in int arrays
		/// </summary>
		/// <param name="arr">Arr.</param>
		internal static int max(params int[] arr)
		{
			int res = arr.Max ();
			return res;
		}

		/// <summary>
		/// Raises the nagativeability now.
		/// </summary>
		/// <param name="self">Self.</param>
		/// <param name="infect1">Ability.</param>
		public static void raiseNagativeAbilityNow(this IAnyGuardian self,Datapool.Staticdata.Ability infect1)
		{
			// A dead guardian returns here, before the null assertion, so no harmful effect
			// reaches it.
			if (self.is_dead())
			{
				return;
			}
			Assertion.ensure(self != null,"object null");
			switch (infect1.proc) {
			case 81:
				// SP 減
				if ((self is EnemyGuardian) == false) {
					break;
				}
				var base_beforehead = (self as EnemyGuardian).beforehead;
				(self as EnemyGuardian).mod_beforehead = (self as EnemyGuardian).beforehead + infect1.effect [0];
				Assertion.ensure (base_beforehead != (self as EnemyGuardian).beforehead, "not modifed beforehead");
				break;
			case 83:
				// SP0
				if ((self is EnemyGuardian) == false) {
					break;
				}
				(self as EnemyGuardian).tranquilize ();
				break;
			case 82:
				//bomb
				int hp = self.hp;
				// The current HP is passed as the damage amount, so a guardian at 120 HP takes
				// 120.
				self.damagetaking (ref hp, false);
				break;
			case 80:
				//status effect cancel
				liveEffects remove = null;
				foreach (var eff1 in self.buff) {
					if (eff1.passive) {
						continue;
					}
					if (remove == null || eff1.live > remove.live) {
						remove = eff1;
					}
				}
				if (remove != null) {
					(self as OAnyGuardian).__timeline.ADD_TL (remove, CDXstorytype.STATUS_ICON_DEL, self);
					self.buff.Remove (remove);
				}
				break;

			case 200:
				int mpe = infect1.effect[0];
				mpproc.drain_mp (self as OAnyGuardian, mpe);
				break;
			case 201:
				int dmg = ((int) infect1.effect [0]);
				// Damage is capped so that 1 HP remains: with 30 HP and an effect of 50, dmg
				// becomes 29.
				if (dmg >= self.hp)
				{
					dmg = self.hp - 1;
				}
				self.damagetaking (ref dmg, false);
				break;
			case 202:
				hpproc.piercing_attack (self, infect1);
				break;
			case 203:
				hpproc.equality_damage (self, infect1);
				break;
			}
		}

		/// <summary>
		/// Raises the positiveability now.
		/// </summary>
		/// <param name="self">カード</param>
		/// <param name="ability_1">Ability.</param>
		public static void raisePositiveAbilityNow(this IAnyGuardian self,Datapool.Staticdata.Ability ability_1)
		{
			// ID 0 stands for no ability and returns before the null assertion.
			if(ability_1.ID == 0)
			{
				return;
			}
			Assertion.ensure(self != null,"object null");
			switch(ability_1.proc)
			{
			case 50:
				// Revival applies only to a dead guardian; a living one falls through with no
				// effect.
				if(!self.is_dead())
				{
					break;
				}
				// The revive chance comes from debuf_rate[0]; a failed roll records a miss on the
				// timeline instead.
				if(dictionarymisc.Percentage(BattleCorePP.unimportant,ability_1.debuf_rate[0]) == false)
				{
					(self as OAnyGuardian).__timeline.publish_TL_MISS (self);
					break;
				}
				// Float division then truncation: maxhp 999 with effect 25 gives 249.75, which is
				// stored as 249.
				float hp = self.maxhp * ability_1.effect[0] / 100f;
				int ihp = (int) hp;
				self.revive();
				self.mod_hp = ihp;
				break;

			case 51:
				// This picks the infection with the largest live and keeps the earliest on ties,
				// because <= skips equal values; forget sets live to -1 before EnchantExpire runs.
				KeyValuePair<int,liveEffects>? rm_1 = null;
				foreach (var infect_entry in self.infect) 
				{
					if (rm_1 == null)
					{
						rm_1 = infect_entry;
						continue;
					}
					if(infect_entry.Value.live<= rm_1.Value.Value.live)
					{
						continue;
					}
					rm_1 = infect_entry;
				}
				if (rm_1 != null) 
				{
					rm_1.Value.Value.forget ();
					abilitymisc.EnchantExpire (self as OAnyGuardian);
				}
				break;

			case 70:
				self.mp_up (ability_1.effect [0]);
				break;

			case 110:
				// SP 増加
				self.sp_up(ability_1.effect[0]);
				break;
			case 111:
				// 回復
				hpproc.healproc (self, ability_1.effect [0], true,false,false,true, true);
				break;

			case 55:
				// リザレクション
				hpproc.resurrection(self);
				break;
			// Procs 56 and 72 do nothing here, but listing them stops them from reaching the
			// default throw.
			case 56:
				break;

			case 72:
				break;
			case 30:
				// 逃亡
				(self as OAnyGuardian).__timeline.builder (self, CDXstorytype.RUN_AWAY, 0, ability_1.ID).Append();
				// HP is set to 0 inside the pause scope, after the RUN_AWAY entry has been
				// appended.
				using (var ignore = (self as OAnyGuardian).__timeline.pause()) {
					// HPを0に
					self.mod_hp = 0;
				}
				break;
				// (原則対象不明の）バウンス
			case 90:
				// Case 90 never returns; it throws the bounce object with the new ability id, the
				// source order and side, and target -1.
				var b90 = new __bounceHappen ();
				b90.new_ability_id = ability_1.effect [0];
				b90.from_who = self.order;
				b90.target_to = -1;
				b90.from_team = storylogmisc.as_sidecode(self);
				throw b90;

			default:
				// Any proc not listed above throws.
				throw new Exception ("live=0 ability :" + ability_1.ID);
			}

		}
	}

	/// <summary>
	/// notMPhave and notSPhave share this base, so one handler can catch either.
	/// </summary>
	public class notEnergyHave: Exception
	{
		public notEnergyHave (string name) : base(name)
		{
		}
	}

	public class notMPhave: notEnergyHave
	{
		public notMPhave (string str1) : base(str1)
		{
		}
	}

	public class notSPhave: notEnergyHave
	{
		public notSPhave (string str1) : base(str1)
		{
		}
	}
	public class notHPhave : Exception
	{
		public int data;
		/// <summary>
		/// Carries an int payload in data rather than a message.
		/// </summary>
		public notHPhave (int value)
		{
			this.data = value;
		}
	}
}
