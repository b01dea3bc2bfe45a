/*
 * Defines one battle log entry and its optional detail payload, exchanged as JSON through
 * Newtonsoft.Json. Properties marked DefaultValueHandling.Ignore are left out of the JSON when
 * they hold null or their default value. side_int and does_int expose enum values as integers and
 * are not serialized. ToString produces a debug form, and detail's ToString output passes through
 * storylogmisc._excludenull.
 */
using System.Linq;
using System;
using Ionic.Zlib;
using Ionic.Zip;
using Newtonsoft.Json;
using Datapool;
using LitJson;
using UnityEngine;

namespace jalraren.battle.v20150427
{
    /// <summary>
    /// 戦闘ログ要素
    /// </summary>
	public class JALRARENTimeLine
    {
		public JALRARENTimeLine(){
			
		}
		public JALRARENTimeLine(CDXstorytype _does){
			this.does = _does;
		}
		/// <summary>
		/// is_endingmarker checks this list, which holds TURN_END and HALF_END.
		/// </summary>
		internal static CDXstorytype[] endingmarkers = new CDXstorytype[]{
			CDXstorytype.TURN_END,
			CDXstorytype.HALF_END
		};
		public string export(){
			// The whole entry is serialized, including the nested opt and gdata, with ignored
			// defaults omitted.
			var text=JsonConvert.SerializeObject(this);
			return text;
		}
		public string import{ set{ var data=JsonConvert.DeserializeObject<JALRARENTimeLine> (value);}}
        /// <summary>
        /// ウェーブ
        /// </summary>
		public int wave{get;set;}
        /// <summary>
        /// ターン
        /// </summary>
		public int turn{ get;set;}
		/// <summary>
		/// Position of the entry in the stored log, starting at 1 and renumbered by the builder on
		/// insert.
		/// </summary>
		public int serial{ get; set;}
		public int action_id{ get; set;}
        /// <summary>
        /// Ticks from DateTime.Now; tltime_str turns them back into a DateTime.
        /// </summary>
        public long tltime { get; set; }
		internal DateTime tltime_str{ get{ return new DateTime(tltime);}}
        /// <summary>
        /// 使用アビリティ
        /// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int? ability_id{ get; set;}
		/// <summary>
		/// Left out of the JSON when null, which many entry types rely on.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public JALRARENTimeLine.detail opt{ get; set;}
        /// <summary>
        /// Team member orders the entry concerns; the builder fills in 0 to 3 when none are given.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] to { get; set; }
		public CDXsidecode side{ get; set;}
        [Newtonsoft.Json.JsonIgnore]
        public int side_int { get { return (int)this.side; } }
        /// <summary>
        /// Order of the acting guardian, or -1 for team-level and wave entries.
        /// </summary>
        public int who { get; set; }
        public int what { get; set; }
        public CDXstorytype does { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public int does_int { get { return (int)this.does; } }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SingleTurnbattleLogs.currentGuardianState gdata { get; set; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] ids { get; set; }
        public int pid { get; set; }
        public int thread { get; set; }
		public override string ToString(){
			return string.Format ("[JALRARENTimeLine:"
			+", {0}/{1}#{2}@{3}, {9}.{11}, does={13}, ability_id={6}, opt={7}, to={8}, what={12}"
				+", gdata={15}, ids={16}]",
				this.wave,this.turn,this.serial,this.action_id,this.tltime,tltime_str,this.ability_id,this.opt,this.to,this.side,
				this.pid,this.who,this.what,this.does,
				this.thread,this.gdata,this.ids
			);
		}
        /// <summary>
        /// 判断記号か？
        /// </summary>
        public bool is_endingmarker(){
			// True only for TURN_END and HALF_END entries.
			return endingmarkers.Any (o => o == this.does);
		}
		/// <summary>
		/// Detail.アビリティを経由して取得される様々な情報だそうだ。
		/// なお字面数はネットワーク下り帯域節約のためめいいっぱい減らしているとのこと。
		/// </summary>
		public class detail {
			/// <summary>
			/// Nearly every member is nullable with Ignore, so only the values an entry actually
			/// sets go over the wire. Readers should therefore test flags with == true, since a
			/// missing flag arrives as null.
			/// </summary>
			public detail(){
				
			}

			/// <summary>
			/// 変化前の値。
			/// </summary>
			/// <value>The before.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int? before { get; set;}
			/// <summary>
			/// 変化後の値。
			/// </summary>
			/// <value>The after.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int? after { get; set;}
			/// <summary>
			/// ダメージ。
			/// </summary>
			/// <value>The damage.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int? damage { get; set;}
			/// <summary>
			/// 連鎖カウント。
			/// </summary>
			/// <value>The chain_count.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int? chain_count { get; set;}
			/// <summary>
			/// クリティカル出現したかどうか。出現しなかったフラグはこないため、判定は(is_critical == true)で行なうこと。
			/// </summary>
			/// <value>The is critical.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public bool? is_critical { get; set;}
			/// <summary>
			/// 回避したかどうか。回避しなかったフラグはこないため、判定は(is_avoid == true)で行なうこと、
			/// </summary>
			/// <value>The is avoid.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public bool? is_avoid { get; set;}
			/// <summary>
			/// レジストしたかどうか。レジストしなかったフラグはこないため、判定は(is_resist == true)で行なうこと。
			/// </summary>
			/// <value>The true resist.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			[System.Obsolete("is_resist")]
			public bool? is_regist { get{ return this.is_resist; }}
			/// <summary>
			/// The obsolete is_regist reads this value, so setting is_resist also fills is_regist
			/// in the JSON.
			/// </summary>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public bool? is_resist { get; set;}
			/// <summary>
			/// ガーディアンのデータマスタID
			/// </summary>
			/// <value>The data_id.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int? data_id { get; set;}
			/// <summary>
			/// ボスかどうか。
			/// </summary>
			/// <value>The is boss.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public bool? is_boss { get; set;}
			/// <summary>
			/// Wave-change entries set this from the wave's bonus flag.
			/// </summary>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public bool? is_bonus { get; set;}
			/// <summary>
			/// 条件判定ルール。
			/// </summary>
			/// <value>The clear rule.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int? clear_rule { get; set;}
			/// <summary>
			/// 場所
			/// </summary>
			/// <value>The area identifier.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int? area_id { get; set;}
            /// <summary>
            /// Enemy-spawn entries copy the guardian's beforehead value here.
            /// </summary>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
            public int? next { get; set; }
			/// <summary>
			/// Wave-change entries store the wave group id here.
			/// </summary>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public long? group_id { get; set;}
			/// <summary>
			/// ドロップアイテム。要素が存在しないことも明確に意味があるので消す時はサーバーとの連絡必須
			/// </summary>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			[System.Obsolete("item_*")]
            public int[][] item_drops { get { return null; } }
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
            public int? item_type { get; set; }
            /// <summary>
            /// Item-catch entries set item_id and item_num from the dropped item.
            /// </summary>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
            public int? item_id{ get; set;}
            /// <value>The item number.</value>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
            public int? item_num { get; set;}
			/// <summary>
			/// Free text: the receiving user for item catches, the message for _ERROR and _WARNING
			/// entries, or the original type name of a finalizer that was demoted to _WARNING.
			/// </summary>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public string user{ get; set;}
			/// <value>The rarity.</value>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int? rarity { get; set;}
			/// <summary>
			/// Not nullable and not marked Ignore, so it is always serialized and is false unless
			/// set.
			/// </summary>
			public bool is_quest{ get; set;}
			/// <summary>
			/// item_drops always reads null here, so its slot is always empty.
			/// </summary>
			public override string ToString ()
			{
				return storylogmisc._excludenull(string.Format ("[detail: before={0}, after={1}, damage={2}, chain_count={3},"
				+" is_critical={4}, is_avoid={5}, is_resist={6}, data_id={7}, is_boss={8}"
				+", is_bonus={9}, clear_rule={10}, area_id={11}"
				+", next={12}, group_id={13}"
				+", item_drops={14}"
				+", item_type={15}, item_id={16}, item_num={17}, user={18}"
				+", is_quest={19}]",
					before, after, damage,chain_count,
					is_critical, is_avoid, is_resist, data_id, is_boss
					,is_bonus,clear_rule,area_id

					,next,group_id
					,this.item_drops
					,item_type,item_id,item_num,user
                    ,is_quest
				));
			}
		}
    }
}
