/*
 * Holds the mutable state of one battle: the preset with its per-wave metadata, the wave history
 * whose last entry carries the current turn, the two teams, the focused player, drops and the
 * compact action log. Timeline access is forwarded through the owning BattleCorePP, so
 * turn_increment and mod_currentplayer need __parent set first. Wave lookups index
 * preset.waves_meta by internalwavepos, where a negative position means no wave has started.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using nn.battle;


namespace jalraren.battle.v20150427 {
	public class ROOT {
		/// <summary>
		/// Owning battle core; the timeline property reads through it and yields null while this is
		/// unset.
		/// </summary>
		internal BattleCorePP __parent	;
		public ROOT() {
		}

		/// <summary>
		/// Compact action log, emptied by resetCVL and filled by injectCVL.
		/// </summary>
		internal List<dataCVL> all_log {
			get;set; }
		public string[] all_log_HUR() {
			return new string[0];
		}

		internal CDXTLbuilder __timeline	{ get{
			if(__parent==null) {
				return null;
			}
			return __parent.__timeline;
		} }

		public string			rpc_owner_id { get; set; }
		internal battlesysteminit_waves_meta_t[] eachwaveinfo	{ get{ if(preset==null) {
				return null;
			}
			return preset.waves_meta; } }
		
		/// <summary>
		/// One entry per wave played; the last entry is the live wave and holds the turn counter.
		/// </summary>
		public List<wavectx> wavehist {
			get;set; }
		/// <summary>
		/// Needs a non-empty wavehist and a timeline. The TURNCHANGE entry is written under the old
		/// turn before anything is bumped, e.g. turn 3 logs turn=3, before=3, after=4, then the
		/// timeline default and the wave both move to 4.
		/// </summary>
		public void turn_increment() {
			wavectx ob1=wavehist.Last();
			CDXTLbuilder.wJALRARENTimeLine ob2=__timeline.builder(CDXstorytype.TURNCHANGE,CDXsidecode.UNKNOWN);

			// The using block disposes the builder once the entry is appended.
			using(ob2){
				ob2.data.action_id=-1;
				ob2.data.turn=ob1.turn;
				ob2.data.opt=new JALRARENTimeLine.detail() {
					before=ob1. turn     ,
					after =ob1. turn + 1 ,
				};
				ob2.Append();
			}
			__timeline.default_turn= ob1.turn + 1 ;
			ob1.turn= ob1.turn + 1 ;
		}
		internal battlesysteminit_waves_meta_t current_wave_meta() {
			return internalwavepos>=0 ?
			preset.waves_meta[ internalwavepos ]
			:null;
		}
		/// <summary>
		/// No bounds check: the caller must make sure a wave follows the current one, or the index
		/// runs past the array.
		/// </summary>
		internal battlesysteminit_waves_meta_t next_wave_meta() {
			return preset.waves_meta[internalwavepos+1];
		}

		/// <summary>
		/// -1 signals that no wave has been entered yet.
		/// </summary>
		public int	turn { get{
			if(wavehist==null || wavehist.Count()==0) {
				return -1;
			}
			return wavehist.Last().turn;
		} }

		public int	previousplayer {get;set;}
		public string		creater_uid {get;set;}

		int _currentplayer;
		public int currentplayer	{ get{ return _currentplayer; } set{ _currentplayer=value; } }
		/// <summary>
		/// Only a real change writes timeline entries, an UNFOCUS for the old player then a FOCUS
		/// for the new one; assigning currentplayer directly records nothing.
		/// </summary>
		public int mod_currentplayer { set {
			if(_currentplayer!=value) {
				__timeline.builder(CDXstorytype.PLAYER_UNFOCUS, CDXsidecode.UNKNOWN, null, _currentplayer).Append() ;
				__timeline.builder(CDXstorytype.PLAYER_FOCUS,   CDXsidecode.UNKNOWN, null, value          ).Append() ;
			}
			currentplayer	=	value ; } }
		public gamephasing	gamestates	{get;set;}

		public battlesysteminit_t preset { get{ return __preset; } }
		internal battlesysteminit_t __preset {get;set;}

		internal PlayerTeam __playerteam		{get;set;}
		public PlayerTeam player{get{return __playerteam;}}
		internal EnemyTeam __enemyteam	{get;set;}
		public EnemyTeam   enemy {get{return __enemyteam;}}

		public List<string> member_uids		{get;set;}


		internal int lastwavenum	{ get{
			return preset.waves_meta[preset.waves_meta.Length-1].vn;
		} }

		public int internalwavepos		{get;set;}

		/// <summary>
		/// Throws while internalwavepos is negative, because current_wave_meta returns null then.
		/// </summary>
		internal int wavepos	{ get{
			return current_wave_meta().vn;
		} }
		
		internal int haveboss { get{
			return preset.waves_meta.Count((o)=>o.is_bosswave());
		} }
		public int wavedata_id {
			get;set; }
		internal int[] boss_hps { get { return preset.boss_hps; } }
		public List<int> defeated_enemy_id {
			get;set; }
		public int guardian_get_exp {
			get;set; }
		/// <summary>
		/// Gold and item lists for one string key of takeitems.
		/// </summary>
		public class UU_takeItems {
			public UU_takeItems() {
			}

			public int dropgold {
				get;set; }
			public List<_UU_dropItems> dropping_items {
				get;set; }
			public List<_UU_dropItems> pickup_items {
				get;set; }
		}
		internal Dictionary<string,UU_takeItems> __takeitems {
			get;set; }
		public	Dictionary
				<string,UU_takeItems>
		takeitems { get { return __takeitems; } }

		public long		enemygroup_id {get;set;}
		/// <summary>The last drop id handed out (impl_alpha1); kept with the battle's state for a resume.</summary>
		public int		last_drop_id {get;set;}
		/// <summary>
		/// Reads and writes the preset's field directly, so a change here is stored in the preset
		/// itself.
		/// </summary>
		internal int	continue_count {
			get{return __preset.cc;}
			set{__preset.cc=value;} }
		/// <summary>
		/// Indexes without a sign check, so internalwavepos must be 0 or more.
		/// </summary>
		internal int maybe_bonus {	get{
			return preset.waves_meta[internalwavepos].cm;
		} }

		public Dictionary<string,List<int>>	meet_enemy_gd {	get;set;	}
	}
}
