/*
 * Runs one battle turn, or one half of it, as a queue of task objects that are taken from the
 * front one at a time while everything that happens is written to self.__timeline. attackAction
 * builds the queue for the requested halves. Tasks that implement ISequenceModifier receive the
 * queue and can add follow-ups, either directly behind themselves (insertfirst) or just before the
 * next IBattleTaskSplitter (append). The __TL_reviewer subclasses scan the timeline entries since
 * their own bookmark for deaths, drops, boss-clear rules, anger and final blows, and abort
 * exceptions prune the queue down to closures and status upkeep. The half-end and turn-change
 * helpers move self.gamedata.gamestates between HALF_1_PLAYER and HALF_2_ENEMY, advance waves and
 * turns, rotate the acting player and write the prompt entry that can also fix a win, a loss or a
 * next-wave state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using jalraren.battle.v20150427;

namespace jalraren.battle.v20150427
{
    public static partial class battlesequenceimpl
    {
        /// <summary>
        /// Priority order of the statuses that stop a guardian from acting. has_any_prevented
        /// reports the ones present in this order, and callers act only on the first, so
        /// REVERSE_DARK beats ASLEEP, which beats AB_PARALIZE, which beats AB_CONFUSE; a guardian
        /// both paralysed and confused is handled as paralysed.
        /// </summary>
        internal static int[] __prevent_order_ability_proc = new int[] {
            (int)CONSTPARAM.ENUM_ability_proc.REVERSE_DARK
        ,   (int)CONSTPARAM.ENUM_ability_proc.ASLEEP
        ,   (int)CONSTPARAM.ENUM_ability_proc.AB_PARALIZE
        ,   (int)CONSTPARAM.ENUM_ability_proc.AB_CONFUSE
        };

        ///--------------------------------------------------------------------------------
        ///	DSLいらずで書けるかなーということで書いてみた。
        #region v20150427    
        internal class changeActionId : IBattletasks, IBattleClosure
        {
            /// <summary>
            /// Starts a new action id (flag false) so that entries logged by the following tasks
            /// group apart from the previous ones; as an IBattleClosure it still runs after an
            /// abort has pruned the queue.
            /// </summary>
            public void Invoke(BattleCorePP self, List<IBattletasks> a)
            {
                self.__timeline.next_action_id(false);
            }
            public override string ToString()
            {
                return GetType().Name;
            }
        }
        /// <summary>
        /// Closes the item drops logged so far with a single ITEM_DROP_END entry, appended only
        /// when peekData holds at least one ITEM_DROP, after first moving to a new action id.
        /// </summary>
        internal class insert_item_drop_end : IBattletasks, IBattleClosure
        {
            public void Invoke(BattleCorePP self, List<IBattletasks> queue)
            {
                self.__timeline.next_action_id(false);

                if (self.__timeline.peekData().Any(o => o.does == CDXstorytype.ITEM_DROP))
                {
                    self.__timeline.builder(CDXstorytype.ITEM_DROP_END).Append();
                }
            }
        }
        /// <summary>
        /// Queues only the player half; the ability and target ids go unchanged to the
        /// player1dispatcher that attackAction builds.
        /// </summary>
        public static void actionPlayerHalf(this BattleCorePP self, int player_uses_ability, int whatenemy = -1, int whatfriend = -1)
        {
            self.attackAction(player_uses_ability, whatenemy, whatfriend, true, false);
        }
        /// <summary>
        /// Queues only the enemy half; every id is -1 because enemy actions take their ability and
        /// target from each enemy's routine.
        /// </summary>
        public static void actionEnemyHalf(this BattleCorePP self)
        {
            self.attackAction(-1, -1, -1, false, true);
        }
        /// <summary>
        /// Builds the queue for the requested halves, runs it to empty and closes the turn log.
        /// Calling the enemy half alone while the state is still HALF_1_PLAYER, or the player half
        /// alone in HALF_2_ENEMY, throws before anything is logged.
        /// </summary>
        public static void attackAction(this BattleCorePP self, int player_uses_ability, int whatenemy = -1, int whatfriend = -1, bool first_half = true, bool second_half = true)
        {
            // 勝敗決着がついている場合は、ほとんどのタスクが処理から除外される。
            // タイムラインログの記録はそのまま動作する。

            bool result_fixed = false;
            {
                // Once the state is PLAYER_WIN or PLAYER_LOSE, result_fixed keeps out every action
                // task; only the timeline markers, finalattacker and the half-end or turn-change
                // tasks are still queued. Any other state passes without a check.
                switch (self.gamedata.gamestates)
                {
                    case gamephasing.PLAYER_WIN:
                    case gamephasing.PLAYER_LOSE:
                        result_fixed = true;
                        break;
                    case gamephasing.HALF_1_PLAYER:
                        if (!first_half) { throw new AlreadyPlayerHalf(); }
                        break;
                    case gamephasing.HALF_2_ENEMY:
                        if (!second_half) { throw new AlreadyEnemyHalf(); }
                        break;
                }
            }

            // The timeline must be started and the turn log initialised before any task appends
            // entries.
            self.StartTimeLine();
            List<IBattletasks> queue = new List<IBattletasks>();
            self.initialCurrentTurnLog();
            // Every takeitems entry gets a fresh empty dropping_items list, so the drops recorded
            // by this call start from nothing.
            foreach (var o in self.gamedata.takeitems)
            {
                o.Value.dropping_items = new List<_UU_dropItems>();
            }

            // Player half order: status decay for both teams, a new action id, the player action,
            // a new action id, the anger review, the drop-end marker and the player team's turn
            // passives. finalattacker and halfend are queued even when the result is fixed.
            if (first_half)
            {
                self.__timeline.builder(CDXstorytype.TURN_START).Append();
                if (!result_fixed)
                {
                    queue.Add(new teamabilitydecay(self.gamedata.player));
                    queue.Add(new teamabilitydecay(self.gamedata.enemy));
                    queue.Add(new changeActionId());
                    // The actor is gamedata.currentplayer, which the previous turn change chose in
                    // AdaptiveFocusingNextPlayerProc.
                    queue.Add(new player1dispatcher
                    {
                        ability_id = player_uses_ability,
                        who = self.gamedata.currentplayer,
                        enemy_target = whatenemy,
                        friend_target = whatfriend,
                    });
                    queue.Add(new changeActionId());
                    queue.Add(new angry_only());
                    queue.Add(new insert_item_drop_end());
                    queue.Add(new passiveability_cause_turn { team = self.gamedata.player });
                }
                queue.Add(new finalattacker());
                // halfend logs HALF_END and switches the state to HALF_2_ENEMY, so when both
                // halves are requested, the enemy half's tasks run later in the same loop under
                // the new state.
                queue.Add(new halfend());
            }
            if (second_half)
            {
                self.__timeline.builder(CDXstorytype.HALF_RESUME).Append();
                if (!result_fixed)
                {
                    queue.Add(new enemyteam_beforehead());
                    // One dispatcher per non-null enemy slot, in slot order. Each one that fires
                    // inserts its enemy1action right behind itself, so that enemy acts before the
                    // next slot's dispatcher runs.
                    foreach (var o in self.gamedata.enemy.g)
                    {
                        if (o != null) { queue.Add(new enemy1dispatcher(o)); }
                    }
                    queue.Add(new changeActionId());
                    queue.Add(new angry_only());
                    queue.Add(new insert_item_drop_end());
                    queue.Add(new changeActionId());
                    queue.Add(new enemyteam_think());
                    queue.Add(new passiveability_cause_turn { team = self.gamedata.enemy });
                    // Expiry runs for the enemy team and then the player team, after the enemy
                    // passives have fired.
                    queue.Add(new teamabilityexpire(self.gamedata.enemy));
                    queue.Add(new teamabilityexpire(self.gamedata.player));
                }
                queue.Add(new finalattacker());
                // nextturnpromptimpl runs TurnChangeProc; mark_turnend, which comes after it,
                // writes TURN_END only if the turn change left the state at HALF_1_PLAYER.
                queue.Add(new nextturnpromptimpl());
                queue.Add(new mark_turnend());
            }

            // The running task stays at queue[0] and is removed only after it returns normally.
            // ArgumentException and notEnergyHave are rethrown and leave the method before
            // completionCurrentTurnLog is reached.
            while (queue.Count > 0)
            {
                IBattletasks task = queue[0];
                try
                {
                    // A non-closure task is refused once both teams have zero lives. Because the
                    // throw happens inside the try, the PendingTaskFullAborting handler below
                    // catches it.
                    if (!(task is IBattleClosure))
                    {
                        if (self.gamedata.player.lives == 0 && self.gamedata.enemy.lives == 0)
                        {
                            throw new PendingTaskFullAborting();
                        }
                    }

                    // Only ISequenceModifier tasks receive the queue; all others get null and must
                    // not use it.
                    task.Invoke(self, task is ISequenceModifier ? queue : null);
                    // Follow-ups may only be added behind the running task (insertfirst uses index
                    // 1, append inserts after the front). If queue[0] is no longer this task, the
                    // removal below would drop the wrong entry, so the loop raises tinyError
                    // instead.
                    if (task != queue[0])
                    {
                        throw new tinyError("タイムライン処理異常");
                    }
                    queue.RemoveAt(0);
                }
                catch (System.ArgumentException e) { throw e; }
                catch (notEnergyHave e) { throw e; }
                catch (PendingTaskAborting)
                {
                    // Raised by enemy1action when the player team has no lives. That task is not a
                    // closure, so RemoveAll already takes it out, which is why there is no
                    // RemoveAt here. The four inserts leave the front as decay player, decay
                    // enemy, expire player, expire enemy; the remaining closures follow, and the
                    // turn change comes last.
                    self.__timeline.NOTICE_WARNING("プレイヤーが全滅したため以降の戦闘をスキップします");
                    queue.RemoveAll(yy => !(yy is IBattleClosure || yy is teamabilitydecay || yy is teamabilityexpire));
                    queue.Insert(0, new teamabilityexpire(self.gamedata.enemy));
                    queue.Insert(0, new teamabilityexpire(self.gamedata.player));
                    queue.Insert(0, new teamabilitydecay(self.gamedata.enemy));
                    queue.Insert(0, new teamabilitydecay(self.gamedata.player));
                    queue.Add(new nextturnpromptimpl());
                }
                catch (PendingTaskAbortingCauseWin)
                {
                    // Raised through a reviewer's defeatcheckproc; every task shown that can raise
                    // it is a non-closure and is pruned. After the same upkeep, finalattacker
                    // checks for a final-blow voice, megacrash kills the remaining non-boss
                    // enemies and the turn change runs last.
                    self.__timeline.NOTICE_WARNING("敵が全滅したため以降の戦闘をスキップします");
                    queue.RemoveAll(yy => !(yy is IBattleClosure || yy is teamabilitydecay || yy is teamabilityexpire));
                    queue.Insert(0, new teamabilityexpire(self.gamedata.enemy));
                    queue.Insert(0, new teamabilityexpire(self.gamedata.player));
                    queue.Insert(0, new teamabilitydecay(self.gamedata.enemy));
                    queue.Insert(0, new teamabilitydecay(self.gamedata.player));
                    queue.Add(new finalattacker());
                    queue.Add(new megacrash { team = self.gamedata.enemy });
                    queue.Add(new nextturnpromptimpl());
                }
                catch (PendingTaskFullAborting)
                {
                    // Both teams are wiped, so nothing runs except the turn change, whose prompt
                    // still records the outcome.
                    queue.Clear();
                    queue.Add(new nextturnpromptimpl());
                }
                catch (Exception e)
                {
                    // Any other failure is written to the debug log with its message and stack
                    // trace, the front entry is dropped, and the turn goes on with the next task.
                    string pmg = e.Message + "\t\r\n" + e.StackTrace;
                    BattleCorePP.debuglogging(new object[] { "********\r\n\t" + pmg });
                    queue.RemoveAt(0);
                    continue;
                }
            }
            // Reached only when the queue has drained.
            self.completionCurrentTurnLog();
        }
        /// <summary>
        /// Holds the team given at construction. As a closure it survives abort pruning, and the
        /// both-wiped check does not stop it.
        /// </summary>
        internal class teamabilitydecay : IBattletasks, IBattleClosure
        {
            public teamabilitydecay(AnyTeam who) { _team = who; }
            protected AnyTeam _team;
            public void Invoke(BattleCorePP self, List<IBattletasks> a)
            {
                // 本来はターン開始時点で効果が切れます。
                // 開始時点とプレイヤーとコンピューターの間にバフはかからないので、このタイミングでよい
                abilitymisc.EnchantDecay(_team);
            }
        }
        /// <summary>
        /// Same shape as teamabilitydecay but calls EnchantExpire; attackAction queues it at the
        /// end of the enemy half, after the turn passives.
        /// </summary>
        internal class teamabilityexpire : IBattletasks, IBattleClosure
        {
            public teamabilityexpire(AnyTeam who) { _team = who; }
            protected AnyTeam _team;
            public void Invoke(BattleCorePP self, List<IBattletasks> a)
            {
                // ここで一部状態も消失する
                abilitymisc.EnchantExpire(_team);
            }
        }
        /// <summary>
        /// Base for tasks that review the timeline entries logged since their own bookmark marker.
        /// Being an IBattleTaskSplitter, a reviewer marks the point before which append inserts
        /// follow-ups, so queued reviewers run after the effects that actions add.
        /// </summary>
        internal abstract class __TL_reviewer : IBattletasks, IBattleTaskSplitter, ISequenceModifier
        {
            internal readonly long __tracker = DateTime.Now.Ticks;
            public abstract void Invoke(BattleCorePP self, List<IBattletasks> tasks);
            /// <summary>
            /// Shared flow: read the pending timeline entries, narrow them to the part after the
            /// marker, run procselect on them and then append the marker. The next review of the
            /// same kind therefore starts from this point.
            /// </summary>
            protected void Invoke
                (BattleCorePP self
                , List<IBattletasks> tasks, CDXstorytype marker)
            {
                List<JALRARENTimeLine> checkregion = null;
                // なにもアビリティが発動していないなら、どうでもよい
                if (self.__timeline.peekData() == null) { return; }

                // The entries are copied into a list before they are checked and cropped.
                checkregion = self.__timeline.peekData().ToList<JALRARENTimeLine>();

                // 今回なにも変化がないなら、どうでもよい
                if (checkregion.Count() == 0) { return; }
                // プレイヤーモードなのにアビリティを使用していないなら、どうでもよい
                if (checkregion.Last().does == marker) { return; }
                // 範囲内にアビリティが使用されていないなら、どうでもよいことにする
                checkregion = storylogmisc.cropFromMarker(checkregion, marker);
                // If cropping leaves nothing, the method returns without appending a marker.
                if (checkregion.Count() == 0) { return; }
                // On PendingTaskAbortingCauseWin the marker is still appended before the rethrow,
                // so a later review of this kind does not rescan the same deaths. Any other
                // exception from procselect is swallowed, and the marker is appended as usual.
                try
                {
                    this.procselect(self, checkregion, tasks);
                }
                catch (PendingTaskAbortingCauseWin) { self.__timeline.builder(marker).Append(); throw; }
                catch (Exception) { ;}
                self.__timeline.builder(marker).Append();
            }
            /// <summary>
            /// Default order: drops and experience are booked before the boss-clear check can
            /// abort, and anger is evaluated last.
            /// </summary>
            protected virtual void procselect(BattleCorePP self, List<JALRARENTimeLine> checkregion, List<IBattletasks> tasks)
            {
                this.deathdropproc(self, checkregion, tasks);
                this.defeatcheckproc(self);
                this.angryproc(self, checkregion);
            }
            protected void deathdropproc
                (BattleCorePP self
                , List<JALRARENTimeLine> checkregion, List<IBattletasks> tasks)
            {
                // Only enemy-side DEATH or DEATH_BOSS entries are taken.
                IEnumerable<JALRARENTimeLine> dying_enemy_list = checkregion.Where(o =>
                    (o.side == CDXsidecode.ENEMY) && (o.does == CDXstorytype.DEATH || o.does == CDXstorytype.DEATH_BOSS)
                    );
                if (dying_enemy_list.Count() == 0) { return; }
                foreach (var enemy in dying_enemy_list)
                {
                    if (enemy.side == CDXsidecode.ENEMY)
                    {
                        CDXdropitem[] droped = null;
                        // Drops are decided and quest item dropping is processed before the wave
                        // bookkeeping for the same enemy.
                        impl_alpha1.determineDrops(self, enemy.who, out droped);
                        impl_alpha1.proc_quest_item_dropping(self, enemy.who, self.gamedata.enemy[enemy.who]);

                        EnemyGuardian eg = self.gamedata.enemy[enemy.who] as EnemyGuardian;
                        battlesysteminit_waves_meta_t wm = self.gamedata.current_wave_meta();
                        // An entry of 1 is switched to -1, so eg.data_id is added to
                        // defeated_enemy_id at most once while that entry stays -1.
                        if (wm.f[0][eg.order] == 1)
                        {
                            // 倒し判定
                            wm.f[0][eg.order] = -1;
                            self.gamedata.defeated_enemy_id.Add(eg.data_id);
                        }
                        // Experience is added for every death entry whatever that entry held; with
                        // ex[eg.order] = 120, guardian_get_exp rises by 120.
                        int expobtain = wm.ex[eg.order];
                        self.gamedata.guardian_get_exp += expobtain;

                        // Each drop is logged as an ITEM_DROP entry under the dying enemy, with
                        // the drop id and item details; insert_item_drop_end later closes them
                        // with one ITEM_DROP_END.
                        if (droped != null)
                        {
                            foreach (var o in droped)
                            {
                                self.__timeline.builder(self.gamedata.enemy[enemy.who], CDXstorytype.ITEM_DROP, o.drop_id
                                , null, new JALRARENTimeLine.detail()
                                {
                                    item_id = o.item_id,
                                    item_num = o.item_num,
                                    item_type = o.item_type,
                                    rarity = o.rarity,
                                }).Append();
                            }
                        }

                        // A boss death entry gets opt.next = 0 in the last wave and 1 otherwise.
                        // NextTurnProc may overwrite it after carrying overkill into later waves.
                        if (enemy.does == CDXstorytype.DEATH_BOSS)
                        {
                            enemy.opt.next = self.is_current_in_lastwave() ? 0 : 1;
                        }
                    }
                    else
                    {
                        tasks.append(new maybe_revive(self.gamedata.player[enemy.who]));
                    }
                }
            }
            /// <summary>
            /// The check applies only under the two boss clear rules. There, no live boss aborts
            /// the turn as a win even while other enemies live, and attackAction's handler then
            /// queues megacrash for those enemies.
            /// </summary>
            protected void defeatcheckproc(BattleCorePP self)
            {
                var sr = self.getCurrentWaveClearRule();
                if (sr == clear_rule_e.CLEAR_RULE_BOSSABORT || sr == clear_rule_e.CLEAR_RULE_BOSSONLY)
                {
                    if (!self.gamedata.enemy.is_bosslive()) { throw new PendingTaskAbortingCauseWin(); }
                }
            }
            /// <summary>
            /// Every enemy guardian gets tryAngry with the reviewed entries as an array.
            /// </summary>
            protected void angryproc(BattleCorePP self, List<JALRARENTimeLine> checkregion)
            {
                foreach (var p in PP_targettingmisc.enumAllGuardians(self.gamedata.enemy))
                {
                    enemythinking.tryAngry(p as EnemyGuardian, checkregion.ToArray());
                }
            }
        }
        /// <summary>
        /// Not queued by attackAction; action tasks call it through abilityattack's callback, and
        /// launch_differed_effects calls it directly. Its own marker keeps its region separate from
        /// those of angry_only and finalattacker.
        /// </summary>
        internal class drop_only : __TL_reviewer
        {
            public override void Invoke(BattleCorePP self, List<IBattletasks> tasks)
            {
                this.Invoke(self, tasks, CDXstorytype.BOOKMARK_DEATHDROPCHECKED);
            }
            protected override void procselect(BattleCorePP self, List<JALRARENTimeLine> checkregion, List<IBattletasks> tasks)
            {
                this.deathdropproc(self, checkregion, tasks);
                this.defeatcheckproc(self);
            }
        }
        /// <summary>
        /// Skips deathdropproc; deaths caused inside actions have already been booked by drop_only
        /// under its own marker.
        /// </summary>
        internal class angry_only : __TL_reviewer
        {
            public override void Invoke(BattleCorePP self, List<IBattletasks> tasks)
            {
                this.Invoke(self, tasks, CDXstorytype.BOOKMARK_ANGRYCHECKED);
            }
            protected override void procselect(BattleCorePP self, List<JALRARENTimeLine> checkregion, List<IBattletasks> tasks)
            {
                this.defeatcheckproc(self);
                this.angryproc(self, checkregion);
            }
        }
        /// <summary>
        /// Adds a final-blow voice when the ability that caused the last death in the region also
        /// finished the enemy team.
        /// </summary>
        internal class finalattacker : __TL_reviewer
        {
            public override void Invoke(BattleCorePP self, List<IBattletasks> tasks)
            {
                this.Invoke(self, tasks, CDXstorytype.BOOKMARK_FINALATK);
            }
            protected override void procselect(BattleCorePP self, List<JALRARENTimeLine> checkregion, List<IBattletasks> tasks)
            {
                // 死亡がない場合すぐに戻る
                if (!checkregion.Any(o => o.does == CDXstorytype.DEATH || o.does == CDXstorytype.DEATH_BOSS)) { return; }
                // 敵が生き残っている場合も戻る
                if (self.gamedata.enemy.lives > 0) { return; }
                JALRARENTimeLine use_ability = null;
                JALRARENTimeLine dying_guardi = null;
                // The loop keeps the last ABILITY_USE and the last death entry in the region,
                // since each later match overwrites the earlier one.
                foreach (var o in checkregion)
                {
                    if (o.does == CDXstorytype.ABILITY_USE)
                    {
                        use_ability = o;
                    }
                    if (o.does == CDXstorytype.DEATH || o.does == CDXstorytype.DEATH_BOSS)
                    {
                        dying_guardi = o;
                    }
                }

                if (use_ability == null || dying_guardi == null)
                {
                    return;
                }

                // Example: ABILITY_USE with ability_id 7 by player slot 2, then DEATH carrying
                // ability_id 7, gives VOICE_FINALATK for player slot 2; if the DEATH carried
                // another id, such as one from a passive, nothing is logged.
                if (use_ability.ability_id == dying_guardi.ability_id)
                {
                    self.__timeline.builder(self.gamedata.player[use_ability.who], CDXstorytype.VOICE_FINALATK).Append();
                }
            }
        }
        /// <summary>
        /// Queued through append after each action so the actor's follow-up effects run at the
        /// splitter point: a new action id (flag true), then poison, passives for this guardian,
        /// and a drop_only review with the queue, so poison deaths are booked too.
        /// </summary>
        internal class launch_differed_effects : IBattletasks, ISequenceModifier
        {
            public launch_differed_effects(IAnyGuardian who) { _who = who; }
            protected IAnyGuardian _who;
            public void Invoke(BattleCorePP self, List<IBattletasks> queue)
            {
                self.__timeline.next_action_id(true);
                self.PP_raisepoisononly(_who);
                ability_triggers.launch_passive_abilities_as(_who, false, false, true, false, false);
                new drop_only().Invoke(self, queue);
            }
            public override string ToString()
            {
                return string.Format("{0}@{1}:poisonness", storylogmisc.as_sidecode(_who), _who.order);
            }
        }
        /// <summary>
        /// A closure, so a revive check that is already queued survives abort pruning.
        /// </summary>
        internal class maybe_revive : IBattletasks, IBattleClosure
        {
            public maybe_revive(IAnyGuardian who) { _who = who; }
            public IAnyGuardian _who;
            public void Invoke(BattleCorePP self, List<IBattletasks> a)
            {
                revivepassive.reinforce_maybe_revive(this._who);
            }
            public override string ToString()
            {
                return string.Format("{0}@{1}:maybe_revive", storylogmisc.as_sidecode(_who), _who.order);
            }
        }
        #endregion

        ///--------------------------------------------------------------------------------
        /// プレイヤーの１の人が行動
        #region v20150415
        internal class player1dispatcher : IBattletasks, ISequenceModifier
        {
            /// <summary>
            /// ability_id may be replaced during Invoke; -1 and -2 are passed to abilityattack when
            /// timer paralysis or timer confusion is present.
            /// </summary>
            public int ability_id;
            public int who;
            public int enemy_target;
            public int friend_target;
            public override string ToString()
            {
                return string.Format("PLAYER@" + who + "=>?");
            }
            public void Invoke(BattleCorePP self, List<IBattletasks> queue)
            {
                // A dead actor only gets a warning: no attack and no launch_differed_effects.
                if (self.gamedata.player[who].is_dead())
                { self.__timeline.NOTICE_WARNING("行動予定者が死んでいたので攻撃中止しました", self.gamedata.player.g[who]); return; }

                // プレイヤーガーディアン能力開放
                var f = self.gamedata.player.g[this.who];
                // Awakening runs first and may replace ability_id through ref.
                awakemisc1.perform_Awaken(f, ref ability_id);

                IAnyGuardian guard = self.gamedata.player[this.who];
                // TIMER_PARALIZE is the hidden entry that UpdateCurrentPlayerBeforeProc adds at
                // the prompt; it logs ABILITY_DIFFERED with the paralysing ability and sets -1.
                if (guard.infect.ContainsKey((int)CONSTPARAM.ENUM_ability_proc.TIMER_PARALIZE))
                {
                    self.__timeline.builder(guard, CDXstorytype.ABILITY_DIFFERED, 0
                    , guard.infect[(int)CONSTPARAM.ENUM_ability_proc.TIMER_PARALIZE].ability)
                    .Append();
                    ability_id = -1;
                }
                // Checked after paralysis, so a player carrying both timers logs two
                // ABILITY_DIFFERED entries and ends with -2.
                if (guard.infect.ContainsKey((int)CONSTPARAM.ENUM_ability_proc.TIMER_CONFUSE))
                {
                    self.__timeline.builder(guard, CDXstorytype.ABILITY_DIFFERED, 0
                    , guard.infect[(int)CONSTPARAM.ENUM_ability_proc.TIMER_CONFUSE].ability)
                    .Append();
                    ability_id = -2;
                }

                // Deaths caused during the attack are booked through the drop_only callback while
                // the queue is still at hand.
                abilityattackimpl.abilityattack
                (self, ability_id
                , self.gamedata.player, this.who
                , self.gamedata.enemy, this.friend_target, this.enemy_target
                , () => new drop_only().Invoke(self, queue)
                );

                // In the player half the queue is [this, changeActionId, angry_only, ...]; the
                // first splitter is angry_only at index 2, so the effects land between
                // changeActionId and angry_only.
                queue.append(new launch_differed_effects(self.gamedata.player[this.who]));
            }
        }
        internal class halfend : IBattletasks
        {
            /// <summary>
            /// HALF_END is logged before the state changes, because SafeHalfEndTLProc writes only
            /// under HALF_1_PLAYER and would skip it if the switch to HALF_2_ENEMY came first.
            /// </summary>
            public void Invoke(BattleCorePP self, List<IBattletasks> a) { battlesequenceimpl.SafeHalfEndTLProc(self); self.EnemyPhaseEndProc(); }
            public override string ToString() { return string.Format("%%%%%%%"); }
        }
        internal class mark_turnend : IBattletasks, IBattleClosure
        {
            public void Invoke(BattleCorePP self, List<IBattletasks> a)
            {
                // After TurnChangeProc this holds unless PromptTLProc set a win, loss or next-wave
                // state, in which case no TURN_END is written.
                if (self.gamedata.gamestates == gamephasing.HALF_1_PLAYER)
                {
                    self.__timeline.builder(CDXstorytype.TURN_END).Append();
                }
            }
            public override string ToString() { return string.Format("%%%%%%%"); }
        }
        #endregion
        ///--------------------------------------------------------------------------------        

        ///--------------------------------------------------------------------------------        
        /// 敵の１の人が行動
        #region v20150415
        internal class enemyteam_beforehead : IBattletasks
        {
            /// <summary>
            /// Every live enemy's countdown is set to beforehead - 1 at the start of the enemy
            /// half; enemy1dispatcher acts once beforehead is 0 or less.
            /// </summary>
            public void Invoke(BattleCorePP self, List<IBattletasks> queue)
            {
                foreach (var entity in PP_targettingmisc.enumAllGuardians(self.gamedata.enemy))
                {
                    if (entity.is_live())
                    {
                        (entity as EnemyGuardian).mod_beforehead = (entity as EnemyGuardian).beforehead - 1;
                    }
                }
            }
        }
        /// <summary>
        /// Decides whether one enemy acts this half. A dead enemy or a countdown above zero leaves
        /// the queue unchanged.
        /// </summary>
        internal class enemy1dispatcher : IBattletasks, ISequenceModifier
        {
            public enemy1dispatcher(IAnyGuardian who) { _who = who as EnemyGuardian; }
            protected EnemyGuardian _who;
            public override string ToString()
            {
                return string.Format("ENEMY@" + this._who.order + ":" + this._who.beforehead);
            }
            public void Invoke(BattleCorePP self, List<IBattletasks> queue)
            {
                if (_who.is_dead()) { return; }

                if (_who.beforehead <= 0)
                {
                    // Passives for this enemy fire before its action is queued.
                    ability_triggers.launch_passive_abilities_as(_who, false, false, false, true, false);

                    // insertfirst puts the action at index 1, directly behind this dispatcher, so
                    // it runs before the next enemy's dispatcher. Both target fields take the
                    // routine's single target.
                    queue.insertfirst(new enemy1action
                    {
                        ability_id = _who.routine.nextability,
                        who = _who.order,
                        enemy_target = _who.routine.target,
                        friend_target = _who.routine.target,
                    });
                }
            }
        }
        /// <summary>
        /// Carries out one enemy's chosen ability against the player team, replacing targets that
        /// are missing or dead.
        /// </summary>
        internal class enemy1action : IBattletasks, ISequenceModifier
        {
            public int ability_id;
            public int who;
            public int enemy_target;
            public int friend_target;
            public override string ToString()
            {
                return string.Format("ENEMY@{0} {1} {2}?{3}?", who, ability_id, enemy_target, friend_target);
            }
            public void Invoke(BattleCorePP self, List<IBattletasks> queue)
            {
                // A player team with no lives raises the abort that attackAction turns into status
                // upkeep plus a turn change.
                if (self.gamedata.player.lives == 0) { throw new PendingTaskAborting(); }
                if (self.gamedata.enemy[who].is_dead())
                { self.__timeline.NOTICE_WARNING("自分が死んでるため攻撃中止", self.gamedata.enemy[who]); return; }
                // A negative or dead player target is replaced by a random live player slot; a
                // negative friend target is replaced by a random live enemy.
                if (this.enemy_target < 0 || self.gamedata.player[this.enemy_target].is_dead())
                {
                    enemy_target = self.gamedata.player.getRandomSelectLiveGuardian();
                }
                if (this.friend_target < 0)
                {
                    friend_target = self.gamedata.enemy.getRandomSelectLiveGuardian();
                }
                // A still-negative target after the reroll means no live player was found, so the
                // enemy does nothing.
                if (this.enemy_target < 0) { return; }
                if (this.ability_id < 0)
                {
                    self.__timeline.NOTICE_ERROR("アビリティ選択無効", self.gamedata.enemy[who]);
                    return;
                }


                IAnyGuardian guard = self.gamedata.enemy[this.who];
                // Only the highest-priority preventing status is switched on.
                var itr = has_any_prevented(guard);
                // REVERSE_DARK and AB_NONE have no case, so the ability goes ahead as chosen.
                // AB_PARALIZE sets -1 and AB_CONFUSE sets -2 after logging ABILITY_DIFFERED.
                switch (itr.Length > 0 ? itr[0] : CONSTPARAM.ENUM_ability_proc.AB_NONE)
                {
                    case CONSTPARAM.ENUM_ability_proc.AB_PARALIZE:
                        {
                            self.__timeline.builder(guard, CDXstorytype.ABILITY_DIFFERED, 0
                            , guard.infect[(int)CONSTPARAM.ENUM_ability_proc.AB_PARALIZE].ability).Append();
                            this.ability_id = -1;
                        }
                        break;
                    case CONSTPARAM.ENUM_ability_proc.AB_CONFUSE:
                        {
                            self.__timeline.builder(guard, CDXstorytype.ABILITY_DIFFERED, 0
                            , guard.infect[(int)global::CONSTPARAM.ENUM_ability_proc.AB_CONFUSE].ability).Append();
                            this.ability_id = -2;
                        }
                        break;
                    // ASLEEP logs ABILITY_DIFFERED but leaves ability_id as chosen.
                    case CONSTPARAM.ENUM_ability_proc.ASLEEP:
                        {
                            self.__timeline.builder(guard, CDXstorytype.ABILITY_DIFFERED, 0
                            , guard.infect[(int)global::CONSTPARAM.ENUM_ability_proc.ASLEEP].ability).Append();
                        }
                        break;
                }
                abilityattackimpl.abilityattack
                (self, this.ability_id
                , self.gamedata.enemy, this.who
                , self.gamedata.player, this.friend_target, this.enemy_target
                , () => new drop_only().Invoke(self, queue)
                );
                // In the enemy half the first splitter is the angry_only after the dispatchers, so
                // every enemy's follow-up effects run after all remaining dispatchers and the
                // changeActionId before it.
                queue.append(new launch_differed_effects(self.gamedata.enemy[this.who]));
            }
        }
        /// <summary>
        /// Only live enemies whose countdown has reached zero pick a new routine, after all enemy
        /// actions and follow-ups have run.
        /// </summary>
        internal class enemyteam_think : IBattletasks, IBattleClosure
        {
            public void Invoke(BattleCorePP self, List<IBattletasks> queue)
            {
                foreach (var entity in PP_targettingmisc.enumAllGuardians(self.gamedata.enemy))
                {
                    if (!entity.is_live()) { continue; }
                    if ((entity as EnemyGuardian).beforehead <= 0)
                    {
                        enemythinking.rethinking(entity as EnemyGuardian);
                    }
                }
            }
        }
        /// <summary>
        /// Every live guardian of the team with is_boss == 0 gets hp set to 0 and a DEATH entry;
        /// each entry is cast to EnemyGuardian, so the team must hold enemies.
        /// </summary>
        internal class megacrash : IBattletasks, IBattleClosure
        {
            public AnyTeam team;
            public void Invoke(BattleCorePP self, List<IBattletasks> a)
            {
                foreach (var entity in PP_targettingmisc.enumAllGuardians(team))
                {
                    if ((entity as EnemyGuardian).is_boss == 0 && entity.is_live())
                    {
                        entity.mod_hp = 0;
                        self.__timeline.builder(entity, CDXstorytype.DEATH, 0
                        ).Append();
                    }
                }
            }
        }
        /// <summary>
        /// Fires the turn-timed passives for every guardian of the given team.
        /// </summary>
        internal class passiveability_cause_turn : IBattletasks, IBattleClosure
        {
            public AnyTeam team;
            public void Invoke(BattleCorePP self, List<IBattletasks> queue)
            {
                foreach (var entity in PP_targettingmisc.enumAllGuardians(team))
                {
                    ability_triggers.launch_passive_abilities_as(entity, false, true, false, false, false);
                }
            }
        }
        /// <summary>
        /// Not a closure, so abort pruning removes a queued copy, and each abort handler appends a
        /// fresh one at the end.
        /// </summary>
        internal class nextturnpromptimpl : IBattletasks
        {
            public void Invoke(BattleCorePP self, List<IBattletasks> a)
            {
                battlesequenceimpl.TurnChangeProc(self);
            }
        }
        #endregion
        ///--------------------------------------------------------------------------------

        ///--------------------------------------------------------------------------------
        /// プロセスのためのインパル
        #region プロセスのためのインパル

        internal static void HalfEndTLProc(this BattleCorePP self)
        {
            // The HALF_END entry is tied to the player team.
            self.__timeline.builder(self.gamedata.player, CDXstorytype.HALF_END).Append();
        }

        internal static void SafeHalfEndTLProc(this BattleCorePP self)
        {
            if (self.gamedata.gamestates == gamephasing.HALF_1_PLAYER)
            { HalfEndTLProc(self); }
        }

        /// <summary>
        /// Only HALF_1_PLAYER moves to HALF_2_ENEMY; win or lose states stay as they are.
        /// </summary>
        internal static void EnemyPhaseEndProc(this BattleCorePP self)
        {
            if (self.gamedata.gamestates == gamephasing.HALF_1_PLAYER)
            {
                self.gamedata.gamestates = (gamephasing.HALF_2_ENEMY);
            }
        }

        /// <summary>
        /// HALF_2_ENEMY returns to HALF_1_PLAYER first. Then the order is: wave and turn advance,
        /// choice of the next player with status setup, and finally the prompt entry that reads the
        /// results of both.
        /// </summary>
        public static void TurnChangeProc(this BattleCorePP self)
        {
            if (self.gamedata.gamestates == gamephasing.HALF_2_ENEMY)
            {
                self.gamedata.gamestates = (gamephasing.HALF_1_PLAYER);
            }
            self.NextTurnProc();
            self.AdaptiveFocusingNextPlayerProc();
            self.PromptTLProc();
        }

        /// <summary>
        /// ターンの経過処理（２人で１ターン扱いは別途検討）
        /// </summary>
        /// <param name="self"></param>
        internal static void NextTurnProc(this BattleCorePP self)
        {
            // 終幕での処理
            // 直前ウェーブをクリアしていて、
            // 次ウェーブに移動するに違いない
            if (self.is_waveclear() && battlesysteminit_waves_meta_t_misc.is_bosswave(self.gamedata.current_wave_meta()))
            {
                // ウェーブ用の敵情報に切り忘れるかも知れない
                var swapeddead = self.gamedata.enemy.g.Where(o => o != null && o.is_boss > 0).FirstOrDefault();
                // Only when the cleared wave is a boss wave: the first enemy with is_boss > 0 and
                // the last DEATH_BOSS entry are looked up to carry overkill damage into later
                // waves.
                var last_boss_death = self.__timeline.peekData().Where(ox => ox.does == CDXstorytype.DEATH_BOSS).LastOrDefault();
                // Without a DEATH_BOSS entry the method returns here, skipping the turn increment.
                if (last_boss_death == null) { return; }
                // 彼が生き返る要素は用意されていない
                // ドロップアイテム取得などの判定に気を付けること
                while (!self.is_current_in_lastwave()
                    && swapeddead != null && swapeddead.hp < 0)
                {
                    // Overkill chain: with boss hp -1500 and a next wave boss of 1000, the sum is
                    // -500, so that wave is also cleared and hp becomes -500; if the following
                    // boss has 800, -500 + 800 = 300 > 0 and the loop stops. An exact 0 also
                    // counts as cleared, after which hp < 0 ends the loop.
                    var next = self.gamedata.next_wave_meta();
                    var nexthp = self.gamedata.preset.boss_hps[next.bn - 1];
                    if (swapeddead.hp + nexthp > 0)
                    {
                        // 確殺次第回復する続行ウェーブになりました。
                        break;
                    }

                    // The same 1 to -1 switch as in deathdropproc, using the next wave's entry for
                    // this slot, so that wave's enemy id is recorded once; experience is added
                    // regardless.
                    if (next.f[0][swapeddead.order] == 1)
                    {
                        // 倒し判定
                        next.f[0][swapeddead.order] = -1;
                        self.gamedata.defeated_enemy_id.Add(next.en[swapeddead.order]);
                    }
                    self.gamedata.guardian_get_exp += next.ex[swapeddead.order];
                    // これより前の事は知らない
                    swapeddead.hp = swapeddead.hp + nexthp;
                    // The hp percentage history is cleared, since the hp now continues from the
                    // skipped wave.
                    swapeddead._hp_percenthistory.Clear();


                    // このターンの開始ウェーブへの更新
                    self.gamedata.wavehist.Add(new wavectx
                    {
                        turn = 0,
                        spc = next.sc,
                        _type = (CONSTPARAM.ENUM_wavetype)next.t
                    });
                    // 読み込むウェーブを「次ウェーブへ」更新
                    self.gamedata.internalwavepos++;

                    // ターンを進める前に先読みしておく
                    // 最終ウェーブかどう読み取るまで、
                    // ターンを進めない
                    last_boss_death.opt.next = self.is_current_in_lastwave() ? (int?)0 : 1;
                    // ターンを進めれば無事にウェーブ進行になる筈
                }
            }

            // 最終段階にウェーブをクリアした場合は
            // ターンを進めてはならない
            if (self.is_waveclear() && self.is_current_in_lastwave()
            ) { return; }
            // Reached unless the final wave was cleared or no boss death entry was found.
            self.gamedata.turn_increment();
        }

        /// <summary>
        /// 次の入力時に操作させるべきプレイヤーはどっち？（ウェーブ空きによる死亡はここでうまく無視する）
        /// </summary>
        /// <param name="self"></param>
        internal static void AdaptiveFocusingNextPlayerProc(this BattleCorePP self)
        {
            // 全滅してなければ、どちらの数もプラス
            if (self.gamedata.player.lives > 0 && self.gamedata.enemy.lives > 0)
            {
                // 単数があったら、両方のその時点での数が１の場合、前の数を引き継ぐ
                self.gamedata.mod_currentplayer = (self.gamedata.currentplayer + 1) % self.gamedata.player.g.Length;

                // The slot above wraps around: with 4 slots, 3 becomes 0. Dead slots are not
                // skipped here; UpdateCurrentPlayerBeforeProc does nothing for them, and
                // PromptTLProc turns them into SKIP_DEAD.
                self.UpdateCurrentPlayerBeforeProc();
            }
        }

        /// <summary>
        /// Returns a new set of the infect keys; changing it does not change infect.
        /// </summary>
        internal static HashSet<int> has_any_infected(this IAnyGuardian gd)
        {
            return new HashSet<int>(gd.infect.Keys);
        }

        /// <summary>
        /// Keeps the __prevent_order_ability_proc order, so index 0 is the status that wins; an
        /// empty array means nothing prevents the guardian from acting.
        /// </summary>
        internal static CONSTPARAM.ENUM_ability_proc[] has_any_prevented(this IAnyGuardian gd)
        {
            var index = new List<CONSTPARAM.ENUM_ability_proc>();
            foreach (var o in __prevent_order_ability_proc)
            {
                if (gd.infect.ContainsKey(o))
                {
                    index.Add((CONSTPARAM.ENUM_ability_proc)o);
                }
            }
            return index.ToArray();
        }

        /// <summary>
        /// True when any of the four preventing statuses is present.
        /// </summary>
        internal static bool is_any_freezed(this IAnyGuardian gd)
        {
            var itr = has_any_prevented(gd);
            return itr.Count() > 0;
        }

        internal static void UpdateCurrentPlayerBeforeProc(this BattleCorePP self)
        {
            IAnyGuardian current_player = self.gamedata.player[self.gamedata.currentplayer];

            // Nothing happens if either team is wiped or the chosen player is dead.
            if (self.gamedata.enemy.lives == 0)
            {
                // →すでに全滅アボート
            }

            else if (self.gamedata.player.lives == 0) { }
            else if (current_player.is_dead()) { }
            else
            {
                // アビリティ効果もここで処理する仕様に変更
                // 特に影響は無いと思われるので。
                current_player.recoverMP();
                // MP recovery and this player's passives come before the status check, so a status
                // that a passive applies or removes is seen below.
                ability_triggers.launch_passive_abilities_as(current_player, false, false, false, true, false);
                var index = has_any_prevented(current_player);
                var itr = index.Length > 0 ? index[0] : CONSTPARAM.ENUM_ability_proc.AB_NONE;
                // REVERSE_DARK and ASLEEP have no case, so those players still get the awakening
                // update.
                switch (itr)
                {
                    case CONSTPARAM.ENUM_ability_proc.AB_PARALIZE:
                        if (!current_player.infect.ContainsKey((int)CONSTPARAM.ENUM_ability_proc.TIMER_PARALIZE))
                        {
                            // Paralysis is turned into a hidden one-live TIMER_PARALIZE copying
                            // the ability and spec; PromptTLProc reads it as SKIP_PARALIZE and
                            // player1dispatcher as ability -1. An existing timer is not
                            // duplicated.
                            current_player.infect.Add((int)CONSTPARAM.ENUM_ability_proc.TIMER_PARALIZE, new liveEffects
                            {
                                live = 1,
                                ability = current_player.infect[(int)CONSTPARAM.ENUM_ability_proc.AB_PARALIZE].ability,
                                abilityspec = current_player.infect[(int)CONSTPARAM.ENUM_ability_proc.AB_PARALIZE].abilityspec,
                                visibility = false, // ここで隠しておかないと、アビリティ説明で表示されてしまう
                            });
                        }
                        // Return skips the awakening rate update for a paralysed player; confusion
                        // below does the same.
                        return;
                    case CONSTPARAM.ENUM_ability_proc.AB_CONFUSE:
                        if (!current_player.infect.ContainsKey((int)CONSTPARAM.ENUM_ability_proc.TIMER_CONFUSE))
                        {
                            // Confusion gets a hidden TIMER_CONFUSE. PromptTLProc has no skip for
                            // it, so the player is still prompted, and player1dispatcher then
                            // forces ability -2.
                            current_player.infect.Add((int)CONSTPARAM.ENUM_ability_proc.TIMER_CONFUSE, new liveEffects
                            {
                                live = 1,
                                ability = current_player.infect[(int)CONSTPARAM.ENUM_ability_proc.AB_CONFUSE].ability,
                                abilityspec = current_player.infect[(int)CONSTPARAM.ENUM_ability_proc.AB_CONFUSE].abilityspec,
                                visibility = false,
                            });
                        }
                        return;
                }

                // ターン経過覚醒率の上昇
                awakemisc1.update_NextAwaken(current_player as PlayerGuardian);
            }
        }

        /// <summary>
        /// Picks the prompt entry for the current player and, for win, loss or next wave, the new
        /// state, then appends one entry carrying the player side and the current slot.
        /// </summary>
        internal static void PromptTLProc(this BattleCorePP self)
        {
            CDXstorytype destination_TL = CDXstorytype.PROMPT;

            gamephasing? onoutoput = default(gamephasing?);

            var current_player = self.gamedata.player[self.gamedata.currentplayer];

            // The enemy wipe is checked first, so when both teams are wiped the result is a clear,
            // not a loss.
            if (self.gamedata.enemy.lives == 0)
            {
                // 正確にはすべての敵パーティに確かめる必要があるけど、
                // 敵パーティは今の所１つまで。
                destination_TL = CDXstorytype.WAVE_CLEARED;

                if (self.is_current_in_lastwave())
                {
                    destination_TL = CDXstorytype.STAGE_CLEARED;
                    onoutoput = gamephasing.PLAYER_WIN;
                }
                else
                {
                    onoutoput = gamephasing.NEED_NEXTWAVE;
                    // Outside the last wave the state becomes NEED_NEXTWAVE, and the next wave's
                    // enemies are exported.
                    self.export_nextwave_enemy();
                }
            }
            else if (self.gamedata.player.lives == 0)
            {
                // 正確にはすべての味方パーティに確かめる必要があるけど、
                // いまの所味方パーティは一つまで。
                destination_TL = CDXstorytype.WAVE_LOSE;
                onoutoput = gamephasing.PLAYER_LOSE;
            }
            else if (current_player.is_dead())
            {
                // A dead current player gets SKIP_DEAD unless RE_GEGUJIPLUS revives them.
                destination_TL = CDXstorytype.SKIP_DEAD;

                if (current_player.reinforce.ContainsKey((int)CONSTPARAM.ENUM_reinforce_proc.RE_GEGUJIPLUS))
                {
                    var li = current_player.reinforce[(int)CONSTPARAM.ENUM_reinforce_proc.RE_GEGUJIPLUS];
                    // The roll uses li.percent as an integer percentage. On success the player is
                    // revived, healed by abilityspec[1] (the flag passed is whether it exceeds 1)
                    // and prompted normally.
                    if (dictionarymisc.Percentage(BattleCorePP.unimportant, (int)li.percent.Value))
                    {
                        current_player.revive();
                        // 蘇生効果は割合依存だが、プラスで固定値も回復する
                        hpproc.healproc(current_player, li.abilityspec[1], li.abilityspec[1] > 1, false, false, true, false);
                        destination_TL = CDXstorytype.PROMPT;
                    }
                }
            }
            else
            {
                int split = 0;
                // REVERSE_DARK, ASLEEP and timer paralysis are checked in that order, and the
                // first match picks the skip entry; only sleep also logs ABILITY_DIFFERED.
                if (abilitymisc.has_ability_proc(current_player.infect, (int)CONSTPARAM.ENUM_ability_proc.REVERSE_DARK, ref split))
                {
                    destination_TL = CDXstorytype.SKIP_FREEZE;
                }
                else if (abilitymisc.has_ability_proc(current_player.infect, (int)CONSTPARAM.ENUM_ability_proc.ASLEEP, ref split))
                {
                    destination_TL = CDXstorytype.SKIP_SLEEP;
                    self.__timeline.builder(current_player, CDXstorytype.ABILITY_DIFFERED
                    , 0
                    , current_player.infect[(int)CONSTPARAM.ENUM_ability_proc.ASLEEP].ability)
                    .Append();
                }
                else if (current_player.infect.ContainsKey((int)CONSTPARAM.ENUM_ability_proc.TIMER_PARALIZE))
                {
                    destination_TL = CDXstorytype.SKIP_PARALIZE;
                }
            }

            // The state changes only for win, loss or next wave; an ordinary prompt leaves it
            // alone.
            if (onoutoput != null)
            {
                self.gamedata.gamestates = onoutoput.Value;
            }

            // The entry is always written for the player side and the current slot, whichever kind
            // it is.
            using (CDXTLbuilder.wJALRARENTimeLine tmp = self.__timeline.builder(destination_TL))
            {
                tmp.data.side = CDXsidecode.PLAYER;
                tmp.data.who = self.gamedata.currentplayer;
                tmp.Append();
            }
        }
        /// <summary>
        /// 内部的には、ターン経過にして、プロンプト表示を動かす
        /// </summary>
        /// <param name="self"></param>
        internal static void NextPlayerPromptTLProc(this BattleCorePP self)
        {
            // Moves to the next player and writes the prompt without the turn change's state
            // switch or the wave and turn advance.
            self.AdaptiveFocusingNextPlayerProc();
            self.PromptTLProc();
        }
        #endregion

        /// <summary>
        /// False for tasks without _has_sdata; otherwise the target kind resolved from sdata
        /// decides.
        /// </summary>
        internal static bool is_maybe_for_friend(this IBulletTask pendingbattletasks)
        {
            if (!(pendingbattletasks is _has_sdata)) { return false; }
            return abilityattackimpl.is_target_friend(abilityattackimpl.getTargetProc((pendingbattletasks as _has_sdata).sdata));
        }
        /// <summary>
        /// Index 1 is directly behind the running task at index 0, so the new task runs next; the
        /// front is never replaced.
        /// </summary>
        internal static void insertfirst(this List<IBattletasks> self, IBattletasks datum)
        {
            self.Insert(1, datum);
        }
        /// <summary>
        /// Inserts before the first IBattleTaskSplitter. When none exists, or the splitter is the
        /// running task at index 0, the data goes right after the front, followed by a new
        /// changeActionId unless data[0] is itself a splitter.
        /// </summary>
        internal static void append(this List<IBattletasks> self, params IBattletasks[] data)
        {
            if (data.Length == 0) { return; }
            int has_awake_cursol = 0;
            for (int i = 0; i < self.Count; ++i)
            {
                if (self[i] is IBattleTaskSplitter)
                {
                    has_awake_cursol = i;
                    break;
                }
            }

            // Example: [A, B] with no splitter and data [X, Y] becomes [A, changeActionId], then
            // [A, X, changeActionId], then [A, X, Y, changeActionId, B], because each data item is
            // inserted before the changeActionId.
            if (has_awake_cursol == 0 && !(data[0] is IBattleTaskSplitter))
            {
                self.Insert(has_awake_cursol += 1, new changeActionId());
            }

            foreach (var o in data)
            {
                self.Insert(has_awake_cursol++, o);
            }
        }
    }
}
