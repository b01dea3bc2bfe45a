/*
 * Player-side combatant. instantiate copies grown stats from an INurtureGuardianParams and static
 * data, installs passive abilities while the timeline is enabled, then rebuilds ability levels.
 * The damagetaking override can change a lethal hit before the base class applies it: a debug flag
 * keeps the guardian at 1 HP, and the reinforce entry under key 101 does the same once when HP is
 * at least half of maxhp. Damage survived then raises SP and marks the latest timeline entry as
 * critical.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace jalraren.battle.v20150427
{
    public class PlayerGuardian : OAnyGuardian
    {
        /// <summary>
        /// When true, a lethal hit is cut to leave exactly 1 HP.
        /// </summary>
        internal static bool __CHEAT_UNDEAD = false;
        internal static bool __CHEAT_AUTO_SP_UP_MODE = false;
        /// <summary>@100%MAX</summary>
        internal const int ANGRY_SP_UP_RATE = 80; //@100%MAX
        internal const int ANGRY_SP_UP_NORMAL = 5; //@fixed

        public String unique_id { get; set; }

        internal bool has_laststand()
        { return _reinforce.ContainsKey(101); }

        /// <summary>Registers the corresponding status of each parameter.</summary>
        /// <param name="maybe_growth">Grown parameters.</param>
        /// <param name="from_SD">Static data.</param>
        public void instantiate(INurtureGuardianParams maybe_growth, Datapool.Staticdata.Player_guardian from_SD)
        {
            this.dead = 0;
            this.data_id = (int)maybe_growth.data_id;
            this.atk = maybe_growth.phyatk;
            this.def = maybe_growth.phydef;
            this.magatk = maybe_growth.magatk;
            this.magdef = maybe_growth.magdef;
            this.hp = maybe_growth.hp;
            this.rawmaxhp = maybe_growth.hp;
            this.ability_has = maybe_growth.ability_has.ToList();
            this.abnresist = null;
            this.rawmaxmp = maybe_growth.maxmp;
            this.maxsp = maybe_growth.maxsp;
            this.elem_pow = from_SD.atkmagnify;
            this.unique_id = maybe_growth.unique_id;
            this.nameplate = maybe_growth.nameplate;

            // Passives are installed inside the enabled scope, so their entries reach the
            // timeline.
            using (this.__timeline.enable())
                guardians_passive_abilities.installPassiveAbilities(this);

            awakemisc1.rebuild_ability_levels(this);

            // SP starts full only when maxsp exceeds 200; otherwise it keeps its prior value.
            if (maxsp > 200)
                sp = maxsp;

            level = maybe_growth.level;
        }
        public List<awaken_ability> ability_levels { get; set; }
        public int last_awake_times { get; set; }
        public int awake_num { get; set; }
        public int awake_bias { get; set; }
        public int awake_attnu { get; set; }

        #region damage handler

        protected void sacrifice_by_laststand()
        {
            // Removes key 101 after logging AB_LAST_STAND with its ability id, so it saves only
            // one hit.
            if (!this._reinforce.ContainsKey(101)) { return; }

            liveEffects __laststand = this._reinforce[101];
            using(var _ = this.__timeline.builder(
                /*actor:*/this, /*how:*/CDXstorytype.AB_LAST_STAND))
                {
                    _.data.ability_id = __laststand.ability;
                    _.Append();
                }
            this._reinforce.Remove(101);
        }

        public override void damagetaking(ref int value, bool graceful = false)
        {
            var diff = hp - value;
            if (diff <= 0 && __CHEAT_UNDEAD)
            {
                value = hp - 1;
                diff= 1;
            }
            else
            if (_hp > diff)
            {
                // Example: hp 60, maxhp 100 and value 80 give diff -20 and ratio 0.6, so key 101
                // is consumed and value becomes 59, leaving 1 HP.
                if ((float)this._hp / this.maxhp >= 0.5f && diff <= 0 && this.has_laststand() == true)
                {
                    this.sacrifice_by_laststand();
                    value = hp - 1;
                }
            }
            // The adjusted value is passed with the graceful flag, so only a non-graceful hit wakes a
            // sleeping player.
            base.damagetaking(ref value, graceful);

            // SP is gained only when the guardian survived a hit of positive damage.
            if (is_live() && value > 0)
                angry_sp_up(value);
        }

        internal void angry_sp_up(int damage)
        {
            // In auto mode the gain is 80 × damage / maxhp in integer math (30 damage against
            // maxhp 120 gives 20); otherwise it is a flat 5, never below 1.
            var sp_updiff = __CHEAT_AUTO_SP_UP_MODE ? ANGRY_SP_UP_RATE * damage / this.maxhp : ANGRY_SP_UP_NORMAL;
            if (sp_updiff <= 0)
                sp_updiff = 1;
            sp_up(sp_updiff);

            // Marks the last timeline entry, normally the SP_UP just logged, as critical.
            JALRARENTimeLine latest = this.__timeline.peekData().Last();
            latest.opt.is_critical = true;
        }
        #endregion
    }
}
