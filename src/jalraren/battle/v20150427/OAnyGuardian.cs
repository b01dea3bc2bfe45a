/*
 * Holds a combatant's live battle state (HP, MP and SP pools, base stats and four collections of
 * active effects) and writes changes to the timeline owned by the parent battle core. Buff and
 * debuff values are summed per slot into fresh 29-element arrays on every read, so maxhp, maxmp,
 * magdef and the attack and defense modifiers follow whichever effects are effective at that
 * moment. Damage goes through damagetaking into mod_hp, which logs death and the HP change before
 * storing the value, then strips non-passive effects on death or ends trigger-type-100 effects on
 * a non-graceful hit. Resistance lookups pair a proc id with an abnresist index and a buff slot
 * through resist_map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using motiontimer;

namespace jalraren.battle.v20150427
{
    /// <summary>
    /// While order is still -1, HP, MP and SP changes are applied but changelogger and mod_hp write
    /// no timeline entries.
    /// </summary>
    public abstract class OAnyGuardian : UNT_AnyGuardian, byAbility, IAnyGuardian
    {
        /// <summary>
        /// Owning battle core; when null, __timeline is null and changelogger returns without
        /// logging.
        /// </summary>
        internal BattleCorePP __parent = null;

        /// <summary>
        /// Raw magic defense; the magdef getter adds buff slot 6 and subtracts debuff slot 6 on
        /// every read.
        /// </summary>
        private int _magdef = 0;

        /// <summary>
        /// -1 means no order assigned, which suppresses logging in changelogger and the death check
        /// in mod_hp.
        /// </summary>
        private int _order = -1;
        private int _ai_mode = 0;

        /// <summary>
        /// Entries here and in _debuff are summed by abilityspec[0] slot in calc_buff_params and
        /// calc_debuff_params.
        /// </summary>
        private List<liveEffects> _buff = new List<liveEffects>();
        private List<liveEffects> _debuff = new List<liveEffects>();
        /// <summary>
        /// Keyed by effect id; def_guard_rate_infected checks keys 502 and 501, and cancel_sleeping
        /// scans all values.
        /// </summary>
        private Dictionary<int, liveEffects> _infect = new Dictionary<int, liveEffects>();
        /// <summary>
        /// Keyed by effect id; PlayerGuardian checks key 101 here before a lethal hit.
        /// </summary>
        protected Dictionary<int, liveEffects> _reinforce = new Dictionary<int, liveEffects>(); // 強化魔法

        /// <summary>
        /// Each value is {abnresist index, buff/debuff slot}; a negative entry skips that side, so
        /// proc 82 with slot -1 counts only abnresist[10]. Example: proc 3 reads abnresist[2], plus
        /// buff slot 19, minus debuff slot 19.
        /// </summary>
        internal static readonly Dictionary<int, int[]> resist_map
            = new Dictionary<int, int[]>
                {
                    {3, new[] {2, 19}}, // 命中
                    {2, new[] {1, 20}}, // 回避
                    {1, new[] {0, 18}}, // 致命
                    {403, new[] {6, 21}}, // 即死
                    {404, new[] {7, 26}}, // 沈黙
                    {400, new[] {8, 28}}, // 麻痺
                    {401, new[] {8, 27}}, // 魅了
                    {501, new[] {5, 23}}, // 毒
                    {402, new[] {9, 22}}, // 睡眠
                    {502, new[] {3, 24}}, // 火傷
                    {503, new[] {4, 25}}, // 呪い
                    {82, new[] {10, -1}}, // 選択
                };

        #region 88

        /// <summary>
        /// Forwards the parent's timeline, or null when there is no parent.
        /// </summary>
        internal CDXTLbuilder __timeline
        {
            get
            {
                return __parent == null ? null : __parent.__timeline;
            }
        }

        /// <summary>
        /// Acts only when dead is 1; HP is written through _hp, so no HP_UP entry is logged, only
        /// the REVIVE entry.
        /// </summary>
        public void revive()
        {
            if (dead != 1) return;
            dead = 0;
            this._hp = 0;
            this.__timeline.builder(
                /*actor:*/this,
                /*how:*/CDXstorytype.REVIVE
                ).Append();
        }
        #endregion

        /// <summary>
        /// Set to 1 by mod_hp when HP crosses from above 0 to 0 or below; revive and
        /// PlayerGuardian.instantiate set it back to 0.
        /// </summary>
        public int dead { get; set; }
        private int _maxsp { get { return maxsp; } set { maxsp = value; } }

        public string nameplate { get; set; }
        public override int[] abnresist { get; set; }
        public override int is_boss { get; set; }
        public override int data_id { get; set; }
        public override int order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
            }
        }
        public override string owner { get; set; }

        #region 00

        // timeline logger --
        protected void changelogger(int? before, CDXstorytype how, int after, int? what_diff = null)
        {
            // Appends one entry with before, after and a difference that defaults to after minus
            // before; nothing is logged when before is null, the timeline is missing or
            // unavailable, order is -1, or the difference is 0. Example: before 50, after 30 and
            // no what_diff give what = -20, while consume_mp passes its cost so the entry carries
            // a positive amount.
            if (!before.HasValue)
                return;
            if (__parent == null || __timeline == null || __timeline.is_available() == false)
                return;
            if (this.order == -1)
                return;
            if (!what_diff.HasValue)
                what_diff = after - before.Value;
            // A zero difference is dropped, so healing at full HP leaves no entry.
            if (what_diff == 0 && what_diff != null)
                return;

            var _ = __timeline.builder(/*actor:*/this, /*how:*/how, 0, null, null, null);
            _.data.what = what_diff.Value;
            _.data.opt = new JALRARENTimeLine.detail { before = before, after = after };
            _.Append();
        }


        #endregion
        /// <summary>
        /// Nullable view over base.hp; assigning null throws InvalidOperationException from .Value,
        /// and writes here bypass the logging in mod_hp.
        /// </summary>
        public int? _hp
        {
            get
            {
                return base.hp;
            }
            set
            {
                base.hp = value.Value;
            }
        }

        internal bool is_dead()
        {
            return IAnyGuardianMethods.is_dead(this);
        }

        internal bool is_live()
        {
            return IAnyGuardianMethods.is_live(this);
        }

        /// <summary>
        /// Logging HP setter. With a known HP and an assigned order, a move from above 0 to 0 or
        /// below appends DEATH, or DEATH_BOSS when is_boss &gt; 0, and sets dead = 1, then an
        /// HP_DOWN or HP_UP entry follows. Example: 12 to -5 logs DEATH, then HP_DOWN with what
        /// -17.
        /// </summary>
        public virtual int mod_hp
        {
            set
            {
                var logger_before = _hp;
                if (logger_before.HasValue && order != -1)
                {
                    if (_hp > 0 && value <= 0)
                    {
                        var _1 = __timeline.builder(
                            /*actor:*/this,
                            /*how:*/(is_boss > 0) ? CDXstorytype.DEATH_BOSS : CDXstorytype.DEATH);
                        _1.data.opt = new JALRARENTimeLine.detail { is_boss = (is_boss > 0) };

                        _1.Append();
                        dead = 1;
                    }

                    changelogger(
                        before: _hp,
                        how: _hp > value ? CDXstorytype.HP_DOWN : CDXstorytype.HP_UP,
                        after: value);
                }
                // Stored without clamping, so HP can go negative.
                hp = value;
            }
        }

        /// <summary>
        /// Routes the base hp through _hp, so both names read and write the same base value.
        /// </summary>
        public override int hp
        {
            get
            {
                return _hp.Value;
            }
            set
            {
                _hp = value;
            }
        }

        public override int maxhp
        {
            get
            {
                // Buffs add and debuffs subtract in slot 2.
                return rawmaxhp + calc_buff_params()[2] - calc_debuff_params()[2];
            }
        }

        /// <summary>
        /// Skips an already dead guardian. value is passed by ref so an override can adjust it
        /// before calling here.
        /// </summary>
        public virtual void damagetaking(ref int value, bool graceful = false)
        {
            if (this.is_dead()) return;
            mod_hp = _hp.Value - value;

            // At 0 or below all non-passive effects are removed; otherwise a hit with graceful
            // false ends effects whose trigger type is 100.
            if (_hp <= 0)
            uninstall_activebuffs_on_death();
            else if (graceful == false)
            cancel_sleeping();
        }

        /// <summary>
        /// Calls forget on each infect entry whose trigger type is 100; entries of other types
        /// stay.
        /// </summary>
        internal void cancel_sleeping()
        {
            foreach (var _ in infect.Values.Where(o => abilitymisc.LU_trigger_type(o) == 100))
                _.forget();
        }

        /// <summary>
        /// Clamps at maxhp and rewrites differ to the amount actually healed. Example: hp 90, maxhp
        /// 100 and differ 25 give hp 100 and differ 10.
        /// </summary>
        public virtual void hp_up(ref int differ)
        {
            if (this.is_dead()) return;
            var __hp = this.hp + differ;
            if (__hp >= maxhp) { __hp = maxhp; differ = maxhp - hp; }
            this.mod_hp = __hp;
        }

        public void uninstall_activebuffs_on_death()
        {
            // Nothing to remove when all four collections are empty.
            if (this.buff.Count() == 0 &&
                 this.debuff.Count() == 0 &&
                  this.reinforce.Count() == 0 &&
                   this.infect.Count() == 0) return;

            foreach (var one in abilitymisc.enumEnchants(this))
            {
                // Passive enchants survive death; every other enchant is forgotten, then
                // EnchantExpire runs.
                if (one.passive) continue;
                one.forget();
            }

            abilitymisc.EnchantExpire(this);
        }

        /// <summary>
        /// A zero cost still appends an MP_DOWN entry with what 0 and equal before and after,
        /// whereas consume_sp returns silently.
        /// </summary>
        public virtual void consume_mp(ref int need_mp)
        {
            if (need_mp == 0)
            {
                var _ = __timeline.builder(/*actor:*/this, /*how:*/CDXstorytype.MP_DOWN);
                _.data.what = 0;
                _.data.opt = new JALRARENTimeLine.detail { before = mp, after = mp };
                _.Append();
                return;
            }
            // Throws notMPhave carrying the cost as text; mp is left unchanged.
            if (mp < need_mp)
                throw new notMPhave(string.Empty + need_mp);

            var __mp = mp - need_mp;
            changelogger(before: mp,
                how: CDXstorytype.MP_DOWN,
                after: __mp,
                what_diff: need_mp);
            this.mp = __mp;
        }

        public void mp_up(int differ)
        {
            // A preventing effect blocks the whole gain, and the prevention is indicated on the
            // timeline instead.
            if (mpproc.is_infected_prevent_mp_up(this))
                { mpproc.indicate_active_prevent_mp_up(this); return; }

            var story_cat = CDXstorytype.MP_UP;
            var differ_ = mp + differ;
            // Caps only when maxmp is positive, so a maxmp of 0 or less leaves MP uncapped.
            if (this.maxmp > 0 && differ_ >= this.maxmp)
            {
                differ_ = this.maxmp;
            }

            // logger
            changelogger(before: mp,
                how: story_cat,
                after: differ_,
                what_diff: differ);

            this.mp = differ_;
        }

        public override int maxmp
        {
            get
            {
                // Buff slot 1 raises and debuff slot 1 lowers the cap, read fresh each time.
                return rawmaxmp + calc_buff_params()[1] - calc_debuff_params()[1];
            }
        }

        public void consume_sp(ref int need_sp)
        {
            // Zero cost returns with no entry; a shortfall throws notSPhave with the cost as text.
            if (need_sp == 0)
                return;
            if (this.sp < need_sp)
                throw new notSPhave(string.Empty + need_sp);

            var __sp = this.sp - need_sp;

            changelogger(before: sp,
                how: CDXstorytype.SP_DOWN,
                after: __sp,
                what_diff: need_sp);
            this.sp = __sp;
        }

        public void sp_up(int differ)
        {
            // Same structure as mp_up, but the prevention check and indication go through
            // abilitymisc.
            if (abilitymisc.is_infected_prevent_sp_up(this))
                { abilitymisc.indicate_active_prevent_sp_up(this); return; }

            var story_cat = CDXstorytype.SP_UP;
            var differ_ = this.sp + differ;
            // Caps at maxsp only when maxsp is positive.
            if (this.maxsp > 0 && differ_ >= this.maxsp)
            {
                differ_ = this.maxsp;
            }

            // logger
            changelogger(before: sp,
                how: story_cat,
                after: differ_,
                what_diff: differ);
            this.sp = differ_;
        }

        public int atk { get; set; }
        public int def { get; set; }
        public int magatk { get; set; }
        public int magdef
        {
            get
            {
                // Uses slot 6, the same slot as def_mag_buff_debuf.
                return _magdef + calc_buff_params()[6] - calc_debuff_params()[6];
            }
            set
            {
                _magdef = value;
            }
        }
        public int atk_critical_buff_debuff
        {
            get
            {
                // Net of buff and debuff slot 7; copied into both attack proxies.
                return calc_buff_params()[7] - calc_debuff_params()[7];
            }
        }
        public int elem { get; set; }
        public int elem_atk_buff_debuff
        {
            get
            {
                // Fixed at 0; no effect slot feeds the element modifier.
                return 0;
            }
        }
        public int atk_guard_rate_buff_debuff
        {
            get
            {
                // Net of slot 9 for attacks; slot 10 is used for the defending side.
                return calc_buff_params()[9] - calc_debuff_params()[9];
            }
        }

        public int def_critical_buff_debuff
        {
            get
            {
                // Net of slot 8, the defending counterpart of slot 7.
                return calc_buff_params()[8] - calc_debuff_params()[8];
            }
        }

        public asTarget getAnyTarget(int magical)
        {
            // 0 selects the physical target; any other value selects magical.
            return (magical == 0) ? getPhysicalTarget() : getMagicalTarget();
        }

        public asAttack getPhysicalAttack()
        {
            // Physical attack uses atk with net slot 3 and ab_effect_value 0.
            return new AttackProxy(this) { order = order, anyatk = atk,
                atk_buff_debuff = calc_buff_params()[3] - calc_debuff_params()[3]/* phy atkup*/,
                ab_effect_value = 0, // 100% phy atk

                elem = elem, elem_atk_buff_debuff = elem_atk_buff_debuff,
                ab_guard_rate = 0,
                atk_critical_buff_debuff = atk_critical_buff_debuff,
                atk_guard_rate_buff_debuff = atk_guard_rate_buff_debuff,
            };
        }

        public asAttack getMagicalAttack()
        {
            // Magical attack uses magatk with net slot 5 and ab_effect_value 100.
            return new AttackProxy(this)
            {
                order = order,
                anyatk = magatk,
                atk_buff_debuff = calc_buff_params()[5] - calc_debuff_params()[5] /* mag atkup*/,
                ab_effect_value = 100, // 100% mag atk
                elem = elem, elem_atk_buff_debuff = elem_atk_buff_debuff,
                ab_guard_rate = 0,
                atk_critical_buff_debuff = atk_critical_buff_debuff,
                atk_guard_rate_buff_debuff = atk_guard_rate_buff_debuff,
            };
        }

        public asAttack getAnyAttack(int magic)
        {
            return (magic == 0) ? getPhysicalAttack() : getMagicalAttack();
        }

        public int def_phy_buff_debuf()
        {
            // Net physical defense modifier from slot 4.
            return calc_buff_params()[4] - calc_debuff_params()[4];
        }

        public int def_mag_buff_debuf()
        {
            // Net magical defense modifier from slot 6.
            return calc_buff_params()[6] - calc_debuff_params()[6];
        }



        public int[] elem_pow { get; set; }

        public int elem_def_buff_debuff
        {
            get
            {
                // Fixed at 0, like elem_atk_buff_debuff.
                return 0;
            }
        }
        public int def_guard_rate_buff_debuff
        {
            get
            {
                // Net of slot 10.
                return calc_buff_params()[10] - calc_debuff_params()[10];
            }
        }
        public int def_guard_rate_infected
        {
            get
            {
                // Either key gives -200; having both still gives -200, not -400.
                var rv = 0;
                if (this.infect.ContainsKey(502) || this.infect.ContainsKey(501)) rv -= 200; // 火傷● 毒●
                return rv;
            }
        }
        public int def_damage_rate_infected
        {
            get
            {
                // Fixed at 100 regardless of infections.
                return 100;
            }
        }

        #region enumerate
        /// <summary>
        /// Unknown procs return 0 and leave _by_buff_id untouched. The result is abnresist at the
        /// mapped index, when that index is non-negative and abnresist is set, plus the buff slot,
        /// minus the debuff slot. Example for proc 501: abnresist[5] 40 plus buff slot 23 of 70
        /// gives 110, then debuff 20 returns 90.
        /// </summary>
        public int get_current_resistance(int proc, ref int _by_buff_id)
        {
            if (resist_map.ContainsKey(proc) == false)
                return 0;

            var param = resist_map[proc];
            var rv = 0;
            if (param[0] >= 0 && abnresist != null)
                rv += this.abnresist[param[0]];

            rv += this.calc_buff_params(param[1]);

            // Checked before debuffs are subtracted, so _by_buff_id can be set to the slot even
            // when the returned value ends below 100.
            if (rv >= 100)
            {
                if (this.buff.Any(ox => is_fully_resister(ox, param[1])))
                {
                    _by_buff_id = param[1];
                }
            }

            rv -= this.calc_debuff_params(param[1]);
            return rv;
        }

        internal bool is_fully_resister(liveEffects xx, int __param_to)
        {
            // Counts only a passive, infinite effect at percent 100 that targets this slot with a
            // value of at least 100.
            return xx.passive
                && xx.abilityspec[0] == __param_to
                && xx.infinity && xx.percent == 100
                && xx.abilityspec[1]>=100;
        }
        public asTarget getMagicalTarget()
        {
            return new MagicalTargetProxy(this);
        }
        public asTarget getPhysicalTarget()
        {
            return new PhysicalTargetProxy(this);
        }

        #endregion

        #region 取得when

        public override List<int> ability_has { get; set; }

        internal static int[] _buff_initial()
        {
            // Slots 0 to 28; an effect whose abilityspec[0] lies outside that range makes the
            // summing loops throw IndexOutOfRangeException.
            return new int[29];
        }

        protected int[] calc_buff_params()
        {
            // A new array is built per call, so each stat getter re-sums every buff, and
            // getPhysicalAttack sums several times.
            var rv_ = _buff_initial();
            foreach (var _ in _buff)
                if (_.is_effective() == true)
                    rv_[_.abilityspec[0]] += _.abilityspec[1];
            return rv_;
        }

        protected int calc_buff_params(int param_to)
        {
            // A negative slot, such as -1 for proc 82, contributes 0.
            if (param_to < 0) return 0;
            var rv_ = calc_buff_params()[param_to];
            return rv_;
        }
        /// <summary>
        /// calc_buff_params reads _buff, so a list assigned here is used from the next read.
        /// </summary>
        public List<liveEffects> buff { get { return _buff; } set { _buff = value; } }

        /* 再計算する */
        public int[] calc_debuff_params()
        {
            // Debuff values are summed as positives; the stat getters subtract them.
            var rv_ = _buff_initial();
            foreach (var _ in _debuff)
                if (_.is_effective() == true)
                    rv_[_.abilityspec[0]] += _.abilityspec[1];
            return rv_;
        }
        protected int calc_debuff_params(int param_to)
        {
            if (param_to < 0) return 0;
            return calc_debuff_params()[param_to];
        }
        public List<liveEffects> debuff { get { return _debuff; } set { _debuff = value; } }
        public Dictionary<int, liveEffects> infect { get { return _infect; } set { _infect = value; } }
        public Dictionary<int, liveEffects> reinforce { get { return _reinforce; } set { _reinforce = value; } }
        #endregion
        #region enumGuardianEffectIDs
        internal static IEnumerable<int[]> enumVisibleEffectIDs(IEnumerable<liveEffects> src)
        {
            // Keeps effects that are both effective and visible, exporting each as an int array.
            return src.Where(o2 => o2.is_effective() && o2.visibility).Select(o => o.export());
        }

        public int[][] enumGuardianEffectIDs()
        {
            // Covers every enchant that enumEnchants returns for this guardian, not only buff and
            // debuff.
            var rv = enumVisibleEffectIDs(abilitymisc.enumEnchants(this)).ToArray();
            return rv;
        }
        #endregion

        public virtual void recoverMP()
        {
            // Dead guardians regain nothing; otherwise +2 goes through mp_up, so prevention and
            // the maxmp cap apply.
            if (this.is_dead()) return;

            mp_up(2);
        }

        public override int ai_mode { get { return _ai_mode; } set { _ai_mode = value; } }


        #region 16
        public int level { get; set; }
    }
    #endregion
}
