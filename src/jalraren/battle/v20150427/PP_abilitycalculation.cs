/*
 * Runs one ability action as a queue of bullet tasks and carries out each hit. abilityattack seeds
 * the queue with a dispatcher and a placeholder splitter, and abilitymotioning then invokes and
 * removes the head task until the queue is empty. A __bounceHappen thrown by a hit (reflect or
 * counter) is turned into a bounced fire plus new AbilityHit tasks, whose targets are chosen by
 * friendIter or enemyIter from an Abilitytarget row. AbilityHit applies damage, heal, buff or
 * debuff effects and writes timeline entries. Linked hits share results through
 * IAbilityEffectRelation listeners. The hpproc helpers handle heal and percentage damage.
 */
using System;
using System.Linq;
using System.Threading;
using jalraren.battle.v20150427;
using System.Collections.Generic;
using Datapool.Staticdata;
namespace jalraren.battle.v20150427
{
	// 特殊行動であるアビリティ攻撃用の実装です。
	// 行動中に例外が発生してはなら無い
	public static class abilityattackimpl
	{
		// スキルは消費したが技が発動していない
		// 敵味方さらに予約が入っていない状態です。
		public const int INTERNAL_ABILITY_SKIP = -1;
		// 混乱であり敵味方さらに行動をコントロールしている予約が入っていない状態です。
		public const int INTERNAL_ABILITY_CONFUSING = -2;
		// 必要な攻撃行動を作成します。
		public static void abilityattack(this BattleCorePP self
			, int ability_series_id // アビリティのシリーズ番号ー同じアビリティは1000未満としていることに注意  every 1000 are same  
			, AnyTeam friendteam // アビリティを使った側」
			, int me // アビリティを使ったガーディアンの位置
			, AnyTeam enemyteam // アビリティの受け手側
			, int friend_target // friend target guardian
			, int enemy_target // enemy target guardian
			, Action drop_and_angry
			)
		{
			var pendingtask = new List<IBulletTask> {
				new AbilityDispatcher{
					ability_id = ability_series_id
					, fromteam = friendteam, from_gid = me
					, friend_target = friend_target
					, enemyteam = enemyteam, enemy_target = enemy_target
				}
			};
			// append inserts new tasks just before the first voidBulletTaskSplitter, so this
			// placeholder right after the dispatcher lets appended tasks run next, ahead of
			// anything later added to the tail.
			pendingtask.Add(new voidBulletTaskSplitter());         // ダミー用にとりあえず空を置いて置く
			abilitymotioning(pendingtask, drop_and_angry, self.__timeline);
		}
		/// <summary>
		/// The same bulletshell is passed by ref to every task in the queue, so a task can change
		/// the attacker or chain data that later tasks read.
		/// </summary>
		internal static void abilitymotioning(this List<IBulletTask> pendingtask, Action drop_and_angry,CDXTLbuilder __timeline)
		{
			var parameters = new bulletshell();
			while (pendingtask.Count > 0)
			{
				try
				{
					pendingtask[0].Invoke(ref parameters ,pendingtask,__timeline);
					// Checks the head task after Invoke returns normally; a task that throws never
					// reaches the angry check.
					if (pendingtask[0] is IAngryCheckTrigger)
					{
						drop_and_angry();
					}
				}
				catch (__bounceHappen ex)
				{
					// Bounce tasks are appended to the tail, so they run only after every task
					// already queued.
					pendingtask.Add(new BulletTaskSplitter());
					if (ex.new_ability_id > 0)
					{
						// Only the first ability of the looked-up series is used, and its guard
						// and critical rates overwrite the shared attacker's rates for the rest of
						// the queue.
						ex.sdata = DATAPOOL.ROOT.Ability.findbySeries(ex.new_ability_id)[0];
						parameters._atkr.ab_guard_rate = ex.sdata.guard_rate;
						parameters._atkr.ab_critical_rate = ex.sdata.critical_rate;
					}
					// 反撃に着弾点処理を追加
					pendingtask.Add(
						new bouncedFire
						{
							delayed_fire_TL = ex.export_as_use(__timeline) // for AS2 returned skill  DARKEN ABILITY
							, src = new bulletshell  {
								_atkr = parameters._atkr,   // 攻撃者
								chain_count = 1,//　連鎖数指定
								thrower_ob = parameters.thrower_ob, // 投射体をなげた主
								reflected = true, // 反射された
							}
						});
					// A reflect throw carries the hit's own sdata and new_ability_id left unset,
					// so it takes the reduced target row below. A counter throw carries 1200, and
					// its sdata comes from the lookup above.
					Datapool.Staticdata.Abilitytarget proc = getTargetProc(ex.sdata);
					if (ex.new_ability_id <= 0)
					{
						// Builds a reduced row that keeps only enemy_fix, friend_dead and
						// friend_fixed, each clamped to 0 or 1, and drops the random counts, self
						// and spotted. For example, enemy_fix 4 becomes 1, so a reflected attack
						// that covered the whole side returns to one position only.
						proc = new Datapool.Staticdata.Abilitytarget
						{
							enemy_fix = proc.enemy_fix < 1 ? 0 : 1,
							friend_dead = proc.friend_dead < 1 ? 0 : 1,
							friend_fixed = proc.friend_fixed < 1 ? 0 : 1
						};
					}
					List<newtargetting> rt = null;
					if (proc.is_target_enemy())
					{
						// Enemy-side rows are resolved on the thrower's team around the thrower's
						// position.
						rt = parameters.thrower_team.enemyIter(proc, parameters.thrower_pos);
					}
					else
					{
						// Friend-side rows use target_to both as main target and as "me". With
						// friend_fixed 3 this leaves target_to itself out.
						rt = ex.target_team_ob.friendIter(proc, ex.target_to, ex.target_to);
					}
					// add to pending task
					foreach (var one in rt)
					{
						// The centering chosen by the iterator is not used; every bounced hit is
						// created with centering 0 and friendly set, so it cannot be resisted.
						pendingtask.Add(
							new AbilityHit
							{
								allow_dead = false,
								sdata = ex.sdata, team = parameters.thrower_team,
								target_g_pos = one.pos, centering = 0, friendly = true
							}
						);
					}
				}
				catch (ThreadAbortException ex)
				{
					var message = ex.ToString()
						+ "\r\n" + pendingtask[0].ToString()
						+ "\r\n" + ex.StackTrace;
				}
				catch (notEnergyHave ex)
				{
					// Battlecoreからあげます
					throw ex;
				}
				catch (PendingTaskAbortingCauseWin)
				{
					// Keeps the head task so that the finally block removes it, and keeps
					// splitters and tasks that may be meant for the friend side. Everything else
					// still queued is dropped.
					pendingtask.RemoveAll(
						yy => (yy != pendingtask[0]) &&
							  !(yy is voidBulletTaskSplitter) &&
							  !battlesequenceimpl.is_maybe_for_friend(yy)
					);
				}
				catch (Exception ex) // someting fatal happen forexample castbug and deadlock exceed sane iteration 2015/08/27
				{
					var message = ex.ToString()
						+ "\r\n" + pendingtask[0].ToString()
						+ "\r\n" + ex.StackTrace;
					// Logs the failure and continues with the next task, so one failing task does
					// not stop the rest of the action.
					__timeline.NOTICE_ERROR("攻撃行動中に例外:" + message, null);
				}
				finally
				{
					// Runs after every outcome, including the rethrow of notEnergyHave. Because
					// the head is removed by index, a task must never insert anything at index 0
					// while it runs.
					pendingtask.RemoveAt(0);
				}
			}
			pendingtask.Clear();
		}

		internal static void append(this List<IBulletTask> self, List<IBulletTask> data)
		{
			// If the queue holds no splitter, nextpos stays 0 and the data goes to the front of
			// the queue.
			var nextpos = 0;
			for (var i = 0; i < self.Count; i++)
			{
				if (self[i] is voidBulletTaskSplitter)
				{
					nextpos = i;
					break;
				}
			}
			foreach (var one in data)
			{
				// nextpos is incremented after each insert so that data keeps its own order ahead
				// of the splitter.
				self.Insert(nextpos++, one);
			}
		}
		internal static void Add(this List<newtargetting> self
			, int pos, bool center
		)
		{
			self.Add(new newtargetting { pos = pos, centering = center });
		}
		/// <summary>
		/// Collects friend positions from the row. spotted is true when proc.spotted is 0, and then
		/// every pick is centered; otherwise only maintarget is centered. The same position can be
		/// added more than once, for example by self together with case 4, or by repeated random
		/// picks.
		/// </summary>
		internal static List<newtargetting> friendIter(this AnyTeam team, Datapool.Staticdata.Abilitytarget proc, int maintarget, int me)
		{
			var rt = new List<newtargetting>();
			// settle new targetting
			if (proc.self == 1)
			{
				rt.Add(me, true);
			}
			var spotted = (proc.spotted == 0);
			var dd = (proc.friend_dead == 1);
			// In the checks below, ^ binds tighter than ||. With d__, (is_live ^ d__) selects only
			// dead guardians, while dd selects everyone regardless of life.
			var d__ = (proc.friend_dead == 2);
			switch (proc.friend_fixed)
			{
				// Case 1 honours dd but not d__, so a dead main target is taken only when
				// friend_dead is 1.
				case 1: if (((IAnyGuardian)team[maintarget]).is_live() || dd)
					{
						rt.Add(maintarget, true);
					}
					break;
				// Case 3 covers the whole team except "me".
				case 3:
					foreach (var one in team.enumAllGuardians())
					{
						if(one.order == me)
						{
							continue;
						}
						if (one.is_live() ^ d__ || dd)
						{
							rt.Add(one.order, spotted || (one.order == maintarget));
						}
					}
					break;
				// Case 4 is like case 3 but also includes "me".
				case 4:
					foreach (var one in team.enumAllGuardians())
					{
						if(one.is_live() ^ d__ || dd)
						{
							rt.Add(one.order, spotted || (one.order == maintarget));
						}
					}
					break;
			}
			// Runs friend_rndm times with independent draws, so the same guardian can be chosen
			// twice. Example: friend_rndm 2 on a team with one living guardian adds it twice.
			for (var i = 0; i < proc.friend_rndm; i++)
			{
				var randpos = team.getRandomSelectLiveGuardian();
				if ((randpos >= 0 && ((IAnyGuardian)team[randpos]).is_live()) || dd)
				{
					rt.Add(randpos, spotted || (randpos == maintarget));
				}
			}
			return rt;
		}
		/// <summary>
		/// Mirrors friendIter for the enemy side with enemy_fix and enemy_rndm. The dead-inclusion
		/// flag is still read from friend_dead.
		/// </summary>
		internal static List<newtargetting> enemyIter(this AnyTeam team, Datapool.Staticdata.Abilitytarget proc, int maintarget)
		{
			var rt = new List<newtargetting>();
			var spotted = (proc.spotted == 0);
			var dd = (proc.friend_dead == 1);
			switch (proc.enemy_fix)
			{
				case 1: if (((IAnyGuardian)team[maintarget]).is_live() || dd)
					{
						rt.Add(maintarget, true);
					}
					break;
				case 4:
					foreach (var one in team.enumAllGuardians())
					{
						if (one.is_live() || dd)
						{
							rt.Add(one.order, spotted || (one.order == maintarget));
						} 
					}
					break;
			}
			for (var i = 0; i < proc.enemy_rndm; i++)
			{
				var randpos = team.getRandomSelectLiveGuardian();
				// A negative randpos means no living enemy was found and is never added.
				if (randpos >= 0 && (((IAnyGuardian)team[randpos]).is_live() || dd))
				{
					rt.Add(randpos, spotted || (randpos == maintarget));
				}
			}
			return rt;
		}
		/// <summary>
		/// Finds the targeting row by the ability's target value used as a string key.
		/// </summary>
		public static Datapool.Staticdata.Abilitytarget getTargetProc(this Datapool.Staticdata.Ability self)
		{
			return DATAPOOL.ROOT.Abilitytarget[self.target.ToString()];
		}
		//
		// targeting settings
		//
		public static bool is_target_friend(this Datapool.Staticdata.Abilitytarget self)
		{
			// True when any friend-side count, including self, is positive.
			return ((self.friend_dead > 0) || (self.friend_fixed > 0) || (self.friend_rndm > 0) || (self.self > 0));
		}
		public static bool is_target_enemy(this Datapool.Staticdata.Abilitytarget self)
		{
			return ((self.enemy_fix > 0) || (self.enemy_rndm > 0));
		}
		/// <summary>
		/// 単体スキルかどうかを判定します
		///  味方が複数の場合、敵が複数で無い場合は falseに
		/// </summary>
		public static bool is_single_targetted(this Datapool.Staticdata.Abilitytarget _SD)
		{
			// Sums the target counts without self. Example: enemy_fix 1 alone gives 1 and returns
			// true; enemy_rndm 2 gives 2 and returns false.
			return 1 == (
				  _SD.enemy_fix
				+ _SD.enemy_rndm
				+ _SD.friend_dead
				+ _SD.friend_fixed
				+ _SD.friend_rndm
			);
		}
		// 技が味方を狙うか 敵を狙うか
		// 砲台などの為に、値で干渉することが可能
		public static bool what_does(this Datapool.Staticdata.Abilitytarget self
			, int? to_friend = null
			, int? to_self = null
			, int? to_enemy = null
			, int? to_dead = null
		)
		{
			// ORs per-field checks. A null argument disables its fields. Example:
			// what_does(to_enemy: 1) is true when enemy_fix or enemy_rndm is positive, and
			// what_does(to_friend: 0) is true when friend_fixed or friend_rndm is zero.
			return 
				(self.friend_fixed.__validate01n(to_friend)
				|| self.friend_rndm.__validate01n(to_friend)
				|| self.enemy_fix.__validate01n(to_enemy)
				|| self.enemy_rndm.__validate01n(to_enemy)
				|| self.self.__validate01n(to_self)
				|| self.friend_dead.__validate01n(to_dead));
		}
		/// <summary>
		/// peer -1 or 0 asks for an exact match, and peer 1 asks for any positive value. Any other
		/// peer, or null, yields false.
		/// </summary>
		internal static bool __validate01n(this int self, int? peer)
		{
			if (!peer.HasValue) { return false; }
			switch (peer.Value)
			{
				case -1: case 0:	// 無い
				return self == peer.Value;
				case 1:	// 何れかがある
				return self > 0;
			}
			return false;
		}
	}
	// 妨害の実装です。
	// 行動中に例外が発生してよい
	internal static class disturbimpl
	{
		public static bool is_disturb_physical(this IAnyGuardian pg,ref int by_ability_id)
		{
			// Looks for an ability with proc 403 in the guardian's infections, reporting its id
			// through by_ability_id.
			return pg.infect.has_ability_proc(403, ref by_ability_id);
		}
		internal static awaken_ability.disturb_type which_disturb_type(this Datapool.Staticdata.Ability data)
		{
			// Branch order sets priority. A basic attack or confusion counts as BASIC even if it
			// is also special or physical; DECADANCE maps to HEAL before the physical and magical
			// checks.
			if (data.is_basic_attack() || data.type == (int)awaken_ability.EffecttType.CONFUSION)
			{
				return awaken_ability.disturb_type.BASIC;
			}
			else if (data.is_special == 1)
			{
				return awaken_ability.disturb_type.SPECIAL;
			}
			else if (data.type == (int)awaken_ability.EffecttType.DECADANCE)
			{
				return awaken_ability.disturb_type.HEAL;
			}
			else if (data.is_any_phisical_attack())
			{
				return awaken_ability.disturb_type.PHYSICAL;
			}
			else if (data.is_any_magical_attack())
			{
				return awaken_ability.disturb_type.MAGICAL;
			}
			return awaken_ability.disturb_type.NONE;
		}
		public static bool is_disturb_magical(this IAnyGuardian pg, ref int by_ability_id)
		{
			return pg.infect.has_ability_proc(404, ref by_ability_id);
		}
		public static bool is_disturbed(this IAnyGuardian pg, Ability sdata, ref int by_ability_id)
		{
			var value = sdata.which_disturb_type();
			// Both checks share by_ability_id, so when both find a match, the magical check's id
			// is what the caller sees.
			var disturb_physical = pg.is_disturb_physical(ref by_ability_id);
			var disturb_magical = pg.is_disturb_magical(ref by_ability_id);
			return value.is_distubed_by(disturb_physical, disturb_magical);
		}
		public static bool is_distubed_by(this awaken_ability.disturb_type d_type, bool disturb_physical, bool disturb_magical)
		{
			// Only PHYSICAL and MAGICAL types can be disturbed; BASIC, SPECIAL, HEAL and NONE
			// always return false.
			return
				 ((disturb_physical) && d_type == awaken_ability.disturb_type.PHYSICAL)
				 || ((disturb_magical) && d_type == awaken_ability.disturb_type.MAGICAL)
				;
		}
	}
	/// <summary>
	/// Write-only fan-out: each value set here is forwarded to every listener in __listners.
	/// </summary>
	class XAbilityRelationDispather : IAbilityEffectRelation
	{
		internal List<IAbilityEffectRelation> __listners;
		public bool skip_cause_guarded
		{
			set
			{
				foreach(var one in __listners)
				{
					one.skip_cause_guarded = value;
				}
			}
		}
		public int? override_heal
		{
			set
			{
				foreach (var one in __listners)
				{
					one.override_heal = value;
				}
			}
		}
	}
	// たやすいダメージ処理は時に状態異常の実装から流用される
	class AbilityHit : IAngryCheckTrigger, IBulletTask, IAbilityEffectRelation, _has_sdata
	{
		public awaken_ability.disturb_type d_type;
		public Datapool.Staticdata.Ability sdata {get;set;}
		public AnyTeam team;
		public int target_g_pos;
		public int centering;
		public bool friendly;
		public bool allow_dead;
		/// <summary>
		/// Listeners that receive this hit's outcome, such as a linked hit that needs
		/// skip_cause_guarded or override_heal.
		/// </summary>
		internal List<IAbilityEffectRelation> _notify = new List<IAbilityEffectRelation>();
		public int _ability_layer;
		// combintation まとまってるのが1つの場合は直に指定して messy
		internal IAbilityEffectRelation getnotify()
		{
			// With exactly one listener it is returned directly. Otherwise, including zero
			// listeners, a dispatcher is returned, and with zero listeners its setters do nothing.
			if(_notify.Count() != 1)
			{
				return new XAbilityRelationDispather { __listners = _notify };
			}
			return _notify[0];
		}
		public IAbilityEffectRelation notifyto
		{
			set { _notify.Add(value); }
		}
		public bool skip_cause_guarded {get;set;}
		public int? override_heal {get;set;}
		public override string ToString()
		{
			return string.Format("[AbilityHit:{0}@{1} ?<- {2} {3}]"
				, team.as_sidecode()
				, target_g_pos
				, sdata.ID,  centering
			);
		}
		public void Invoke(
			ref bulletshell bullet
			, List<IBulletTask> tasks, CDXTLbuilder __timeline
		)
		{
			// The override scope is disposed even when _Invoke throws __bounceHappen, so the
			// override does not outlive this hit.
			using(__timeline.Override_Ability(this.sdata.ID))
			{
				_Invoke(ref bullet, tasks, __timeline);
			}
		}
		protected void _Invoke(
			ref bulletshell bullet
			, List<IBulletTask> tasks, CDXTLbuilder __timeline)
		{
			var target = team[target_g_pos];
			// allow_dead only matters for AWAKENING. That type needs a dead target, and every
			// other type returns on a dead target.
			if (!allow_dead && target.is_dead()) { return; }
			// The life state before the effect, used later to detect a death caused by this hit.
			var live = target.is_live();
			if (sdata.type == (int)awaken_ability.EffecttType.AWAKENING)
			{
				if (!target.is_dead()) {return;}
			}
			else if (target.is_dead()) {return;}
			#region 中和が入る場合は全部が中断
			int neutralize_target_buff_id;
			var neutralize_type = neutralizeimpl.how_neutralize(target, d_type, out neutralize_target_buff_id);
			// Clearing the type for reflected bullets also disables the counter branch at the end,
			// so a reflection cannot be reflected or countered again.
			if (bullet.reflected) { neutralize_type = neutralizeimpl.type.NONE;} // 既に反射済みなものは反射しない
			switch(neutralize_type)
			{
				case neutralizeimpl.type.SPOILED:
					// A spoiled hit tells linked hits to skip, logs the passive that neutralized
					// it and applies nothing.
					getnotify().skip_cause_guarded = true;
					__timeline.builder(target, CDXstorytype.ABILITY_PASSIVE
						, 0, neutralize_target_buff_id
						, new JALRARENTimeLine.detail { is_resist = false}
					).Append();
					return;
				case neutralizeimpl.type.REFLECT:
					__timeline.builder(target, CDXstorytype.ABILITY_PASSIVE
						, 0, neutralize_target_buff_id
						, new JALRARENTimeLine.detail { is_resist = false}
					).Append();
					// No effect is applied; the queue loop catches this and sends the ability back
					// at the attacker.
					throw new __bounceHappen {
						sdata = this.sdata,		// 発動ID
						target_to = bullet._atkr.order,
						target_team_ob = this.team
					};
				default: break;
			}
			#endregion
			switch (this.sdata.type)
			{
				case (int)awaken_ability.EffecttType.CONFUSION:	// 1フレーム1ダメージの処理　混乱も
				case (int)awaken_ability.EffecttType.DAMAGE:
					{
						var instargets = target.getAnyTarget(sdata.magic);
						// centering is used as an index into effect, and into debuf_rate further
						// below.
						bullet._atkr.ab_effect_value = this.sdata.effect[centering];
						int damage0 = 0;
						bool crit;
						bool avoid;
						damagemisc.calculateDamage(bullet._atkr,instargets, out damage0,bullet.chain_count,out crit,out avoid);
						var race = target.race_as();
						if(this.sdata.killer2race != 0 && this.sdata.killer2race == race)
						{
							// Example: 101 damage against the killer race becomes floor(151.5) =
							// 151, and the hit is shown as critical.
							damage0 = (int)System.Math.Floor(damage0 * 1.5f);
							crit = true;
						}
						__timeline.builder(target, CDXstorytype.ABILITY_HIT, 0, this.sdata.ID,
							new JALRARENTimeLine.detail {
								damage = damage0,
								is_avoid = avoid}
						).Append();
						// A dodge tells linked hits to skip; a landed hit passes its damage to
						// them as override_heal.
						if (avoid) { getnotify().skip_cause_guarded = true; }
						else       { getnotify().override_heal = damage0; } 
						__timeline.builder(target, CDXstorytype.DAMAGE, damage0, null,
							new JALRARENTimeLine.detail {
								damage = damage0,
								is_avoid = avoid,
								is_critical = crit,
								chain_count = bullet.chain_count}
						).Append();
						// The timeline entries are written before the damage is applied, so they
						// show damage0 as computed here.
						instargets.damagetaking(ref damage0);
						break;
					}
				case (int)awaken_ability.EffecttType.DECADANCE:
					if (!target.is_dead()) {
						double power_percent = target.maxhp * this.sdata.effect[centering].percent(200); // == 1.0 とする
						var critical = dictionarymisc.Percentage(BattleCorePP.unimportant, sdata.critical_rate);
						// A critical DECADANCE doubles the amount, which is then passed to
						// healproc, so infection 402 can still block it.
						power_percent *= (critical ? 2 : 1);
						int damage0 = (int)power_percent;
						target.healproc(damage0, false, critical, true, true, false);
					}
					break;
				case (int)awaken_ability.EffecttType.POSITIVE_BUFFER:
				case (int)awaken_ability.EffecttType.POSITIVE_REINFORCER:
					__timeline.builder(target, CDXstorytype.ABILITY_HIT
						, 0, this.sdata.ID
						, new JALRARENTimeLine.detail { is_resist = false}
					).Append();
					// live 0 raises the ability at once; otherwise it is stored in buff (with
					// centering) or in reinforce.
					if (this.sdata.live == 0)
					{
						target.raisePositiveAbilityNow(sdata);
					}
					else if (this.sdata.type == (int)awaken_ability.EffecttType.POSITIVE_BUFFER)
					{
						(target as OAnyGuardian).ability_effect_add(target.buff, this.sdata, centering, false);
					}
					else
					{
						(target as OAnyGuardian).ability_effect_add(target.reinforce, this.sdata, false);
					}
					break;
				case (int)awaken_ability.EffecttType.NAGATIVE_DEBUFFER:
				case (int)awaken_ability.EffecttType.NAGATIVE_INFECTIOUS:
				case (int)awaken_ability.EffecttType.NAGATIVE_DEBUFFER_MEGA:
					// Set by a linked damage hit that was dodged or neutralized, so the debuff
					// does not land.
					if(skip_cause_guarded) { break; }
					// 状態異常解除判定check resist
					var what_buff_id = -1;
					var resist = eval_resist(target, ref what_buff_id);
					if (friendly) { resist = false; }    // 強制する
					if(resist)
					{
						// A resisted MEGA debuff also shows a hit and a dodged zero-damage entry.
						if (this.sdata.type == (int)awaken_ability.EffecttType.NAGATIVE_DEBUFFER_MEGA) {
							__timeline.builder(target, CDXstorytype.ABILITY_HIT
								, 0, this.sdata.ID
								, new JALRARENTimeLine.detail { is_resist = false}
							).Append();
							__timeline.builder(target, CDXstorytype.DAMAGE
								, 0, this.sdata.ID
								, new JALRARENTimeLine.detail {
									is_resist = true, is_avoid = true}
							).Append();
						}
						// 無効表示確認が入る
						if(what_buff_id > 0)
						{
							using (var keep = __timeline.builder(target, CDXstorytype.RESISTED, 0))
							{
								keep.data.what = what_buff_id;
								keep.Append();
							}
						}
						break;
					}
					else
					{
						__timeline.builder(target, CDXstorytype.ABILITY_HIT
							, 0, this.sdata.ID
							, new JALRARENTimeLine.detail {
								is_resist = resist}
						).Append();
					}
					if (resist) {break;} //櫛が入ったら一切のデバフが入らない。
					else if (this.sdata.live == 0 || this.sdata.type == (int)awaken_ability.EffecttType.NAGATIVE_DEBUFFER_MEGA)
					{
						target.raiseNagativeAbilityNow(sdata);
					}
					else if (this.sdata.type == (int)awaken_ability.EffecttType.NAGATIVE_DEBUFFER)
					{
						(target as OAnyGuardian).ability_effect_add(target.debuff, this.sdata, centering, false);
					}
					else
					{
						(target as OAnyGuardian).ability_effect_add(target.infect, this.sdata, false);
					}
					break;
				case (int)awaken_ability.EffecttType.WEATHER:
				case (int)awaken_ability.EffecttType.BATTLESTYLE: break; 	//【PASSIVE ABILITY行動】
				case (int)awaken_ability.EffecttType.HEAL:
					// Heals only if a linked damage hit landed and reported its damage. Example:
					// damage 200 with effect 30 heals 60. force is true, so infection 402 does not
					// block it.
					if (skip_cause_guarded || override_heal == null) {break; } // 耐えればダメージを未来の分回復する事が出来る
					var healvalue = (float)override_heal * (float)this.sdata.effect[centering] / 100d;
					var healvalue_i = (int)healvalue;
					target.healproc(healvalue_i, false, false, true, true, true);
					break;
				case (int)awaken_ability.EffecttType.LEARNING:	// 【ABILITY ACQ行動】既に未実装
					break;
				case (int)awaken_ability.EffecttType.APPLY_PROC:
					break;
				case (int)awaken_ability.EffecttType.AWAKENING:
					if (target.is_dead())
					{
						__timeline.builder(target, CDXstorytype.ABILITY_HIT
							, 0, this.sdata.ID
							, new JALRARENTimeLine.detail {
								is_resist = false}
						).Append();
						target.raisePositiveAbilityNow(this.sdata);
					}
					break;
				case (int)awaken_ability.EffecttType.DARKEN:
					if (target.is_dead()) { break; }
					target.raisePositiveAbilityNow(this.sdata);
					break;
			}
			// 可能なら自分の回復系パッシブアビリティを発動しておく。
			if(target.is_dead() &&  live)
			{ 
				ability_triggers.launch_passive_abilities_as(target, false, false, false, false, true);
			}
			// 耐えていれば
			//　スキル心得「迎撃」の効果を発動する
			// 連鎖反射による加算攻撃未定義となるため
			switch(neutralize_type)
			{
				case neutralizeimpl.type.COUNTER: 
					// A counter needs the target to survive this hit. It is limited to layer 0,
					// because chained counter reflections are left undefined.
					if(target.is_live() && this._ability_layer == 0)
					{
						// Handled by the queue loop, which loads series 1200 and redirects to the
						// attacker's order.
						throw new __bounceHappen {
							new_ability_id = 1200,  // 迎撃の効果を発動する
							target_to = bullet._atkr.order,			// 反射ゲージがこっちに行くだけ
							from_who = target.order,
							from_team = target.as_sidecode()
						};
					}
					break;
			}
		}
		// 味方状態異常か敵状態異常か　どのレジストを参照するか
		protected bool eval_resist(IAnyGuardian whom, ref int _by_buff_id)
		{
			var tg = ((OAnyGuardian)whom);
			var resist = tg.get_current_resistance(sdata.proc, ref _by_buff_id);
			// Integer math. Example: rate 80 with resistance 25 gives 80*75/100 = 60; resistance
			// 100 gives 0.
			int judge_value = sdata.debuf_rate[centering] * (100 - resist) / 100;
			var isLive = dictionarymisc.Percentage(BattleCorePP.unimportant, judge_value);
			// A true roll means the debuff gets through, so its negation is returned as
			// "resisted".
			return !isLive; //resist
		}
	}
	public static class hpproc
	{
		public static void healproc(this IAnyGuardian target_g
			, int healvalue, bool israte=false
			, bool critical_raise=false
			, bool TL_hit = true, bool TL_heal = true
			, bool force = false
		)
		{
			// Does nothing on a dead guardian; resurrection must revive first.
			if (target_g.is_dead()) { return; }
			// Example: israte with maxhp 350 and value 10 gives 35. Any result of 0 or less is
			// raised to 1.
			if (israte) { healvalue = target_g.maxhp * healvalue / 100; }
			if (healvalue <= 0) { healvalue = 1; }

			var nohpincereasing = target_g.is_infected_prevent_hp_heal();
			// Infection 402 blocks the heal and shows the blocking ability instead, unless force
			// is set.
			if (nohpincereasing && !force)
			{
				// AB<DARKEN DARK>
				target_g.infect_indicate_prevent_hp();
				return;
			}
			if (TL_hit)
			{
				((OAnyGuardian)(target_g)).__timeline.builder(target_g,
					CDXstorytype.ABILITY_HIT,0).Append();
			}
			// The heal entry uses healvalue after hp_up, which receives it by ref and may change
			// it.
			target_g.hp_up(ref healvalue);
			if (TL_heal)
			{
				((OAnyGuardian)(target_g)).__timeline.builder(target_g
					, CDXstorytype.HEAL , healvalue
					, null, new JALRARENTimeLine.detail {
						is_critical = critical_raise
					}).Append();
			}
		}
		// 死亡を治す内容になるだろう
		internal static void resurrection(this IAnyGuardian self)
		{
			self.revive();
			// Heals exactly the missing HP; at full HP the amount is 0, and healproc raises it to
			// 1.
			var rate = self.maxhp - self.hp;
			self.healproc(rate, false, false, false, true, false);
		}
		// 穿つ攻撃を処理する
		internal static void piercing_attack(this IAnyGuardian target_g, Datapool.Staticdata.Ability sdata)
		{
			// Scales with max HP. Example: maxhp 1000 with effect 15 deals 150. There is no
			// minimum, so the result can be 0.
			var damage = target_g.maxhp * sdata.effect[0] / 100;
			target_g.damagetaking(ref damage, false);
			((OAnyGuardian)(target_g)).__timeline.builder(target_g
				, CDXstorytype.DAMAGE , damage
				, null,new JALRARENTimeLine.detail {
					damage = damage,
					is_avoid = false,
					is_critical = false,
					chain_count = 0
				}).Append();
		}
		internal static void equality_damage(this IAnyGuardian target_g, Datapool.Staticdata.Ability sdata)
		{
			// Scales with current HP, with a floor of 1. Example: hp 50 with effect 1 gives 0,
			// which becomes 1.
			var damage = target_g.hp * sdata.effect[0] / 100;
			if (damage <= 1) { damage = 1; }
			target_g.damagetaking(ref damage, false);
			((OAnyGuardian)(target_g)).__timeline.builder(target_g
				, CDXstorytype.DAMAGE , damage
				, null,new JALRARENTimeLine.detail {
					damage = damage,
					is_avoid = false,
					is_critical = false,
					chain_count = 0
				}).Append();
		}
		// 現在がHP減少系スキル感染しており、DARKENによってHP回復が失敗一方であるか
		// self is in the state 402 by DARKEN such that reject to recover HPs
		internal static bool is_infected_prevent_hp_heal(this IAnyGuardian self)
		{
			// Key 402 in infect is the HP-heal block that healproc checks.
			return self.infect.ContainsKey(402);
		}
		/// <summary>
		/// Reads infect[402], so call it only after is_infected_prevent_hp_heal has returned true.
		/// </summary>
		internal static void infect_indicate_prevent_hp(this IAnyGuardian self)
		{
			((OAnyGuardian)(self)).__timeline.builder(self,
				CDXstorytype.ABILITY_DIFFERED,0
				, self.infect[402].ability)
				.Append();
		}
	}
}
