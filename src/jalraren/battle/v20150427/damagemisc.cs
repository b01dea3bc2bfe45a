/*
 * Computes the damage of one attack from attacker and target stats. It rolls critical, guard and a
 * spread factor from separate random generators, then multiplies a base value by element, chain
 * and critical factors. simulate_damage reuses the same routine with the simulation flag set,
 * which turns off critical, guard and spread so the predicted value is deterministic. The two
 * cheat flags can disable critical or guard rolls globally.
 */
using UnityEngine;
using System;
using jalraren.utility;

namespace jalraren.battle.v20150427 {
    public static class damagemisc {

        internal const int T2_OFFSET = 5;

        /// <summary>
        /// Separate generators keep each roll independent of how many draws the others made.
        /// </summary>
        internal static readonly System.Random
            rdo_critical =new System.Random()   ,
            rdo_guard    =new System.Random((int)System.DateTime.Now.Ticks & 0xffff);
        internal static readonly System.Random
            rdo_spread   =new System.Random()   ;
        internal static bool  __CHEAT_ALLOW_CRITICAL =true;
        internal static bool  __CHEAT_ALLOW_GUARD    =true;

        /// <summary>
        /// Counts 0 and 1 give 1.0; 2 or more give 1.1.
        /// </summary>
        public static float _chain_rate(int count) {
            switch(count){
                case 0:
                case 1: return 1.0f;
                case 2: return 1.1f;
				default: return 1.1f;
            }
        }
		
		/// <summary>
		/// Turns a percentage into a factor, e.g. 150 gives 1.5 and -50 gives -0.5.
		/// </summary>
		public static float percent(int value,int max=200) {
			// 値は-200%~200%
			// 計算には+100を使用
			//バフで200%にしていたので、最大±200%に変更要望あり（あくまでも計算上の影響率だけ）
			float ret=(float)value/100f;
			return ret;
		}
		internal static void calculateDamage(
			this asAttack attacker, asTarget target					,
			
			out int damage_int										,
			
			int chain_count											,
			
			out bool critical_succeed								,
			out bool X_guard_succeed								,
			bool is_simulation=false										) {
			
			Assertion.ensure(attacker.anyatk>0, "atk = 0"); 

			float abeffectrate	=percent(100 + attacker.ab_effect_value);
			// With atk 100, ab_effect_value 100 and no buff, abeffectrate is 2.0 and atk_f is
			// 1.0*100*1.0/5 = 20.
			float atk_f			=percent(attacker.ab_effect_value) * attacker.anyatk
								* percent(100 + attacker.atk_buff_debuff) / 5f;
			float def_f			=target.anydef * percent(100 + target.def_buff_debuf) / 5f;

//===========クリティカル==============

			//クリティカル発動
			int criCalc_int				 = attacker.ab_critical_rate																	;
															
			criCalc_int+=attacker.atk_critical_buff_debuff;
			criCalc_int+=target	.def_critical_buff_debuff;

			// Next(1,100) returns 1 to 99, so a rate of 99 or more always crits and 0 or less
			// never does.
			int rdo_				 = rdo_critical.Next(1,100);
			bool isCalcultating_bool = __CHEAT_ALLOW_CRITICAL && rdo_ <= criCalc_int; 

			critical_succeed=isCalcultating_bool;
			if(is_simulation) {
				critical_succeed		=	false;
			}
			float critical_rate = critical_succeed ? 2f : 1;

//===========属性倍率==============
			int elem_int	= target.elem_pow[ attacker.elem ] + attacker.elem_atk_buff_debuff - target.elem_def_buff_debuff;
			float elem_rate	= percent(elem_int);
			Assertion.ensure(elem_rate>0f, "属性倍率 == 0 ");

//===========将降（ガード）=============
			int defGuardRate				=															
							attacker.ab_guard_rate																									
										 +attacker.atk_guard_rate_buff_debuff																		
										 +target  .def_guard_rate_buff_debuff																	
										 +target  .def_guard_rate_infected;																		//将降ダメージが100％になる確率

			int rdo1_			 = rdo_guard.Next(1,100);
			// A critical blocks the guard roll, so the two never happen together.
			bool isCalcultating1_bool = __CHEAT_ALLOW_GUARD && !critical_succeed && rdo1_ <= defGuardRate; 

			X_guard_succeed=isCalcultating1_bool;
			if(is_simulation)	{	//敵の予想ダメージはガードでダメージは0に
				X_guard_succeed=false;
			}
			if(critical_succeed) {	//クリティカル時はDefを無視
				def_f	=0f;
			}

//===========ダメージ算出==========
			float damage	=abeffectrate * atk_f / 2f - def_f / 4f;

			damage	*=elem_rate;
			damage	*=_chain_rate(chain_count);
			damage	*=critical_rate;

			//将降時 Damage == 0
			damage = damage 
					*(X_guard_succeed ? 0f : 1);

			// A value of 100 leaves damage unchanged; 0 zeroes it, which the floor below then
			// lifts to 1 unless guarded.
			damage = damage		//ダメージ減少効果_ 将降ダメージ減算処理
						*percent(target.def_damage_rate_infected);

//===========乱数＋ファイナル処理============

			if(false==is_simulation){
				// Spread is 95 to 104 percent, so 18 becomes somewhere from 17.1 to 18.72.
				damage	*=	percent(rdo_spread.Next(95,105));
			}
			// Any unguarded hit deals at least 1, even when defence exceeds attack.
			if(damage <= 0f && false==X_guard_succeed){
				damage = 1;
			}

			// The cast truncates toward zero, so 18.72 becomes 18.
			damage_int		=(int)damage	;
		}
        // 攻撃率シミュレート
        public static int simulate_damage(
			this asAttack attacker, asTarget target								)
		{
			int damage_int	=0;
			bool critical_succeed, X_guard_succeed;

			// Chain count 1 keeps the chain factor at 1.0.
			attacker.calculateDamage(
				target,
				out damage_int,
				1,
				out critical_succeed,
				out X_guard_succeed,
				true
			);
			return damage_int;
        }
    }

}
