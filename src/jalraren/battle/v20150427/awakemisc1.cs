/*
 * Extension helpers for ability awakening on a PlayerGuardian. Static Ability data becomes
 * awaken_ability entries in ability_levels. update_NextAwaken rolls which entry may awaken,
 * perform_Awaken turns that entry into its awake_to ability, and build_response_AbilityList
 * reports the state of each held ability. ability_levels must match the nonzero ids in
 * ability_has; rebuild_ability_levels restores that match from static data.
 */
using Datapool.Staticdata;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Disturbimpl = jalraren.battle.v20150427.disturbimpl;
using Mpproc = jalraren.battle.v20150427.mpproc;
using Dictionarymisc = jalraren.battle.v20150427.dictionarymisc;



namespace jalraren.battle.v20150427
{
	internal static class awakemisc1
	{

		internal static abilityAwake[] build_response_AbilityList (this BattleCorePP self)
		{
			return build_response_AbilityList (self.gamedata.player.g [self.gamedata.currentplayer]);
		}
		internal static abilityAwake[] build_response_AbilityList (this PlayerGuardian pg)
		{
			var abilityAwake_list = new List<abilityAwake> ();
			// With no level entries there is nothing to look up, so an empty array is returned.
			if (pg.ability_levels.Count () == 0) {
				return new abilityAwake[0];
			}

			var phyDisturb = 0;
			var disturbPhy = Disturbimpl.is_disturb_physical (pg, ref phyDisturb);
			var disturbMDE = Disturbimpl.is_disturb_magical (pg, ref phyDisturb);

			foreach (var ab in pg.ability_has.Where (o => o != 0)) {
				// First throws if no level entry's current id matches a held ability.
				var awake = (from o in pg.ability_levels where o.series [0] == ab select o).First ();


				abilityAwake_list.Add (new abilityAwake (){ 
					current = awake.series [0],
					awake_to = awake.awake_to,
					maybe_awake = awake.maybe_awaken,
					is_awaked = awake.awk_level > 0,
					need_mp = Mpproc.estimate_consume_mp (pg, awake.consume_mp),
					is_sealed = Disturbimpl.is_distubed_by (awake.d_type, disturbPhy, disturbMDE),
					sp = awake.sp
				});
			}

			return abilityAwake_list.ToArray ();
		}


		public static awaken_ability to_leveldata (this Ability[] data)
		{
			// An empty lookup result throws KeyNotFoundException; otherwise only the first match
			// is used.
			if (data.Length == 0) {
				throw new System.Collections.Generic.KeyNotFoundException ();
			}
			return to_leveldata (data [0]);
		}
		public static awaken_ability to_leveldata (this Ability data)
		{
			var self = new awaken_ability (data.series) {
				awake_to = data.awk_id,
				percent = data.awk_rate,
				maybe_awaken = false,
				d_type = Disturbimpl.which_disturb_type (data),
				consume_mp = data.consume_mp,
				sp = data.is_special
			};
			//check 異常
			if (data.is_passive == 1 || data.is_special == 1) {
				// Passive or special abilities get percent 0, which makes is_awakable false, so
				// they never roll to awaken.
				self.percent = 0;
			}
			return self;
		}

		private static void override_awaken (this awaken_ability self, Ability new_SD)
		{
			// Putting the new id first keeps series[0] as the current ability and raises
			// awk_level, which is Count minus 1, by one.
			self.series.Insert (0, new_SD.series);
			self.awake_to = new_SD.awk_id;
			self.percent = new_SD.awk_rate;
			self.consume_mp = new_SD.consume_mp;
			self.maybe_awaken = false;
		}

		internal static void rebuild_ability_levels (this PlayerGuardian self)
		{
			// Each entry restarts with a one-item series, so earlier awakening history in series
			// is lost.
			self.ability_levels = (from o in self.ability_has where o != 0 select
				DatapoolFinder.findbySeries (DATAPOOL.ROOT.Ability, o).to_leveldata ()
			).ToList ();
		}

		/**
		 * プレイヤ個体値・進化値(awake_num)に応じて awakelevel が引き上げられる.
		 */
		public static void update_NextAwaken (this PlayerGuardian him)
		{
			awaken_ability.disturb_type? first_level_suspend;
			{
				first_level_suspend = null;
				// If both keys are present, the later check wins, so 404 gives MAGICAL.
				if (him.infect.ContainsKey (403))
					first_level_suspend = awaken_ability.disturb_type.PHYSICAL;
				if (him.infect.ContainsKey (404))
					first_level_suspend = awaken_ability.disturb_type.MAGICAL;
			}

			var last_awake_blocked = false;
			var awake_mixer = true;
			// Example: percent 30, awake_bias 10, awake_num 2 and awake_attnu 1 give (30+10)/2 =
			// 20 with integer division; with awake_num 0 the divisor is 1.
			var tim_awake_num = (him.awake_num != 0 ? him.awake_num * him.awake_attnu : 1);
			foreach (var each in him.ability_levels) {

				//switching suspend
				each.is_suspend = (first_level_suspend != null) && (first_level_suspend == each.d_type);

				//change status
				int tmp_percent = (each.percent + him.awake_bias) / tim_awake_num;
				var effectable = (!each.is_suspend) && awake_mixer && (!last_awake_blocked) && (each.is_awakable ())
					&& (Dictionarymisc.Percentage (BattleCorePP.unimportant, tmp_percent));
				each.maybe_awaken = effectable;


				// Once one entry is marked, this stays true, so at most one entry per call gets
				// maybe_awaken.
				last_awake_blocked = last_awake_blocked ? last_awake_blocked : effectable;
			}

		}

		//fromUserIntentchange
		public static void perform_Awaken (this PlayerGuardian self, ref int ability_id)
		{

			if (self.last_awake_times <= 0) {
				return;
			}

			var r_ability_id = ability_id;

			var skillawk = (from o in self.ability_levels where (o.series [0] == r_ability_id) select o).FirstOrDefault ();

			//回覚処理
			if ((skillawk != null) && (skillawk.maybe_awaken)) {

				//変化
				var next = (from current in self.ability_has
						select (current != r_ability_id ? current : skillawk.awake_to)
					).ToList ();
				// Every occurrence of the old id in ability_has is replaced.
				self.ability_has = next;
				// The caller's ability_id is updated through ref to the awakened id.
				ability_id = skillawk.awake_to;

				//抜皮
				var newSD = DatapoolFinder.findbySeries (DATAPOOL.ROOT.Ability, skillawk.awake_to) [0];
				// The awake_num increment that follows raises the divisor update_NextAwaken uses
				// on its next run.
				skillawk.override_awaken (newSD);

				//はしご
				self.awake_num += 1;

			}
		}
	}
}
