/*
 * Holds battle result data: dropped items, per-wave context, the state returned after a turn, and
 * ability awakening status. The UU_dropItems copy constructor takes a _UU_dropItems and copies
 * only the four shared fields. This gives a drop without drop_id and got.
 */
using System.Collections.Generic;
using ServerMessage;
using @switch;

namespace jalraren.battle.v20150427
{
    public class UU_dropItems{public UU_dropItems(){}
        public UU_dropItems(_UU_dropItems src){
            this.item_t =  src.item_t;
            this.item_id = src.item_id;
            this.item_num = src.item_num;
            this.rarity = src.rarity;
        }
        public int item_t {get;set;}
        public int item_id {get;set;}
        public int item_num {get;set;}
        /// <summary>
        /// Nullable, so a drop may carry no rarity value.
        /// </summary>
        public int? rarity {get;set;}
    }
    /// <summary>
    /// Adds a drop identifier and a got flag to the base drop; passing an instance to the base copy
    /// constructor strips these two back out.
    /// </summary>
    public class _UU_dropItems : UU_dropItems{public _UU_dropItems(){}
        public int drop_id {get;set;}
        public bool got {get;set;}
    }

    public class wavectx{public wavectx(){}
        public int turn {get;set;}
        public int spc {get; set;}
        public CONSTPARAM.ENUM_wavetype _type {get;set;}
        internal bool is_bonus(){return this._type == CONSTPARAM.ENUM_wavetype.WV_BONUS;}
        internal bool is_boss(){return this._type == CONSTPARAM.ENUM_wavetype.WV_BOSS;}
        /// <summary>
        /// Returns the turn count for every wave type except WV_BONUS, which always yields 0.
        /// </summary>
        internal int spc_actual_total(){
            return (_type != CONSTPARAM.ENUM_wavetype.WV_BONUS) ? turn : 0;
        }
        public override string ToString(){
            return string.Format("[wavectx: turn={0}, spc={1}, type={2},  ]", turn, spc, _type);
        }
    }

    public class getAfterResponse{public getAfterResponse(){}
        public List<JALRARENTimeLine> timeline{get;set;}
        public int nextguardian{get;set;}
        public SingleTurnbattleLogs.GuardianAI nextguardian_ai{get;set;}
        public SingleTurnbattleLogs.currentGuardianState[] player_after{get;set;}
        public SingleTurnbattleLogs.currentGuardianState[] enemy_after{get;set;}
        public abilityAwake[] ability_list{get;set;}
    }

    public class abilityAwake{public abilityAwake(){}
        public int current{get;set;}
        public int awake_to{get;set;}
        public bool maybe_awake{get;set;}
        public bool is_awaked{get;set;}
        public int need_mp{get;set;}
        public int sp{get;set;}
        public bool is_sealed{get;set;}
    }
}
