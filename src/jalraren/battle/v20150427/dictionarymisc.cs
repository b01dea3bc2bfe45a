using System;
using System.Collections.Generic;
using System.Linq;

namespace jalraren.battle.v20150427
{
	/// <summary>
	/// Small helpers the battle rules share: chance rolls and ratios.
	/// </summary>
	public static class dictionarymisc
	{
		/// <summary>
		/// True with a chance of percent in 100: 0 or less never, 100 or more always.
		/// </summary>
		public static bool Percentage(this Random random, int percent)
		{
			return random.Next(100) < percent;
		}

		/// <summary>
		/// value as a fraction of whole, e.g. 100.percent(200) is 0.5.
		/// </summary>
		internal static double percent(this int value, int whole)
		{
			return (double)value / whole;
		}

		public static string Join(IEnumerable<string> values, string separator)
		{
			return string.Join(separator, values);
		}
	}

	/// <summary>
	/// Reads the scenario (battlesysteminit_t) and its wave records.
	/// </summary>
	public static class battlesysteminit_waves_meta_t_misc
	{
		/// <summary>
		/// The grown stats of each scenario guardian, slot for slot; an empty slot stays null.
		/// </summary>
		public static INurtureGuardianParams[] enum_player_guardians(battlesysteminit_t scenario)
		{
			return scenario.guardian
				.Select(o => o == null ? null : (INurtureGuardianParams)guardian_data_extractor.build_from_DP_guardian_t(o._params))
				.ToArray();
		}

		/// <summary>
		/// The owner of each guardian present, in order (empty slots are left out, as
		/// BattleCorePP.loadPlayersTeamSD counts them).
		/// </summary>
		public static string[] enum_player_uid(battlesysteminit_t scenario)
		{
			return scenario.guardian.Where(o => o != null).Select(o => o.uid).ToArray();
		}

		public static bool is_bosswave(this battlesysteminit_waves_meta_t self)
		{
			return self.t == (int)CONSTPARAM.ENUM_wavetype.WV_BOSS;
		}

		/// <summary>
		/// 1 for a bonus wave, else 0.
		/// </summary>
		public static int as_bonus(this battlesysteminit_waves_meta_t self)
		{
			return (self.t == (int)CONSTPARAM.ENUM_wavetype.WV_BONUS).AsInt();
		}

		/// <summary>
		/// The boss part the wave holds (1-based index into boss_hps), 0 when it holds none.
		/// </summary>
		public static int as_boss(this battlesysteminit_waves_meta_t self)
		{
			return self.bn;
		}

		/// <summary>
		/// A boss wave is won once its boss is beaten; any other wave once every enemy is.
		/// </summary>
		public static clear_rule_e clear_rule(this battlesysteminit_waves_meta_t self)
		{
			return self.is_bosswave() ? clear_rule_e.CLEAR_RULE_BOSSABORT : clear_rule_e.CLEAR_RULE_ALL;
		}
	}
}
