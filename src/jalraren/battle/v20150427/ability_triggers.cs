/*
 * Fires a guardian's passive effects for one battle timing, then builds the opening bullet data
 * when an ability is used. launch_passive_abilities_as turns its flags into a timing code and
 * walks reinforce, then infect. Each effect fires when its trigger timing matches and its optional
 * chance roll passes. Reinforce entries whose first spec value is 10000 or more are queued as new
 * reinforce entries; the rest raise positive abilities. Infect entries raise negative ones.
 * AbilityUse.Invoke replaces the bullet shell for the thrower, updates or resets the team chain,
 * and logs to the timeline.
 */
using System.Collections.Generic;
using Datapool.Staticdata;

namespace jalraren.battle.v20150427
{
    static class ability_triggers
    {
        public static
        void launch_passive_abilities_as(this IAnyGuardian self
        , bool stage_start_only = false
        , bool each_turns = false
        , bool after_me = false
        , bool before_me = false
        , bool iamdeath = false
        )
        {
            // Later checks overwrite earlier ones, so before_me beats after_me and iamdeath beats
            // all; each_turns plus iamdeath gives 50, and no flag leaves 0.
            int timming = 0;
            if (stage_start_only)
            { timming = 10; }
            if (each_turns)
            { timming = 20; }
            if (after_me)
            { timming = 40; }
            if (before_me)
            { timming = 30; }
            if (iamdeath)
            { timming = 50; }


            if (self.reinforce.Count == 0 && self.infect.Count == 0)
            {
                return;
            }

            Datapool.Staticdata.Ability sd;
            // 死ぬ or 不調で死んだ != 死んだ のため
            // まず順序を保ちリストに格納!
            var select_revive_or_necrotic = new List<KeyValuePair<int, liveEffects>>();
            foreach (liveEffects item in self.reinforce.Values)
            {
                // trigger_is gives the effect's own timing and outputs the static data sd that the
                // raise calls below use.
                var default_timming = abilitymisc.trigger_is(item, out sd);
                if (default_timming != timming)
                {
                    continue;
                }

                // A null percent always fires; otherwise a failed Percentage roll skips the
                // effect.
                if (item.percent.HasValue && !BattleCorePP.unimportant.Percentage(item.percent.Value))
                {
                    continue;
                }



                // The value minus 10000 becomes the new entry's key, so 10050 gives key 50, the
                // only key PP_raiseRevive acts on.
                if (item.abilityspec[0] >= 10000)
                {
                // spec is the same array as item.abilityspec, so the item's own first value is
                // reduced as well.
                int[] spec = item.abilityspec;
                spec[0] = spec[0] - 10000;
                KeyValuePair<int, liveEffects> kvp =
                new KeyValuePair<int, liveEffects>(
                  spec[0]
                  , new liveEffects { passive = false
                      , visibility = false
                      , ability = item.ability
                      , live = 1
                      , abilityspec = spec
                      , trigger_type = -1
                  }
                );
                select_revive_or_necrotic.Add(kvp);
                }
                else
                {
                    // Only ability ids above zero are written to the timeline; the ability is
                    // raised either way.
                    if (item.ability > 0)
                    {
                        ((OAnyGuardian)self).__timeline.builder(self, CDXstorytype.ABILITY_PASSIVE, 0, item.ability).Append();
                    }
                    PP_abilitymisc.raisePositiveAbilityNow(self, sd);
                    // Stage-start effects fire once: they are marked inactive and forgotten after
                    // firing.
                    if (stage_start_only)
                    {
                        item.passive = false;
                        item.live = -1;
                        item.forget();
                    }
                }
            }//END foreach

            // The queued entries are added only after the loop over reinforce.Values has finished.
            foreach (var kvp in select_revive_or_necrotic)
            {
                self.reinforce.Add(kvp.Key, kvp.Value);
            }


            // Infect effects use the same timing and chance filters, but every one that passes is
            // logged.
            foreach (liveEffects item in self.infect.Values)
            {
                var default_timming = abilitymisc.trigger_is(item, out sd);
                if (default_timming != timming)
                {
                    continue;
                }

                if (item.percent.HasValue && !BattleCorePP.unimportant.Percentage(item.percent.Value))
                {
                    continue;
                }

                ((OAnyGuardian)self).__timeline.builder(self, CDXstorytype.ABILITY_DIFFERED, 0, item.ability).Append();
                PP_abilitymisc.raiseNagativeAbilityNow(self, sd);
                if (stage_start_only)
                {
                    item.passive = false;
                    item.live = -1;
                    item.forget();
                }
            }//END foreach
        }
    }




    /// <summary>
    /// Holds the team, the thrower's slot and the static ability data for one ability use.
    /// </summary>
    class AbilityUse : IBulletTask, _has_sdata {
        public Datapool.Staticdata.Ability sdata { get; set; }
        public AnyTeam selfteam;
        public int fireman;
        public int chain_targetting;
        public bool enable_log_cause_firstfire;
        public override string ToString() { return string.Format("[{0}@{1} ->! {2} ]",  storylogmisc.as_sidecode(selfteam), fireman, sdata.ID); }

        public AbilityUse() { }

        /// <summary>
        /// The caller's bulletdata is replaced, not updated.
        /// </summary>
        public void Invoke( ref bulletshell bulletdata, List<IBulletTask> tasks, CDXTLbuilder __timeline) {
			// 開始
			IAnyGuardian thr = selfteam [fireman];
			bulletdata = new bulletshell {
				_atkr = thr.getAnyAttack (sdata.magic),
				thrower_pos = fireman,
				thrower_team = selfteam,
				chain_count = selfteam.team_chain_count,
				thrower_ob = selfteam [fireman],
			};

            // Types 2 to 5 leave the team chain as it is, so the shell keeps the chain count it
            // was built with.
            if (sdata.type == 3 || sdata.type == 5 || sdata.type == 2 || sdata.type == 4) {}
            else if (abilityattackimpl.is_single_targetted (sdata.getTargetProc())) {
                // Single-target abilities extend the chain using chain_targetting and the ability
                // series; all other abilities reset it.
                selfteam.continues_team_chain (chain_targetting, sdata.series);
                bulletdata.chain_count = selfteam.team_chain_count;
            } else {
                selfteam.team_chain_reset();
                bulletdata.chain_count = selfteam.team_chain_count;
            }

bulletdata._atkr.ab_effect_value = -1; // フレンド補正
bulletdata._atkr.ab_critical_rate = sdata.critical_rate;
bulletdata._atkr.ab_guard_rate = sdata.guard_rate;
bulletdata._atkr.elem = sdata.element;

                // The action id is moved on before the optional ABILITY_USE entry is appended.
                __timeline.next_action_id (false);
                if (enable_log_cause_firstfire) {
                    __timeline.builder(thr, CDXstorytype.ABILITY_USE, sdata.ID, sdata.ID).Append();
                }
        }
    }
}
