/*
 * Provides helpers and adapters that let battle calculations treat a guardian as an attacker or as
 * a physical or magical target. The target proxies forward every read, and anydef writes, to the
 * wrapped OAnyGuardian, so changes made through a proxy land on the guardian itself.
 * MagicalTargetProxy swaps the defense stat and its buff for the magical ones and inherits the
 * rest.
 */
using System.Collections.Generic;
using Datapool.Staticdata;
using Datapool;
using Cpx;

namespace jalraren.battle.v20150427
{
    static class IAnyGuardianMethods
    {
        /// <summary>
        /// Only dead == 1 counts as dead and only 0 as live; any other value is neither.
        /// </summary>
        internal static bool is_dead(this IAnyGuardian self){ return self.dead == 1; }
        internal static bool is_live(this IAnyGuardian self){ return self.dead == 0; }
    }

    class AttackProxy : asAttack{
        protected OAnyGuardian self;
        public AttackProxy(OAnyGuardian self){this.self = self;}

        /// <summary>
        /// Unlike the target proxies, these values are stored on the proxy itself and do not read
        /// the wrapped guardian.
        /// </summary>
        public int order { get; set;}
        public int anyatk { get; set;}
        public int atk_buff_debuff { get; set;}
        public int ab_effect_value { get; set;}
        public int elem { get; set;}
        public int elem_atk_buff_debuff { get; set;}
        public int ab_guard_rate { get; set;}
        public int atk_critical_buff_debuff { get; set;}
        public int atk_guard_rate_buff_debuff { get; set;}
        public int ab_critical_rate { get; set;}
    }

    class PhysicalTargetProxy : asTarget
    {
        protected OAnyGuardian self;
        public PhysicalTargetProxy(OAnyGuardian self){this.self = self;}
        
        public int order { get {return self.order;}}
        public virtual int anydef {get{return self.def;} set{self.def=value;}}
        public virtual int def_buff_debuf {get{return self.def_phy_buff_debuf();}}
        public int def_critical_buff_debuff {get {return self.def_critical_buff_debuff;}}
        public int[] elem_pow{get{return self.elem_pow;}}
        public int elem_def_buff_debuff{get{return self.elem_def_buff_debuff;}}
        public int def_guard_rate_buff_debuff{get{return self.def_guard_rate_buff_debuff;}}
        public int def_guard_rate_infected{get{return self.def_guard_rate_infected;}}
        public int def_damage_rate_infected{get{return self.def_damage_rate_infected;}}
        public int maxhp{get {return self.maxhp;}}
        public Dictionary<int, liveEffects> reinforce { get {return self.reinforce;} }
        /// <summary>
        /// Passes false as the second argument; MagicalTargetProxy inherits this unchanged.
        /// </summary>
        public virtual void damagetaking(ref int value){self.damagetaking(ref value, false);}
    }
    
    class MagicalTargetProxy : PhysicalTargetProxy
    {
        public MagicalTargetProxy(OAnyGuardian self):base(self) { }
        public override int def_buff_debuf { get { return self.def_mag_buff_debuf();} }
        public override int anydef
        {
            get {return self.magdef;}
            set {self.magdef = value;}
        }
    }




}
