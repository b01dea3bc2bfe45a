/*
 * Decides enemy guardian actions during battle: picking the next ability from weighted routine
 * tables, calming the enemy, and switching it into an angry state when its angry rule matches
 * events in the battle timeline. continuesRoutineActions does the choosing; tranquilize,
 * rethinking and tryAngry adjust state first and then call it, writing TRANQUILIZE or ANGRY
 * entries to the guardian's timeline. Per-enemy state lives on EnemyGuardian (routine, angry,
 * beforehead, l_ac, _hp_percenthistory), while ability and enemy tables come from DATAPOOL.
 * tryAngry signals a matched rule by throwing __raiseAngry, so every rule case ends in one handler
 * that applies the angry transition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Datapool;
using Datapool.Staticdata;
using jalraren.battle.v20150427;
using UnityEngine;
using Hydra;
using CharacterThinkings;
using Cpx;
using @switch;

namespace jalraren.battle.v20150427
{
    public static class enemythinking
    {
        /// <summary>
        /// Upper bound for the turn count given to a chosen action; counts of 0 or less, or above
        /// this, are replaced by it.
        /// </summary>
        internal const int SAFETY_TURN_LIMIT = 99;
        static internal readonly System.Random orandom = new System.Random();


        /// <summary>
        /// Maps the damage angry rules 2, 1 and 8 to the HP percentage (25, 50, 75) the history
        /// must fall to.
        /// </summary>
        static internal readonly Dictionary<int, int> hp_per_map = new Dictionary<int, int>{ { 2, 25 }, { 1, 50 }, { 8, 75 } };
        /// <summary>
        /// Records a TRANQUILIZE entry with the current routine target and ability, clears angry,
        /// and sets beforehead to -1 so the following continuesRoutineActions call picks a new
        /// routine action instead of returning early.
        /// </summary>
        public static void tranquilize(this EnemyGuardian self){
			if(self.angry==0){
				return;
			}
			self.__timeline.builder((IAnyGuardian)self, CDXstorytype.TRANQUILIZE, self.routine.target, self.routine.nextability).Append();
            self.angry=0;
            self.beforehead=-1;
            self.continuesRoutineActions();//add AI action
		}

        /// <summary>
        /// Unlike tranquilize, always recomputes the action through force_rethink, logging
        /// TRANQUILIZE only if the enemy was angry.
        /// </summary>
        static internal void rethinking(this EnemyGuardian _who){
			if(_who.angry!=0){
				_who.__timeline.builder((IAnyGuardian)_who, CDXstorytype.TRANQUILIZE, _who.routine.target, _who.routine.nextability).Append();
			}
            _who.angry=0;
			_who.continuesRoutineActions(force_rethink:true);
		}

        /// <summary>
        /// Chooses the next ability and its turn count for an enemy. Returns unchanged while
        /// beforehead is 0 or more unless force_rethink is set; otherwise it clears target, ability
        /// and as_angry first, so a dead enemy ends with none of them.
        /// </summary>
        static internal void continuesRoutineActions(this EnemyGuardian self, int override_target_pos=-1, int override_sibling=-1, bool force_rethink=false)
		{
            // The first call creates the routine with routine_pos -1, so the first increment below
            // selects act[0].
            if(self.routine==null){
                self.routine = new enemymode{ nextability=-1, routine_pos=-1, target=-1, as_angry=0 };
                self.beforehead = -1;
            }
            if(self.beforehead>=0 && force_rethink == false){ return ;}
            self.routine.target = -1;
            self.routine.as_angry = -1;
            self.routine.nextability = -1;
            //そもそも死亡しているなら以下略
            if(self.is_dead()){
                return ;
            }
            // Throws when the enemy has no abilities, because the chosen index is looked up in
            // ability_has.
            if(self.ability_has.Count() == 0){
                throw new Exception("有効アクティブアビリティが無いため行動できません");
            }
            Enemy_guardian mas = DatapoolFinder.findbyID(DATAPOOL.ROOT.Enemy_guardian, self.data_id);
            
            SDX_enemyroutine behavior;
            // Calm enemies step through mas.act cyclically (with 3 entries: 0, 1, 2, 0, ...);
            // angry ones use mas.angry and leave routine_pos as it was.
            if(self.angry==0){
                self.routine.routine_pos+=1;
                self.routine.routine_pos%=mas.act.Length;
                behavior = mas.act[self.routine.routine_pos];
            }else{
                behavior = mas.angry;
            }

            // useab holds relative weights whose positions line up with ability_has and with
            // mas.pause.useab.
            List<int> possibilities = behavior.useab.ToList();
            var sum_of_randfactor = possibilities.Sum();
            // With all weights zero the list is emptied, Next(1, 1) returns 1, the loop never runs
            // and select_index stays -1.
            if(sum_of_randfactor==0){
                possibilities.Clear();
            }
            // Weighted pick: with weights [30, 50, 20] the sum is 100; a roll of 45 exceeds 30,
            // drops to 15, and 15 <= 50 selects index 1.
            int rand_v = orandom.Next(1, sum_of_randfactor + 1);
            int select_index=-1;
            for (int i = 0; i < possibilities.Count; i++)
            {
                if(rand_v <= possibilities[i]){
                    select_index = i;
                    break;
                }
                rand_v -= possibilities[i];
            }
            // With no selection the ability id is 0, replaced by 300 below, and the turn count is
            // 1.
            int choise_id = (select_index>=0) ? self.ability_has[select_index] : 0;/*あたかも全攻撃*/int cnts = (select_index>=0) ? mas.pause.useab[select_index] : 1;

            if(choise_id==0){
                choise_id=300;/*あたかも単体攻撃*/
            }
            if( cnts<=0 || cnts > SAFETY_TURN_LIMIT){
                cnts = SAFETY_TURN_LIMIT;/*安全のため*/
            }
            self.routine.nextability = choise_id;
            self.routine.as_angry = self.angry;
            self.waitprogress = 0;// 0 or 1

            self.routine.target = override_target_pos;

            self.mod_beforehead = cnts;




		}

        private static bool trySeriesIsSpecial(int ob){
            return DatapoolFinder.findbySeries(DATAPOOL.ROOT.Ability, ob)[0].is_special==1;
        }


        /// <summary>
        /// Checks the entries in checkregion against the enemy's angryrule and, on a match, makes
        /// it angry and replans its action. Skips when the enemy is dead, already angry, has rule
        /// 0, the region is empty, or l_ac, spent on each trigger, is 0 or less.
        /// </summary>
        static internal void tryAngry(this EnemyGuardian self, JALRARENTimeLine[] checkregion)
        {
            if(self.is_dead() || self.angry==1 || self.angryrule == 0 || checkregion.Length==0 || self.l_ac<=0)
            {
                //if gain 0 then i'm not angry. so end
                return;
            }

            try{
                JALRARENTimeLine start_attack = null;
                JALRARENTimeLine hitme = null;
                JALRARENTimeLine[] groupatk = null;
                // Fills the player attack entry, the entry that hit this enemy, and the group
                // attack entries, any of which may be null; each case uses the ones it needs.
                storylogmisc.findHitMe(checkregion, self, out start_attack, out hitme, out  groupatk);
                switch(self.angryrule){
                    case 6:{//カウンターエリア
                        var filter = DatapoolFinder.findAsType(DATAPOOL.ROOT.Ability, 1);
                        var counter = storylogmisc.findPlayerGuardianUses(checkregion, filter); if(counter!=null){throw  new __raiseAngry(counter, hitme, self);}
                        break;
                    }
                    case 1:case 2:case 8:{//ダメージエリア①～③
                        //この情報は時間的に連続性を保つので二の矢の間も保持できる; 100 => 90 => 60 => 30 => 0
                        int hplevel = hp_per_map[self.angryrule];
                        // Counts history entries at or below the threshold, minus one, so it is -1
                        // when none are.
                        var h2ndchain = System.Linq.Enumerable.Count(self._hp_percenthistory.Where(xx => /*hit me*/xx <= hplevel)) - 1;
                        if(groupatk !=null && h2ndchain>=0 && h2ndchain >=2){
                            //ヒットチェインはhpパーセントをキャッシュして二回目以降で再共通化している
                            if(h2ndchain == self._hp_percenthistory.Count()-1){
                                break;
                            }else{
                                // Example: with 5 group attack entries and h2ndchain 2, the hit is
                                // taken from groupatk[3].
                                hitme = groupatk[groupatk.Length - h2ndchain];
                                //ターン開始時に巻き戻して過去につながる数を再計算
                                start_attack = checkregion.Where(ox=>ox.does==CDXstorytype.ABILITY_USE && ox.side == CDXsidecode.PLAYER && (ox.action_id == hitme.action_id-1 || ox.action_id == hitme.action_id)).FirstOrDefault();
                                // Removes history entries from index h2ndchain-2 down to 0, capped
                                // at the group attack length minus one.
                                int h2_ndchain_back = Math.Min(h2ndchain-2, groupatk.Length -1);

                                for (int repos = h2_ndchain_back  ; repos >= 0; repos--)
                                {
                                    self._hp_percenthistory.RemoveAt(repos);
                                }
                            }
                        }
                        // Fires only when damage_threshold matches, as described at
                        // damage_array_threshold.
                        if( hitme!=null && start_attack!=null && damage_threshold(self, hplevel) ){
                            throw new __raiseAngry(start_attack, hitme);
                        }
                        break;
                    }
                    case 9:{//物理攻撃エリア
                        if(hitme!=null && start_attack!=null){
                            if(hitme.by_ability_type_is(as_physical:true)){
                                throw new __raiseAngry(start_attack, hitme, self);
                            }
                        }
                        break;
                    }
                    case 10:{//魔法攻撃エリア
                        if(hitme!=null && start_attack!=null){
                            if(hitme.by_ability_type_is(as_magical:true)){
                                throw new __raiseAngry(start_attack, hitme, self);
                            }
                        }
                        break;
                    }
                    case 11:{//通常攻撃エリア
                        // Types 2 and 4 and the special disturb type are matched against the first
                        // ability of each used ability's series; the first matching use supplies
                        // the target.
                        var disturb_attacks = on_ability_uses(checkregion, type:2);
                        if(Enumerable.Count(disturb_attacks)>=1){
                            {
                                throw new __raiseAngry(disturb_attacks[0], hitme, self);
                            }
                        }
                        break;
                    }
                    case 12:{//全体攻撃エリア
                        var groupatks = on_ability_uses(checkregion, type:4);
                        if(Enumerable.Count(groupatks)>=1){
                            {
                                throw new __raiseAngry(groupatks[0]);
                            }
                        }
                        break;
                    }
                    case 13:{//イレギュラー攻撃エリア
                        var disturb_irregulars = on_ability_uses(checkregion, special:true);
                        if(Enumerable.Count(disturb_irregulars)>=1){
                            {
                                throw new __raiseAngry(disturb_irregulars[0]);
                            }
                        }
                        break;
                    }
                    case 3:{//クリティカルダメージエリア
                        if(hitme==null){break;}
                        // If the hit entry is not a damage entry, the DAMAGE entry of the same
                        // action is looked up to read its critical flag.
                        if(hitme.does != CDXstorytype.DAMAGE){
                            hitme = checkregion.Where(o=>( o.does  ==CDXstorytype.DAMAGE && o.action_id == hitme.action_id )).FirstOrDefault();
                        }
                        //全体攻撃は先頭がとれるのでテストしなくていい
                        if(hitme!=null){
                            // A damage entry with no options or no critical flag does not
                            // count as critical.
                            if(hitme.opt != null && hitme.opt.is_critical == true ){
                                throw new __raiseAngry(start_attack, hitme, self);
                            }
                        }
                        break;
                    }
                    case 4:{//者の死亡エリア
                        //どっちが死ぬとしても取り巻きで死ぬので参照しない
                        var tmp = checkregion.Where(o=>(o.side == CDXsidecode.ENEMY && o.does == CDXstorytype.DEATH)).FirstOrDefault();
                        if(tmp != null){
                            // The first player ability use becomes the target and the enemy death
                            // entry the sibling.
                            var hit_me = checkregion.Where(o=>(o.side == CDXsidecode.PLAYER && o.does == CDXstorytype.ABILITY_USE)).FirstOrDefault();
                            if(null != hit_me)
                            {
                                throw new __raiseAngry(hit_me, tmp, self);
                            }
                        }
                        break;
                    }
                    case 5:{//悪意の攻撃エリア(リリエ）
                        // Collects every ability id that is not a basic attack; any player use of
                        // one triggers anger.
                        int[] anyability = (from ab in DATAPOOL.ROOT.Ability.Values where( ! ab.is_basic_attack()) select ab.ID).ToArray();
                        var hitme_other_ability = checkregion.Where(ob=>( ob.side == CDXsidecode.PLAYER && ob.does == CDXstorytype.ABILITY_USE && anyability.Any(ids=> ids == ob.what))) ;
                        if(Enumerable.Count(hitme_other_ability)>0){
                            throw new __raiseAngry(hitme_other_ability.FirstOrDefault(), hitme, self);
                        }
                        break;
                    }
                    case 7:{//反射の向こう側（ボス）
                        // Fires on the first player-side hit that was avoided or resisted; only a
                        // target is set.
                        var mirrors = checkregion.Where(o=>o.opt!=null && o.does ==CDXstorytype.ABILITY_HIT && (o.side == CDXsidecode.PLAYER) && (o.opt.is_avoid==true || o.opt.is_resist==true)).FirstOrDefault();
                        if(mirrors != null){
                            var hits = new __raiseAngry(mirrors, enemy:self);
                            throw hits;
                        }
                        break;
                    }
                }
            }catch(__raiseAngry enterAngry){
                // Sets angry, spends one l_ac charge and resets beforehead so
                // continuesRoutineActions picks from mas.angry, targeting the player who triggered
                // it, or -1.
                self.angry=1;
                self.l_ac-=1;
                self.beforehead = -1;//also check
                self.continuesRoutineActions(enterAngry.target);

                //update target
                Ability dats = DATAPOOL.ROOT.Ability[self.routine.nextability.ToString()];
                var target_mode = abilityattackimpl.getTargetProc(dats);
                // If the new angry ability targets friends, the target becomes the enemy-side
                // sibling carried by the exception.
                if(abilityattackimpl.is_target_friend(target_mode)){
                    self.routine.target = enterAngry.sibling;
                }

                // Logs ANGRY after the ability is chosen, with is_boss true when the guardian's
                // is_boss is nonzero.
                var tx = self.__timeline.builder(self, CDXstorytype.ANGRY, enterAngry.target, self.routine.nextability, new JALRARENTimeLine.detail{is_boss = !(self.is_boss == 0) });
                tx.Append();
            }
        }

        #region support function
        /// <summary>
        /// Carries the trigger from tryAngry to its handler. target takes the who of a player-side
        /// entry and sibling the who of an enemy-side entry, otherwise each stays -1; cause records
        /// the enemy's angryrule.
        /// </summary>
        internal class __raiseAngry : Exception{public int target=-1, sibling=-1, cause=-1;
            public __raiseAngry(){}
            internal __raiseAngry(JALRARENTimeLine target, JALRARENTimeLine sibling =null, EnemyGuardian enemy = null){
                if(target!=null && target.side == CDXsidecode.PLAYER){
                    this.target = target.who;
                }
                if(sibling!=null && sibling.side == CDXsidecode.ENEMY){
                    this.sibling = sibling.who;
                }
                if(enemy!=null){cause=enemy.angryrule;}
            }
        }

        /// <summary>
        /// Returns false for a null entry, one without ability_id, or when neither flag is set;
        /// otherwise tests magic 0 for physical or 1 for magical on the first ability of the
        /// series.
        /// </summary>
        internal static bool by_ability_type_is(this JALRARENTimeLine self, bool as_physical = false, bool as_magical=false){
            if(self == null || !self.ability_id.HasValue) {return false;}
            Func<Ability, bool> judge = (dat)=>{
                if(as_physical && dat.magic == 0){
                    return true;
                }
                if(as_magical && dat.magic == 1){
                    return true;
                }
                return false;
            };
            var SD = self.query_abilityseries_SD();
            return judge(SD[0]);
        }

        /// <summary>
        /// Looks up the entry's ability with its id as a string key, then returns all abilities in
        /// that ability's series.
        /// </summary>
        internal static Ability[] query_abilityseries_SD(this JALRARENTimeLine self){
            var dat = DATAPOOL.ROOT.Ability[self.ability_id.Value.ToString()];
            var SD = DatapoolFinder.findbySeries(DATAPOOL.ROOT.Ability, dat.series);
            return SD;
        }

        /// <summary>
        /// Returns ABILITY_USE entries whose series' first ability matches; special, when set,
        /// replaces the type filter, and with neither it returns null.
        /// </summary>
        internal static JALRARENTimeLine[] on_ability_uses(this JALRARENTimeLine[] checkregion, int type=-1, bool special = false){
            Func<JALRARENTimeLine, bool> filter= null;
            if(type>0){filter = (ox)=>(query_abilityseries_SD(ox)[0].type == type);}
            if(special){filter = (ox)=>(disturbimpl.which_disturb_type(query_abilityseries_SD(ox)[0]) == awaken_ability.disturb_type.SPECIAL);}
            if(filter == null) {return null;}
            var tmp = checkregion.Where(ox=>(ox.does ==CDXstorytype.ABILITY_USE && filter(ox))).ToArray();
            return tmp;
        }

        internal static bool damage_threshold(this EnemyGuardian self, int value){
            return damage_array_threshold(self._hp_percenthistory, value);
        }
        
        /// <summary>
        /// Needs at least two entries: entries 0 and 1 at or below value, and entry 2, if present,
        /// above it. With value 50, [20, 40, 80] gives true and [20, 40, 45] gives false.
        /// </summary>
        internal static bool damage_array_threshold(List<int> _hp_percenthistory, int value){
            if(_hp_percenthistory!=null && _hp_percenthistory.Count>1){
                return _hp_percenthistory[0]<=value && _hp_percenthistory[1] <=value && ( _hp_percenthistory.Count == 2 || value < _hp_percenthistory[2]);
            }
            return false;
        }
        #endregion
    }
}
