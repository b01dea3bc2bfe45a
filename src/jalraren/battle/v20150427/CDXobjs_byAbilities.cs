/*
 * Declares battle unit contracts. IAbilityEffectRelation takes write-only settings for a guarded
 * skip and an optional heal override. IAnyGuardian extends byAbility with hp, mp and sp pools,
 * their maxima, damage and recovery methods, and accessors for attack and target views.
 */
using Datapool.Staticdata;
namespace jalraren.battle.v20150427 {
	internal interface IAbilityEffectRelation {
		bool skip_cause_guarded { set; }
		int? override_heal { set; }
	}
	public interface IAnyGuardian: byAbility {
		void consume_mp(ref int need_mp);
		void mp_up(int value);
		int data_id { get; }
		int order { get; }
		int hp { get; }
		int mod_hp { set; }
		/// <summary>
		/// value is passed by ref, so an implementation can change the amount the caller sees
		/// afterwards; graceful defaults to false.
		/// </summary>
		void damagetaking(ref int value, bool graceful = false);
		int dead { get; }
		void revive();
		void hp_up(ref int value);
		int rawmaxhp { get; }
		int maxhp { get; }
		int rawmaxmp { get; }
		int maxmp { get; }
		int maxsp { get; }
		asTarget getAnyTarget(int magical);
		string owner { get; }
		int sp { get; }
		void consume_sp(ref int value);
		void sp_up(int value);
		asAttack getPhysicalAttack();
		asAttack getMagicalAttack();
		asTarget getPhysicalTarget();
		asTarget getMagicalTarget();
		asAttack getAnyAttack(int magic);
		int[] abnresist { get; set; }
		void recoverMP();
		int is_boss { get; }
		int ai_mode { get; set; }
		int level { get; }
	}
}
