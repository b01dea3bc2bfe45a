/*
 * Data model for one turn of the server battle log, read through Newtonsoft.Json. It holds turn
 * and wave counters, guardian indexes, boss HP, timeline entries and per-side guardian state
 * arrays. Its bool properties are derived from __wavetype and turn. Members marked with
 * DefaultValueHandling.Ignore are skipped by the serializer whenever they hold their default
 * value.
 */
using jalraren.elements;

using System;
using Newtonsoft.Json;
using Jalraren.Communication;

namespace jalraren.battle.v20150427 {
	public class SingleTurnbattleLogs {
		public string               rid;

		public const int SIDE_PLAYER = 0;
		public const int SIDE_ENEMY	 = 1;

		public class GuardianAI {
			public int me { get; set; }			//味方側パーティ[0-2]
			public int ability_id { get; set; }	//AIが持つ技[1-3]
			public int enemy_index { get; set; }//対象とすベキターゲット
			public int friend_index { get; set; }//対象とすベキターゲット
			public int ai_mode { get; set; }//AIキャンセラ用フラグ
		}
		
		public bool isGetReplay { get; set;}

		[Obsolete("not use")]
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public angryindicateinfo[] angryenemies { get; set; }

		public JALRARENTimeLine[] timeline { get; set; }
		public int turn { get; set; }
		public string creater_uid { get; set; }
		public string room_id { get; set; }
		public int stage_id { get; set; }
		public int lives_enemy { get; set; }
		public int lives_player { get; set; }
		public int wavenum_internal { get; set; }
		public int wavenum_visible { get; set; }
		public int maxwave { get; set; }

		/// <summary>
		/// A wave type code of 2 means bonus and 3 means boss. Any other value means neither.
		/// </summary>
		public int __wavetype { get; set; }
		public bool is_bonuswave {
			get{
				return __wavetype == 2;
			}
		}

		public bool is_bosswave {
			get{
				return __wavetype == 3;
			}
		}
		public int boss_part { get; set; }
		public bool is_waveinterval {
			get{
				// Turn 0 counts as the interval between waves.
				return turn == 0;
			}
		}
		/// <summary>
		/// May be -1; BattleData maps that to slot 0.
		/// </summary>
		public int currentguardian { get; set; }
		public int nextguardian { get; set; }
		public int[] boss_hps { get; set; }
		public int speedclear_lastturn { get; set; }

		public int maybe_bonus { get; set; }
		[Obsolete("not use")]
		public bool is_bonus_have () {
			return maybe_bonus == 1;
		}

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[Obsolete("not use")]
		public SingleTurnbattleLogs.currentGuardianState[] enemy_before { get; set; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[Obsolete("not use")]
		public SingleTurnbattleLogs.currentGuardianState[] player_before { get; set; }
		public SingleTurnbattleLogs.currentGuardianState[] enemy_after { get; set; }
		public SingleTurnbattleLogs.currentGuardianState[] player_after { get; set; }

		public guardian_t[] guardian_t_cache { get; set; }

		public class currentGuardianState {
			public int      data_id { get; set; }
			public string 	owner { get; set; }
			public string 	nameplate { get; set; }
			public int 	    hp { get; set; }
			public int 	    maxhp { get; set; }
			public int 	    mp { get; set; }
			public int 	    sp { get; set; }
			public int 	    maxsp { get; set; }
			public int 	    next { get; set; }
			/// <summary>
			/// Each inner array is read by PlayerGuardian_Net as [ability id, remaining turns].
			/// </summary>
			public int[][]  buffs { get; set; }

			public int 	    is_boss { get; set; }
			public int 	    is_quest { get; set; }

			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			[Obsolete("not use")]
			public int 	    angrymark { get; set; }

			[Obsolete("constant")]
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int 	    maxmp { get; set; }

			//client用 -1は該当なしの値
			public int pos { get; set; }

			public override string ToString()
			{
                // Includes the obsolete angrymark and maxmp. Placeholders 0 to 12 must stay in
                // step with the arguments.
                return string.Format("[data_id={0}, owner={1}, hp={2}, maxhp={3}, mp={4}, maxmp={5}, sp={6}, maxsp={7}, next={8}, is_boss={9}, angrymark={10}, pos={11} nameplate={12} ]", 
				                     data_id, owner, hp, maxhp, mp, maxmp, sp, maxsp, next, is_boss, angrymark, pos,nameplate);
			}

			public bool isMyGD(string user_id) {
				// In single play every guardian counts as the given user's, whatever its owner.
				return owner == user_id || DATAPOOL.ROOT.matchSetting.IsSingle();
			}
		}

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[Obsolete("can empty")]
		public int[] new_meet_gd { get; set; }
		public GuardianAI nextguardian_ai { get; set; }
	}
}
