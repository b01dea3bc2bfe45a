/*
 * Turns one guardian's ability request into bullet tasks. It validates the caster and ability,
 * loads every row of the ability's series, and charges SP, checks HP or charges MP once. It then
 * builds, for each row, an AbilityUse followed by one AbilityHit per target. Rows of a series
 * share a layer counter and disturbance type, and multi-row enemy series link hits on the same
 * position through notifyto. A disturbed caster runs only the first row's use, at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace jalraren.battle.v20150427
{
	using Datapool;
	using Datapool.Staticdata;
	using static awaken_ability;

	public class AbilityDispatcher : IBulletTask
	{
		/// <summary>
		/// Compared with a roll of 1 to 99. At 40, rolls 1 to 39 (39 of 99 outcomes) keep the
		/// series' first row and the rest keep the second, so a type 7 series needs at least two
		/// rows.
		/// </summary>
		internal const int QA4192_GIGANTSLASH = 40;//より大きくすると全般的に巨大な剣閃がより少なくなる。イベント前と同じ感覚にしたいなら40
		public AnyTeam fromteam;
		public AnyTeam enemyteam;
		public int from_gid;
		public int friend_target;
		public int enemy_target;
		public int ability_id;

		public void Invoke(ref bulletshell _bullet_data, List<IBulletTask> tasks, CDXTLbuilder __timeline)
		{
			if (ability_id == 0) {
				throw new Exception("無効なアビリティ:" + ability_id);
			}
			if (ability_id == -1) {
				return;
			}
			IAnyGuardian f = this.fromteam[this.from_gid];
			// Infect 501 or 502 cancels the action silently, before any cost is taken.
			if (f.infect.ContainsKey(501)) {
				return;
			}
			if (f.infect.ContainsKey(502)) {
				return;
			}
			// The request becomes ability 1 on random live targets. Half the time enemyteam
			// becomes the caster's own team, which later sets chain_targetting to -1 through
			// reference equality.
			if (this.ability_id == -2) {
				this.ability_id = 1;
				this.friend_target = fromteam.getRandomSelectLiveGuardian();
				this.enemy_target = enemyteam.getRandomSelectLiveGuardian();
				if (dictionarymisc.Percentage(BattleCorePP.unimportant, 50)) {
					enemyteam = fromteam;
					enemy_target = friend_target;
				}
			}

			// The predicate reads ability_id when it runs, so it sees the rewritten value. Ability
			// 1, and 300 cast by an EnemyTeam, skip the ownership check.
			Func<int,bool> cmp = o => o == this.ability_id;
			bool attacker_have_it = this.fromteam[this.from_gid].ability_has.Any(cmp);
			if (this.fromteam is EnemyTeam && this.ability_id == 300) {
			}
			else if (this.ability_id != 1 && !attacker_have_it) {
				throw new NotHaveAbility("" +this.ability_id+ " not have," + this.fromteam[this.from_gid].ToString());
			}

			// Row 0 stands for the whole series in the disturbance check, the cost, the special
			// flag and the error text, so the series needs at least one row.
			List<Datapool.Staticdata.Ability> self_ability_list = DatapoolFinder.findbySeries(DATAPOOL.ROOT.Ability, this.ability_id).ToList();
			// 妨害チェック
			int crash_series = 0;
			bool is_disturb = disturbimpl.is_disturbed(f, self_ability_list[0], ref crash_series);

			if (self_ability_list[0].type == 7) {
				// 何百のランダムを作って、任意の値以下だったら剣閃表現にしてみる
				// 多いと戦場で剣閃がブンブン飛び回って五月蠅いので及び腰
				int randomnum;
				if (BattleCorePP.unimportant.Next(1, 100) < QA4192_GIGANTSLASH) {
					randomnum = 0;
				}
				else {
					randomnum = 1;
				}
				Datapool.Staticdata.Ability abl = self_ability_list[randomnum];
				self_ability_list.Clear(); // ランダムで決定したものまでは消さない
				self_ability_list.Add(abl);
			}

			// 使用者のablility_level/abilityからMP消費量読込
			int sumMP = self_ability_list[0].consume_mp;

			// 低燃費
			sumMP = mpproc.estimate_consume_mp(f as OAnyGuardian, sumMP);

			// 微小MP補正
			IAnyGuardian attacker = this.fromteam[this.from_gid];
			if (attacker.has_zero_mp()) {
				sumMP = 0;
				attacker.indicate_zero_mp();
			}

			// The branches are exclusive. Special abilities need full SP and spend it without
			// paying MP, and proc 201 series only require more than 1 HP here. All others pay MP;
			// for example, a cost of 7 against 5 MP throws notMPhave.
			if (self_ability_list[0].is_special == 1) {
				if (this.fromteam[this.from_gid].sp < this.fromteam[this.from_gid].maxsp) {
					throw new notSPhave(this.fromteam[this.from_gid].sp +"/"+ this.fromteam[this.from_gid].maxsp +"@" + this.from_gid +"="+ self_ability_list[0].ID);
				}
				int sp = attacker.sp;
				attacker.consume_sp(ref sp);
			}
			else if(self_ability_list.Any(o => o.proc == 201))
			{
				if (this.fromteam[this.from_gid].hp <= 1) {
					throw new notHPhave(self_ability_list [0].series);
				}
				// 引き算はそれぞれで行う
			}
			else if (sumMP != 0) {
				if (sumMP > this.fromteam[this.from_gid].mp) {
					throw new notMPhave(sumMP +"/"+ this.fromteam[this.from_gid].mp +"@" + this.from_gid +"="+ self_ability_list[0].ID);
				}
				this.fromteam[this.from_gid].consume_mp(ref sumMP);
			}
			bool is_singleattak = true;
			// ENEMY_ABILITY_TARGET_RAMDOM_TARGET_ANYTARGET
			bool has_randomtarget = self_ability_list.Count > 1 && self_ability_list.Any(o => abilityattackimpl.is_target_enemy(abilityattackimpl.getTargetProc(o)));
			if (has_randomtarget) {
				is_singleattak = false;// 敵対範囲アビリティは敵の指定は不定に設定。
			}

			// 障気の翼処理
			if (f.reinforce.ContainsKey(56))
			{
				// Row 0's type decides whether reinforce 56 appends the series named in its
				// abilityspec[1]; those rows run after the caster's own rows.
				awaken_ability.disturb_type d_type = disturbimpl.which_disturb_type(self_ability_list[0]);
				if(d_type == disturb_type.BASIC || d_type == disturb_type.PHYSICAL || d_type == disturb_type.MAGICAL) {
					liveEffects debuff = this.fromteam[this.from_gid].reinforce[56];
					int ability_two_id = debuff.abilityspec[1];
					if(ability_two_id <= 0) {
						ability_two_id = 1;//1=てくてく
					}
					self_ability_list.AddRange(DatapoolFinder.findbySeries(DATAPOOL.ROOT.Ability, ability_two_id));
				}
			}

			List<IBulletTask> alter_tasks = new List<IBulletTask> ();
			AbilityHit[] last_damaged = new AbilityHit[4];// 前回との結合チェック用。index位置がtarget_g_pos
			int last_abl_series = -1;
			int abl_layer = 0;
			awaken_ability.disturb_type last_d_type = awaken_ability.disturb_type.NONE;
			foreach(Datapool.Staticdata.Ability abl in self_ability_list) {
				// The layer and disturbance type restart whenever the series changes, for example
				// when the appended reinforce 56 rows begin.
				bool is_firstfire = last_abl_series != abl.series;
				if(is_firstfire) {
					abl_layer = 0;
					// *注意*streamlineされたDカーソルまではまだ置き換えない
					last_d_type = disturbimpl.which_disturb_type(abl);
				}
				alter_tasks.Add(new AbilityUse {
					fireman = this.from_gid,
					sdata = abl,
					selfteam = this.fromteam,
					chain_targetting = object.ReferenceEquals(this.enemyteam, this.fromteam) ? -1 : this.enemy_target,
					enable_log_cause_firstfire = is_firstfire,
				});
				alter_tasks.Add(new BulletTaskSplitter());
				// A disturbed caster runs only this first AbilityUse and splitter, logs
				// ABILITY_HIT with crash_series, and stops with alter_tasks empty.
				if(is_disturb) {
					foreach (IBulletTask t in alter_tasks) {
						t.Invoke(ref _bullet_data, tasks, __timeline);
					}
					alter_tasks.Clear();
					__timeline.builder(f, CDXstorytype.ABILITY_HIT, 0, crash_series).Append();
					__timeline.next_action_id(false);
					break;//capture out of scope
				}

				Abilitytarget targetting = abilityattackimpl.getTargetProc(abl);
				bool is_friendly = abilityattackimpl.what_does(targetting, 1, 1, null, null);
				bool is_allow_dead = abilityattackimpl.what_does(targetting, null, null, null, 1);
				// Cover redirection rewrites the enemy_target field itself, so later rows keep the
				// redirected target.
				if(!is_friendly) {
					interfare_targetting.interfere_targetting_cause_covered(enemyteam, ref enemy_target);
				}
				List<newtargetting> targets = 
					is_friendly ? abilityattackimpl.friendIter(this.fromteam, targetting, this.friend_target, this.from_gid)
					: abilityattackimpl.enemyIter(this.enemyteam, targetting, this.enemy_target);

				foreach (newtargetting iter_one in targets) {
					AbilityHit ah = new AbilityHit {
						allow_dead = is_allow_dead,
						sdata = abl,
						team = is_friendly ? this.fromteam : this.enemyteam,
						target_g_pos = iter_one.pos,
						centering = iter_one.centering ? 0 : 1,
						friendly = is_friendly,
						_ability_layer = abl_layer,
						d_type = last_d_type,
					};
					if(is_singleattak) {//static definition
					}//minus case
					else if(!is_friendly) {
						// last_damaged is indexed by position 0 to 3. Each later row sets notifyto
						// on the first row's hit, overwriting the previous link.
						if(is_firstfire) {
							last_damaged[iter_one.pos] = ah;
						}
						else if(last_damaged[iter_one.pos] != null) {
							last_damaged[iter_one.pos].notifyto = ah;
						}
					}
					else if(!is_firstfire) {
						// Later friendly hits attach to the first recorded enemy hit, if there is
						// one.
						AbilityHit single = last_damaged.Where(o=>o != null).FirstOrDefault();
						if(single != null) {
							single.notifyto = ah;
						}
					}

					alter_tasks.Add(ah);
				}
				alter_tasks.Add(new voidBulletTaskSplitter());
				last_abl_series = abl.series;
				++abl_layer;
			}
			abilityattackimpl.append(tasks, alter_tasks);
			return;
		}
	}
}
