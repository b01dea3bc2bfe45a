/*
 * Declares the battle engine's core contracts. Two task interfaces run against the engine or a
 * bulletshell record, each together with its own task list. asAttack and asTarget expose
 * attack-side and target-side figures such as buff, critical, element and guard rates. byAbility
 * holds buff and debuff lists and int-keyed effect dictionaries. gamephasing tracks battle
 * progress from INITIAL through player win or loss, with DISCONNECTED set apart at 2000.
 */
using System.Collections.Generic;
using Datapool.Staticdata;
namespace jalraren.battle.v20150427 {
	internal interface IBattletasks {
		/// <summary>
		/// The queue is passed in alongside the engine, so an implementation can read or append to
		/// the list of tasks.
		/// </summary>
		void Invoke(BattleCorePP self, List<IBattletasks> queue);
	}
	public interface IBulletTask {
		/// <summary>
		/// data is passed by ref, so changes an implementation makes to the bulletshell reach the
		/// caller; the task list is typed to IBulletTask only.
		/// </summary>
		void Invoke(ref bulletshell data, List<IBulletTask> tasks, CDXTLbuilder __timeline);
	}
	internal interface _has_sdata {
		Datapool.Staticdata.Ability sdata { get; }
	}
	public interface asAttack {
		int order { get; }
		int ab_effect_value { get; set; }
		int atk_buff_debuff { get; }
		int anyatk { get; }
		int atk_critical_buff_debuff { get; }
		int elem { get; set; }
		int elem_atk_buff_debuff { get; }
		int ab_guard_rate { get; set; }
		int ab_critical_rate { get; set; }
		int atk_guard_rate_buff_debuff { get; }
	}
	public interface asTarget {
		int order { get; }
		void damagetaking(ref int value);
		int maxhp { get; }
		int anydef { get; }
		int def_buff_debuf { get; }
		int def_critical_buff_debuff { get; }
		int[] elem_pow { get; }
		int elem_def_buff_debuff { get; }
		int def_guard_rate_buff_debuff { get; }
		int def_guard_rate_infected { get; }
		int def_damage_rate_infected { get; }
		/// <summary>
		/// Read-only here, while byAbility declares the same-named reinforce dictionary as
		/// settable.
		/// </summary>
		Dictionary<int, liveEffects> reinforce { get; }
	}
	public interface byAbility {
		int mp { get; }
		List<int> ability_has { get; }
		List<liveEffects> buff { get; set; }
		List<liveEffects> debuff { get; set; }
		Dictionary<int, liveEffects> infect { get; set; }
		Dictionary<int, liveEffects> reinforce { get; set; }
	}
	/// <summary>
	/// 戦闘の進行状態を表します。
	/// </summary>
	public enum gamephasing {
		/// <summary>
		/// 進行前
		/// </summary>
		INITIAL,
		/// <summary>
		/// 自軍行動中
		/// </summary>
		HALF_1_PLAYER,
		/// <summary>
		/// 敵軍行動中
		/// </summary>
		HALF_2_ENEMY,
		/// <summary>
		/// 次のウェーブ進行待ち
		/// </summary>
		NEED_NEXTWAVE,
		/// <summary>
		/// 自軍勝利
		/// </summary>
		PLAYER_WIN,
		/// <summary>
		/// 自軍敗北
		/// </summary>
		PLAYER_LOSE,
		/// <summary>
		/// 切断
		/// </summary>
		DISCONNECTED = 2000,
	}
}
