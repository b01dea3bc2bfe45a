/*
 * Packs one battle event into a compact record: four bytes for side, who, wave and action, two
 * ushorts for value and turn, plus an event code. convert maps a timeline entry to zero or more
 * records through __doesmap, expanding the entry kinds mapped to 0 case by case. serialize turns a
 * record into four ints with the code XOR-masked by the packed bytes, and deserialize and the
 * int-array constructor undo that mask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using nn.battle;

namespace jalraren.battle.v20150427 {
	public class dataCVL {
		/// <summary>
		/// Byte layout: 0 side, 1 who, 2 wave, 3 act.
		/// </summary>
		public byte[] st_b0	= new byte[4];
		/// <summary>
		/// Layout: 0 value, 1 turn.
		/// </summary>
		public ushort[] st_s0	= new ushort[2];

		public byte  side	{ get{return st_b0[0];} internal set{st_b0[0]=value;}}
		public byte   who	{ get{return st_b0[1];} internal set{st_b0[1]=value;}}
		/// <summary>
		/// Kept outside the arrays; serialize stores it masked in the first int.
		/// </summary>
		public CVLtypes  does	{ get; set; }

		/// <summary>
		/// Truncating setter: the int is cast to ushort, so 70000 is stored as 4464.
		/// </summary>
		public int u_value	{ set{this. value=(ushort)value;} }
		public ushort value		{ get{return st_s0[0];} internal set{st_s0[0]=value;}}
		public byte   wave	{ get{return st_b0[2];} internal set{st_b0[2]=value;}}
		public ushort turn		{ get{return st_s0[1];} internal set{st_s0[1]=value;}}
		public byte	  act	{ get{return st_b0[3];} internal set{st_b0[3]=value;}}

		internal JALRARENTimeLine __raw	{ get; set; }

		public dataCVL(JALRARENTimeLine src) {
			__raw	=src;

			// Side is stored plus one, leaving 0 for an unknown side, which who_str relies on.
			side	=(byte)(__raw.side_int+1) ;
			who		=(byte)__raw. who       ;
			// Throws for a kind missing from the map, so callers filter with is_importable first.
			does	=__doesmap[__raw.does];
			// Only the magnitude is kept, so a loss and a gain of the same size look alike.
			value	=(ushort)Math.Abs(__raw.what);
			wave	=(byte)src.wave;
			turn	=(ushort)src.turn;
			act		=(byte)src.action_id;
		}
		/// <summary>
		/// Reads record ii from a serialize-format array: the second int is unpacked into the four
		/// bytes and XORed with the first to recover the code.
		/// </summary>
		internal dataCVL(int[] clear_data, int ii) {
			int top	=ii*chunksize;
			st_b0	=BitConverter.GetBytes(clear_data[top+1]);
			does	=(CVLtypes)(clear_data[top] ^ clear_data[top+1]);
			st_s0	=clear_data.Skip(top+2).Take(2).Select((int o)=>(ushort)o).ToArray();
		}
		public dataCVL() {
		}
		
		/// <summary>
		/// A 0 value marks a kind whose record type depends on its details, handled in convert.
		/// </summary>
		internal static readonly
		Dictionary<CDXstorytype,CVLtypes>
		__doesmap =new Dictionary<CDXstorytype,CVLtypes>(){
			{	CDXstorytype.NEXTWAVE			,	CVLtypes.NEXTWAVE			},
			{	CDXstorytype.ABILITY_USE		,	CVLtypes.FIRE				},
			{	CDXstorytype.CONTINUE			,	CVLtypes.CONTINUE			},
			{	CDXstorytype.HP_UP				,	CVLtypes.HP_UP				},
			{	CDXstorytype.MP_DOWN			,	CVLtypes.MP_DOWN			},
			{	CDXstorytype.MP_UP				,	CVLtypes.MP_UP				},
			{	CDXstorytype.SP_DOWN			,	CVLtypes.SP_DOWN			},
			{	CDXstorytype.SP_UP				,	CVLtypes.SP_UP				},
			{	CDXstorytype.DEATH				,	CVLtypes.DEATH				},
			{	CDXstorytype.DEATH_BOSS			,	CVLtypes.DEATH_BOSS			},
			{	CDXstorytype.TURNCHANGE			,	CVLtypes.TURNCHANGE			},
			{	CDXstorytype.WAVE_CLEARED		,	CVLtypes.WAVE_CLEARED		},
			{	CDXstorytype.STAGE_CLEARED		,	CVLtypes.STAGE_CLEARED		},
			{	CDXstorytype.STATUS_ICON_ADD	,	0							},
			{	CDXstorytype.STATUS_ICON_DEL	,	0							},
			{	CDXstorytype.RUN_AWAY			,	CVLtypes.RUN_AWAY			},
			{	CDXstorytype.DAMAGE				,	0							},
			{	CDXstorytype.ABILITY_HIT		,	0							},
			{	CDXstorytype.SKIP_PARALIZE		,	CVLtypes.PASS_ME			},
			{	CDXstorytype.SKIP_DEAD			,	CVLtypes.PASS_ME			},
			{	CDXstorytype.ANGRY				,	CVLtypes.ANGRY				},
			{	CDXstorytype.PLAYER_STATE		,	0							},
			{	CDXstorytype.ENEMY_SPAWN		,	0							},
			{	CDXstorytype.WAVE_LOSE			,	CVLtypes.WAVE_LOSE			},
			{	CDXstorytype.HALF_END			,	CVLtypes.HALF				},
			{	CDXstorytype.HALF_RESUME		,	CVLtypes.HALF				},
			{	CDXstorytype.ABILITY_DIFFERED	,	0							},
			{	CDXstorytype.ABILITY_PASSIVE	,	0							},
			{	CDXstorytype.REVIVE				,	CVLtypes.REVIVE				},
			{	CDXstorytype.ITEM_DROP			,	CVLtypes.__MAYBECATCH		},
		}	;
		internal static readonly CDXstorytype[]
		__allowtypes	=__doesmap.Keys.ToArray();

		static readonly string[]
		__whomap =new string[]{"PLAYER","ENEMY",}	;
		/// <summary>
		/// Ints per serialized record.
		/// </summary>
		internal static readonly int chunksize=4	;

		internal static IEnumerable<dataCVL> convert(JALRARENTimeLine log1) {
			// A non-zero mapping yields exactly one record with the mapped code.
			if(__doesmap[log1.does]!=0) {
				yield return new dataCVL(log1);
				yield break;
			}
			switch(log1.does) {
			case CDXstorytype.DAMAGE:
			case CDXstorytype.ABILITY_HIT: {
					dataCVL ob1=null;
					if(log1.opt!=null) {
						// A critical yields an extra CRITICAL record first and then falls through,
						// so a critical hit produces two records.
						if(log1.opt.is_critical!=null && log1.opt.is_critical.Value) {
							ob1=new dataCVL(log1);
							ob1. does=CVLtypes.CRITICAL;
							yield return ob1;
						}
						// Avoid or resist ends the entry with a single RESIST record carrying the
						// ability id; the requested ability_id must be present or the cast throws.
						if(log1.opt.is_avoid!=null && log1.opt.is_avoid.Value || log1.opt.is_resist!=null && log1.opt.is_resist.Value) {
							ob1=new dataCVL(log1);
							ob1. does=CVLtypes.RESIST;
							ob1.value=(ushort)log1.ability_id.Value;
							yield return ob1;
							break;
						}
					}
					ob1=new dataCVL(log1);
					if(log1.does==CDXstorytype.ABILITY_HIT) {
						ob1.does=CVLtypes.HIT;
						ob1.value=(ushort)log1.ability_id.Value;
					} else {
						ob1.does=CVLtypes.DAMAGE;
					}
					yield return ob1;
				}	break;
			case CDXstorytype.ABILITY_DIFFERED:
			case CDXstorytype.ABILITY_PASSIVE: {
					dataCVL ob1=new dataCVL(log1);
					ob1.does=CVLtypes.EFFECT_PV;
					ob1.u_value=(int)log1.ability_id;
					yield return ob1;
				}	break;
			case CDXstorytype.STATUS_ICON_ADD: {
					dataCVL ob1=new dataCVL(log1);
					ob1.does=CVLtypes.ATTACH_PSV;
					ob1.u_value=(int)log1.ability_id;
					yield return ob1;
				}	break;
			case CDXstorytype.STATUS_ICON_DEL: {
					dataCVL ob1=new dataCVL(log1);
					ob1.does=CVLtypes.EXPIRE_PSV;
					ob1.u_value=(int)log1.ability_id;
					yield return ob1;
				}	break;
			// A spawn yields two records: the enemy's data id, then its starting hp as HP_UP.
			case CDXstorytype.ENEMY_SPAWN: {
					dataCVL ob1=new dataCVL(log1);
					ob1.does=CVLtypes.ENEMY_SPAWN;
					ob1.u_value=(int)log1.opt.data_id;
					yield return ob1;
					ob1=new dataCVL(log1);
					ob1.does=CVLtypes.HP_UP;
					ob1.u_value=log1.gdata.hp;
					yield return ob1;
				}	break;
			case CDXstorytype.PLAYER_STATE:
				{
					dataCVL ob1=new dataCVL(log1);
					ob1.does=CVLtypes.PLAYER_STATE;
					ob1.u_value=log1.gdata.hp;
					yield return ob1;
				}	break;
			}
		}

		internal static bool is_importable(JALRARENTimeLine src) {
			return __allowtypes.Any((o)=>o==src.does);
		}

		/// <summary>
		/// Every field is in the text, so injectCVL's comparison treats records with equal fields
		/// as duplicates.
		/// </summary>
		public override string ToString() {
			return string.Format(
				"[dataCVL: side={0}, who={1}, does={2}, value={3}, wave={4}, turn={5}, act={6}]",
				side, who, does, value, wave, turn, act);
		}

		/// <summary>
		/// The arrays are copied because MemberwiseClone would leave both records sharing them.
		/// </summary>
		public dataCVL clone() {
			dataCVL ret=(base.MemberwiseClone() as dataCVL);
			ret.st_b0	=(byte[])st_b0.Clone();
			ret.st_s0	=(ushort[])st_s0.Clone();
			return ret;
		}
		
		/// <summary>
		/// Example: code 2 with packed bytes forming 10 gives a first int of 8, and deserialize
		/// recovers 8 XOR 10 = 2.
		/// </summary>
		public int[] serialize() {
			int[] ret=new int[]{
				(int)does,
				BitConverter.ToInt32(st_b0,0),
				st_s0[0],
				st_s0[1],
			};
			ret[0] ^= ret[1]	;	// 2回呼ぶな。復元できなくなるから。

			return	ret	;
		}
		public static dataCVL[] deserialize(int[] clear_data) {
			// Whole records only: a 10-int array yields 2 records and the last 2 ints are ignored.
			dataCVL[] instances=new dataCVL[clear_data.Count()/chunksize];

			for(int ii=0; ii<instances.Length; ii++) {
				instances[ii]=new dataCVL(clear_data,ii);
			}
			return instances;
		}
		
		#region DEBUG

		/// <summary>
		/// Side 1 reads as PLAYER and side 2 as ENEMY, e.g. side 2, who 3 gives "ENEMY3".
		/// </summary>
		internal string who_str { get{
			// simple ver.
			if(side<=0 || who < 0) {
				return "*";
			}
			return __whomap[side-1]+who;
		} }

		#endregion
	}
}
