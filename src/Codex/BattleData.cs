/*
 * Holds the client's view of one battle: stage and room ids, four player guardian slots, enemy
 * guardians and the latest server turn log. Most wave, turn and boss values are read straight from
 * the log assigned through singleLog, whose setter also rebuilds the timeline container. The log
 * must be assigned before any of those values are read. EnemyGuardian_Net and PlayerGuardian_Net
 * each wrap one guardian's server state and join it to static data rows looked up in DATAPOOL. The
 * AI and speed-up toggles live in UniRx reactive properties, so listeners can respond when they
 * change.
 */
using jalraren.battle.v20150427;
using System.Collections;
using Codex.Matching;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using System;
using UnityEngine;

namespace Codex {
	[Serializable]
	public class BattleData {
		public int StageId; 

		public string RoomId;

		public PlayerGuardian_Net[] PlayerGuardians;

		private SingleTurnbattleLogs _singleLog;

		public IEnumerable<int> wavedata;

		/// <summary>
		/// Read from the global DATAPOOL on every access rather than stored in this object.
		/// </summary>
		public MatchingSetting matchingSetting { get{return DATAPOOL.ROOT.matchSetting;} }
		public bool IsSingle { get{return matchingSetting.IsSingle();} }

		public BattleData() {
			// Always four slots. Each starts with a null `after`, so its state-backed members
			// throw until a state is assigned.
			this.PlayerGuardians = new[] { new PlayerGuardian_Net(), new PlayerGuardian_Net(), new PlayerGuardian_Net(), new PlayerGuardian_Net(), };
		}

        public int MaxWave { get { return this.singleLog.maxwave; } }
        public int CurrentWave { get { return this.singleLog.wavenum_visible; } }
        public int CurrentWaveForArea { get { return this.singleLog.wavenum_internal; } }

		/// <summary>
		/// A server value of -1 maps to slot 0, so CurrentGuardian always indexes the array.
		/// NextGuardianIndex is used as it stands.
		/// </summary>
		public int TurnGuardianIndex { get { return singleLog.currentguardian != -1 ? singleLog.currentguardian : 0; } }
		public int NextGuardianIndex { get { return this.singleLog.nextguardian; } }
		public PlayerGuardian_Net NextGuardian { get { return PlayerGuardians[ NextGuardianIndex]; } }
		public PlayerGuardian_Net CurrentGuardian { get { return PlayerGuardians[TurnGuardianIndex]; } }

		public EnemyGuardian_Net[] EnemyGuardians { get; set; }

        public SingleTurnbattleLogs singleLog {
            private get { return this._singleLog; }
            // Each assignment replaces the timeline container with a new one built from the log's
            // timeline. Handlers attached to the previous container do not carry over.
            set {
                this._singleLog = value;
                timeliner = new JALRARENTimelineContainer(_singleLog.timeline);
            }
        }

		public JALRARENTimelineContainer timeliner {get;set;}

		/// <summary>The timeline DoTimeline plays, with the battle player's handlers attached.</summary>
		public JALRARENTimelineContainer AreaTimelines {
			get {
				// Handlers are added only while the list is empty, so repeated reads do not attach
				// them twice.
				if (timeliner.subsccriber.Count == 0) {
					timeliner.subsccriber.AddRange (BattlePlayer.Instance.TimelineHandlers ());
				}
				return timeliner;
			}
		}

        public ResultInfo resultInfo { get; set; }

        /// <summary>
        /// True only on a boss wave past its first part. For example, boss_part 2 gives true and
        /// boss_part 1 gives false.
        /// </summary>
        public bool IsBossStride { get { return this.IsBossWave && this.singleLog.boss_part > 1; } }
        public bool IsBossWave { get { return this.singleLog.is_bosswave;} }
        public bool IsBonus { get { return this.singleLog.is_bonuswave;} }

		public JALRARENTimeLine[] Timeline { get { return singleLog.timeline; } }

        public int SpeedClearNum { get { return singleLog.speedclear_lastturn; } }
        public SingleTurnbattleLogs.GuardianAI NextGuardianAI {get;set;}

        [SerializeField]
        public readonly BoolReactiveProperty activeAI = new BoolReactiveProperty(false);

        public ReactiveProperty<int> activeSpeedUpRP = new ReactiveProperty<int>();

        public int BossPart { get { return singleLog.boss_part; } }

        public bool IsLiveEnemy {
            get {
                return this.singleLog.lives_enemy > 0;
            }
        }

        public int WaveNumInternal { get { return this.singleLog.wavenum_internal; } }

        public int[] BossHps { get { return singleLog.boss_hps;} }

        public class GuardianStates {
            public SingleTurnbattleLogs.currentGuardianState before { get; set; }
            public SingleTurnbattleLogs.currentGuardianState after { get; set; }
        }

        /// <summary>
        /// Only the value 1 counts; 0 or any other value gives false.
        /// </summary>
        public bool IsMaybeBonus { get { return this.singleLog.maybe_bonus == 1; }}

		public long lastTime {
			get {
				// Returns the tltime of the last timeline entry, or 0 when the timeline is empty.
				var target = Timeline.LastOrDefault();
				return target == null ? 0 : target.tltime;
			}
		}

        /// <summary>
        /// Falls back to an empty string when no log is set, so isRoomCreater returns false instead
        /// of throwing.
        /// </summary>
        public string roomCreater {get{ return singleLog != null ? singleLog.creater_uid: string.Empty; }}

        public bool isRoomCreater {get{ return roomCreater.Equals( DATAPOOL.ROOT.uid );} } 

        public int RoomMemberCount() {
            // Counts distinct owners across the four slots. For example, owners A, A, B, B give 2.
            return PlayerGuardians.Select( p => p.owner ).Distinct().Count();
        }

        public Datapool.Staticdata.Stagelist stagelist {
            // The stage row is looked up again on every read.
            get {return DatapoolFinderEx.findById<Datapool.Staticdata.Stagelist, int>(DATAPOOL.ROOT.Stagelist, StageId);}
        }

        public Datapool.Staticdata.Arealist areaList { get { return this.stagelist.AreaList(); } }

        public void SetActiveAI(bool active) {
            this.activeAI.Value = active;
        }

        public bool ActiveAI () {
            return this.activeAI.Value;
        }

        public void SetActiveSpeedUp (int active) {
            this.activeSpeedUpRP.Value = active;
        } 

        public IReadOnlyReactiveProperty<int> ActiveSpeedUp () {
            return this.activeSpeedUpRP;
        }

	}

	[Serializable]
	public class EnemyGuardian_Net {

		public SingleTurnbattleLogs.currentGuardianState after { get; set; }
        public Datapool.Staticdata.Enemy_guardian SD_Guardian { get; set; }

		[ReadOnly]
		[SerializeField]
		int _id = -1;

		[ReadOnly]
		[SerializeField]
		string _name = string.Empty;

		[SerializeField]
		[ReadOnly]
		bool _bossflag;

		public bool isQuest;

		/// <summary>
		/// Copies pos into index and caches the static row's name and ID plus the boss flag into
		/// serialized fields. `after` must be assigned first because `boss` reads from it.
		/// </summary>
		public EnemyGuardian_Net(SingleTurnbattleLogs.currentGuardianState gdata) {
			this.after = gdata;
			this.index = this.after.pos;
            this.SD_Guardian = DatapoolFinderEx.findById<Datapool.Staticdata.Enemy_guardian, int>(DATAPOOL.ROOT.Enemy_guardian, gdata.data_id);
            this._name = SD_Guardian.name;
			this._id = SD_Guardian.ID;
			this._bossflag = this.boss;

			this.isQuest = this.after.is_quest == 1;
		}


		/// <summary>
		/// Comes from the server state, while _id comes from the static row.
		/// </summary>
		public int id { get { return after.data_id; } }
		public string name { get { return SD_Guardian.name; } }
		public int hp { get { return after.hp; } }
		public int maxhp { get { return after.maxhp; } }
		public bool boss { get { return after.is_boss == 1; } }
		/// <summary>The guardian's portrait art, named by its static row's g_icon.</summary>
		public Sprite image { get { return SpriteLoader.loadSprite(SD_Guardian.g_icon); } }
		public int element { get { return SD_Guardian.element; } }
		public List<Datapool.Staticdata.Ability> haveAbility {
			// Ability ids of 0 or below are dropped before lookup. For example, {12, 0, 0} yields
			// one Ability.
			get { return SD_Guardian.ability.Where(a => a > 0).Select(a => DatapoolFinderEx.findById<Datapool.Staticdata.Ability, int>(DATAPOOL.ROOT.Ability,a)).ToList(); }
		}
		public int[] atkmagnify { get { return SD_Guardian.atkmagnify; } }
		public int index { get; set; }
		public bool isAlive { get{return after.hp > 0;} }

	}

    [Serializable]
	public class PlayerGuardian_Net {

		public SingleTurnbattleLogs.currentGuardianState after { get; set; }

        Datapool.Staticdata.Player_guardian sd_guardian;

        public PlayerGuardianInfo playerGuardianInfo;

        public Datapool.Staticdata.Player_guardian SD_Guardian{
        	get{
        		// Looked up by data_id as a string and cached on first read. If `after` later
        		// changes to a different data_id, the old row is kept.
        		if(sd_guardian == null) sd_guardian= DatapoolFinderEx.findById<Datapool.Staticdata.Player_guardian, string>(DATAPOOL.ROOT.Player_guardian, ID);
        		return sd_guardian;
        	}}

		string ID {get{return id.ToString();}}

		public int id { get { return after.data_id; } }
		public string name { get { return after.nameplate; } }
		public int rarity { get { return SD_Guardian.rarity; } }
		public int lv { get; set;}
		public int hp { get { return after.hp; } }
		public int maxhp { get { return after.maxhp; } }
		public int mp { get { return after.mp; } }
		public int aftermp { get { return after.mp; } }
		public int sp { get { return after.sp; } }
		public int maxsp { get { return after.maxsp; } }
		/// <summary>
		/// Attack and defence come from the static row's minimum values; neither the state nor lv
		/// affects them.
		/// </summary>
		public int atk { get { return SD_Guardian.minatk; } }
		public int def { get { return SD_Guardian.mindef; } }
		public int element { get { return SD_Guardian.element; } }
		public int[] abilities { get { return SD_Guardian.ability; } }
		public Datapool.Staticdata.Ability SpSkill { get { return SD_Guardian.SPAbility(); } }
		public string owner { get { return after.owner; } }
		public string rare_msg { get { return SD_Guardian.rare_msg; } }
        public Dictionary<int, string> _rpcmessage;
        public Dictionary<int, string> rpcmsg {
            get  {
                if (_rpcmessage == null) {
                    // Built once per guardian from every Rpcmessage entry, keyed by each message's
                    // ID, with rare_msg added under 999. Dictionary rules apply: a duplicate ID,
                    // or an existing 999, throws.
                    _rpcmessage = DATAPOOL.ROOT.Rpcmessage
                        .ToDictionary(x => x.Value.ID, x => x.Value.message);
                    _rpcmessage.Add(999, rare_msg);
                }
                return _rpcmessage;
            }
        }

		public int index { get; set; }

		/// <summary>
		/// In single play every guardian counts as the player's.
		/// </summary>
		public bool IsMineTurn { get { return this.owner == DATAPOOL.ROOT.uid || BattlePlayer.Instance.battleData.IsSingle; } }

		public bool isAlive { 
			get{ return after.hp>0; } 
		}

		/// <summary>
		/// 0 means manual control, as IsManual reads it.
		/// </summary>
		public IntReactiveProperty aiReactiveP = new IntReactiveProperty(0);

		//About Ai
		public bool IsManual { 
			get{ return this.aiReactiveP.Value == 0; } 
		}

		public IEnumerable<StateAbility> buffAbility () {
			// Each buff is read as [ability id, remaining turns], and entries with an id of 0 or
			// below are skipped. The sequence is lazy, so each enumeration does fresh lookups and
			// creates new StateAbility objects.
			return this.after.buffs
				.Where (b => b[0] > 0)
					.Select( b=>{
						var statusAbility = new StateAbility();
						statusAbility.ability = DatapoolFinderEx.findById<Datapool.Staticdata.Ability,int>(DATAPOOL.ROOT.Ability, b[0]);
							statusAbility.turn = b[1];
							return statusAbility;}); 
		}

		public bool IsSealMP {
			get{
				return buffAbility().Any( t => t.ability.proc == 401);
			}
		}
	}
}
