/*
 * Builds an in-memory battle timeline. Each builder overload returns a wJALRARENTimeLine stamped
 * with the current turn, wave, action id, default ability id, tick time and a counter serial.
 * Calling Append or Dispose on it passes the entry to ADD_TL(JALRARENTimeLine), which merges,
 * prunes, renumbers and stores it in pool. Writes are dropped while temporary_disable is set or
 * after finalization, so InitializeTimeLineBy (or Cleanup) must run first, and getFinalData closes
 * the log again. pause, enable and Override_Ability return IDisposable sessions that put the
 * previous setting back on Dispose.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Ionic.Zlib;
using Ionic.Zip;
using Newtonsoft.Json;
using Datapool;
using LitJson;

namespace jalraren.battle.v20150427
{
	public class CDXTLbuilder{
		public int default_turn;
		protected int default_action_id;
		protected int counter;
		public int last_action_id;
        public int? default_ability_id;
		protected int default_wave;
		public bool temporary_disable;
		protected List<JALRARENTimeLine> pool = new List< JALRARENTimeLine>();
		/// <summary>
		/// Starts true, so a new builder drops every entry until Cleanup or InitializeTimeLineBy
		/// clears it.
		/// </summary>
		protected bool disable_as_readonly_cause_finalized=true;
		internal CDXstorytype[] mustonce = new CDXstorytype[]{CDXstorytype.WAVE_CLEARED,CDXstorytype.STAGE_CLEARED,CDXstorytype.PROMPT};
		protected CDXstorytype[] _clearsign = new CDXstorytype[]{CDXstorytype.STAGE_CLEARED,CDXstorytype.WAVE_CLEARED};
		/// <summary>
		/// ADD_TL scans pool for these types after each insert; when two or more are present, the
		/// earliest one is rewritten as a _WARNING.
		/// </summary>
		protected CDXstorytype[] _finalizers = new CDXstorytype[]{CDXstorytype.HALF_END,CDXstorytype.TURN_END,CDXstorytype.STAGE_CLEARED,CDXstorytype.WAVE_CLEARED};
		internal static readonly CDXstorytype[] bookmarkmarker = new CDXstorytype[]{
			CDXstorytype.BOOKMARK_ANGRYCHECKED,
			CDXstorytype.BOOKMARK_DEATHDROPCHECKED,
			CDXstorytype.BOOKMARK_FINALATK
		};
		/// <summary>
		/// Concatenating an empty array leaves this equal to bookmarkmarker; getFinalData strips
		/// entries of these types from the final output.
		/// </summary>
		private static readonly CDXstorytype[] internalmarker = bookmarkmarker.Concat(new CDXstorytype[]{
		}).ToArray();
		/// <summary>
		/// ADD_TL returns without storing anything while either flag is set.
		/// </summary>
		public bool writedisable{
			get{
				return temporary_disable ||disable_as_readonly_cause_finalized;
			}
		}
		public void set_default_action_id(int value){
			default_action_id = value;
		}
		///
		///  初期化されて呼び出し可能な状態かを返す
		///
		///  <returns> 初期化されて呼び出し可能な状態か
		public bool is_available(){
			return pool != null;
        }
        /// <summary>
        /// Cleanup reopens the builder for writing, and only then are the turn and wave copied from
        /// the game data; the action id stays -1 if Cleanup reset the pool.
        /// </summary>
        public void InitializeTimeLineBy(BattleCorePP self)
        {
			Cleanup();
			default_turn = self.gamedata.turn;
			default_wave = self.gamedata.internalwavepos;
        }

		/// <summary>
		/// Refreshes only turn and wave; pool, flags and counter are left as they are.
		/// </summary>
		internal void synch_wavenum(BattleCorePP self)
		{
            default_turn = self.gamedata.turn;
            default_wave = self.gamedata.internalwavepos;
       }

        public void Cleanup(){
			// Entries and ids are reset only when the previous run was finalized or pool is null;
			// calling Cleanup on an open builder keeps its entries, but the counter still restarts
			// at 1.
			if (pool == null || this.disable_as_readonly_cause_finalized) {
				pool = new List<JALRARENTimeLine> ();
				default_turn = -1;
				default_action_id = -1;
				last_action_id = -1;
			}
			this.disable_as_readonly_cause_finalized = false;
			counter = 1;
		}

		/// <summary>
		/// ビルダー提供S0
		/// </summary>
		/// <returns>The builder.</returns>
		/// <param name="_does">Does.</param>
		/// <param name="side">Side.</param>
		/// <param name="ability_id">Ability identifier.</param>
		/// <param name="who">Who.</param>
		public wJALRARENTimeLine builder(CDXstorytype _does, CDXsidecode side=CDXsidecode.UNKNOWN, int? ability_id=null, int who=-1){
			// Defaults are applied first, so an explicit ability_id argument, assigned later,
			// overrides default_ability_id.
			var newer = new wJALRARENTimeLine (this);
			newer.data.turn = this.default_turn;
			newer.data.action_id = this.default_action_id;
			newer.data.wave = this.default_wave;
			newer.data.who = who;
			newer.data.tltime = DateTime.Now.Ticks;
			// The counter serial is provisional; ADD_TL replaces it with one that follows the last
			// stored entry.
			newer.data.serial = counter++;
			if (this.default_ability_id != null) {
				newer.data.ability_id = this.default_ability_id.Value;
			}
			newer.data.does = _does;
			newer.data.side = side;
			if (ability_id != null) {
				newer.data.ability_id = ability_id;
			}
			return newer;
		}

		/// <summary>
		/// ビルダー提供MISS
		/// </summary>
		/// <param name="who"></param>
		public void publish_TL_MISS(IAnyGuardian who){
			// Resolves to the IAnyGuardian overload with what = 0. Append marks the entry stored,
			// so the Dispose at the end of the using block does not add it a second time.
			using (var log = builder (who, CDXstorytype.DAMAGE, 0)) {
				log.opt = new JALRARENTimeLine.detail{
					is_avoid = true
				};
				log.Append ();
			}
		}

		/// <summary>
		/// ビルダー提供S1
		/// </summary>
		/// <returns>The builder.</returns>
		public wJALRARENTimeLine builder(AnyTeam src, CDXstorytype _does){
			var newer = new wJALRARENTimeLine (this);
			newer.data.turn = this.default_turn;
			newer.data.action_id = this.default_action_id;
			newer.data.wave = this.default_wave;
			newer.data.tltime = DateTime.Now.Ticks;
			newer.data.serial = counter++;
			// With a null team, side and who keep the entry's default values.
			if (src != null) {
				newer.data.side = storylogmisc.as_sidecode (src);
				newer.data.who = -1;
			}
			if (this.default_ability_id != null) {
				newer.data.ability_id = this.default_ability_id.Value;
			}
			newer.data.does = _does;
			return newer;
		}

		/// <summary>
		/// ビルダー提供S2
		/// </summary>
		/// <returns>The builder.</returns>
		/// <param name="what">What.</param>
		/// <param name="ability_id">Ability identifier.</param>
		/// <param name="opt">Opt.</param>
		/// <param name="to">To list of order value to team members.</param>
		public wJALRARENTimeLine builder(IAnyGuardian src, CDXstorytype _does=CDXstorytype.NONE,int what=0,int? ability_id=null,JALRARENTimeLine.detail opt=null,int[] to=null){
			var newer = new wJALRARENTimeLine (this);
			newer.data.turn = this.default_turn;
			newer.data.action_id = this.default_action_id;
			newer.data.tltime = DateTime.Now.Ticks;
			newer.data.wave = this.default_wave;
			newer.data.serial = counter++;
			if (src != null) {
				newer.data.side = storylogmisc.as_sidecode (src);
				newer.data.who = src.order;
			}
			// An explicit ability_id takes precedence over the default, unlike the plain fallback
			// in the other overloads.
			if (ability_id != null) {
				newer.data.ability_id = ability_id.Value;
			} else if (this.default_ability_id != null) {
				newer.data.ability_id = this.default_ability_id.Value;
			}
			if (to != null) {
				// Left null otherwise; ADD_TL then addresses the entry to orders 0 to 3.
				newer.data.to = to;
			}
			newer.data.does = _does;
			newer.data.what = what;
			newer.data.opt = opt;
			return newer;
		}

        public void ADD_TL(_UU_dropItems data, IAnyGuardian who, string to_user)
        {
			var log = builder (who, CDXstorytype.ITEM_CATCH);
			log.data.opt = new JALRARENTimeLine.detail{
				item_id=data.item_id,
				item_num=data.item_num,
				user=to_user
			};
			log.Append ();
			log.Dispose ();
        }

		public void ADD_ENEMY_SPAWN(EnemyGuardian data)
		{
			var log = builder (data, CDXstorytype.ENEMY_SPAWN);
			// data_id is recorded both as what and as opt.data_id; is_quest.Value requires
			// is_quest to have a value.
			log.data.what = data.data_id;
			log.data.opt = new JALRARENTimeLine.detail{
				data_id=data.data_id,
				is_boss = storylogmisc.AsBool(data.is_boss),
				next = data.beforehead,
				is_quest = data.is_quest.Value
			};
			log.data.gdata = teamlogmisc.stateexport (data);
			log.Append ();
			log.Dispose ();
		}

		public void ADD_TL(battlesysteminit_waves_meta_t data,battlesysteminit_waves_meta_t prev){
			// The entry is built with UNKNOWN side and then reassigned to ENEMY. what holds
			// data.sc, and before falls back to 0 when there is no previous wave.
			var log=builder (CDXstorytype.NEXTWAVE, CDXsidecode.UNKNOWN, who: -1);
			log.data.side = CDXsidecode.ENEMY;
			log.data.who = -1;
			log.data.what = data.sc;
			log.data.opt = new JALRARENTimeLine.detail{
				after=data.vn,
				before=prev!=null?prev.vn:0,
				is_bonus=storylogmisc.AsBool(data.as_bonus()),
				is_boss=data.is_bosswave(),
				clear_rule=(int)data.clear_rule(),
				group_id=data._g
			};
			log.Append ();
		}

		public void ADD_TL(liveEffects data,CDXstorytype code,IAnyGuardian whom){
			// Effects with a negative ability id are not logged.
			if (data.ability < 0) {
				return;
			}
			var log=builder (whom, code,data.ability);
			log.data.what = data.ability;
			log.data.ability_id = data.ability;
			log.data.opt = new JALRARENTimeLine.detail{
				after=data.live,
			};
			log.Append ();
		}

		public void Add_PLAYER_STATE(PlayerGuardian data)
		{
			var log = builder (data, CDXstorytype.PLAYER_STATE);
			log.data.gdata = teamlogmisc.stateexport (data);
			log.Append ();
		}
		public void ADD_ENEMY_STATE(EnemyGuardian data)
		{
			var log = builder (data, CDXstorytype.ENEMY_STATE);
			log.data.opt = new JALRARENTimeLine.detail{
				is_boss = storylogmisc.AsBool(data.is_boss),
				is_quest = data.is_quest.Value
			};
			log.data.gdata = teamlogmisc.stateexport (data);
			log.Append ();
		}
		///
		///  現在までのデータをそのまま返す
		/// 
		public JALRARENTimeLine[] peekData(){
			if (pool == null) {
				return null;
			}
			// The array is a copy, but its elements are the pooled objects, so a later merge in
			// ADD_TL can change an entry already returned here.
			return pool.ToArray();
		}
		///
		///  まだ出力しきっていないデータをクリーンアップして完成させて返す
		/// 
		public JALRARENTimeLine[] getFinalData(){
			if (pool == null) {
				return null;
			}
			// From here on writedisable is true and further Append calls are dropped until Cleanup
			// runs.
			this.disable_as_readonly_cause_finalized = true;
			this.disable_as_readonly_cause_finalized = true;
			// Removes bookmark entries in place, so peekData no longer shows them after
			// finalization.
			if (this.pool.Where (o => internalmarker.Any (x => x == o.does)).Count () > 0) {
				IEnumerable<JALRARENTimeLine> filter = this.pool.Where (o => !internalmarker.Any (x=> x==o.does));
				this.pool = filter.ToList();
			}
			if (pool.Count () == 0) {
				return pool.ToArray ();
			}
			return pool.ToArray();
		}
		public void next_action_id(bool force=false){
			// last_action_id follows each stored entry. Example: after storing action 4 this gives
			// 5; without force, calling again before anything is stored gives 5 again, while force
			// also sets last_action_id to 5 so the next call gives 6.
			this.default_action_id = this.last_action_id + 1;
			if(force){
				this.last_action_id=this.default_action_id;
			}
		}

		/// <summary>
		/// 経過を残すのを停止します。
		/// </summary>
		public IDisposable pause(){
			// Intended for a using block: writes are suppressed inside it, and Dispose restores
			// the earlier temporary_disable value, so nested pause and enable blocks unwind
			// correctly.
			var u = new session (this);
			return u.Disabling (true);
		}
        /// <summary>
        /// Enable this instance.
        /// 経過を残すのを再開。
        /// </summary>
        public IDisposable enable()
        {
			var u = new session (this);
			return u.Disabling (false);
        }

		public IDisposable Override_Ability(int ability_id){
			var u = new session (this);
			// While the session is active, builders created through it use ability_id as their
			// default; Dispose restores the previous default, even when that was null.
			return u.Override_Ability (ability_id);
		}

		/// <summary>
		/// Wraps one entry before it is stored. Dispose appends only if Append has not already run,
		/// so a using block or an explicit Dispose stores the entry once.
		/// </summary>
		public class wJALRARENTimeLine :IDisposable {
			public bool stored;
			public wJALRARENTimeLine(CDXTLbuilder parent){
				this._parent = parent;
				this.data = new JALRARENTimeLine ();
			}
			public wJALRARENTimeLine(CDXTLbuilder parent,JALRARENTimeLine newer){
				this._parent = parent;
				this.data = newer;
			}
			public JALRARENTimeLine data{
				get;
				protected set;
			}
			public CDXTLbuilder _parent{get;protected set;}
			public int? ability_id{
				get{
					return this.data.ability_id;
				}
				set{
					this.data.ability_id=value;
				}
			}
			internal Datapool.Staticdata.Ability getAbilitySD(){
				if (this.ability_id == null) {
					return null;
				}
				// The static data table is keyed by the ability id's string form.
				return DATAPOOL.ROOT.Ability [this.ability_id.ToString ()];
			}
			public JALRARENTimeLine.detail opt{
				get{
					return this.data.opt;
				}
				set{
					this.data.opt = value;
				}
			}
			public CDXsidecode side{
				get{
					return this.data.side;
				}
				set{
					this.data.side = value;
				}
			}
			public int[] ids{
				get{
					return this.data.ids;
				}
				set{
					this.data.ids=value;
				}
			}

			/// <summary>
			/// Renumbering this instance that has variant reference.
			/// </summary>
			internal wJALRARENTimeLine renumbering(){
				// Restamps the entry with the builder's current turn, action id, wave and time,
				// and takes a fresh counter serial; side, who and payload are kept.
				this.data.turn = this._parent.default_turn;
				this.data.action_id = this._parent.default_action_id;
				this.data.tltime = DateTime.Now.Ticks;
				this.data.wave = this._parent.default_wave;
                this.data.serial = _parent.counter++;
				return this;
			}

			public void Dispose(){
				if (!this.stored) {
					this.Append ();
				}
			}
			public void Append(){
				this._parent.ADD_TL (this.data);
				// stored is set before Dispose is called, so Dispose does not call Append again.
				this.stored = true;
				this.Dispose ();
			}
		}

		/// <summary>
		/// Each session records only the setting it changes, and Dispose restores that setting.
		/// </summary>
		class session : IDisposable{
			public session(CDXTLbuilder parent){
				this.parent = parent;
			}
			CDXTLbuilder parent;
			bool? old_disable;
			int? old_ability;
			public void Dispose(){
				if (this.old_disable != null) {
					this.parent.temporary_disable = this.old_disable.Value;
				}
				// Only sessions that overrode the ability put the previous default ability back.
				if (this.old_disable == null) {
					this.parent.default_ability_id = this.old_ability;
				}
			}
			public session Disabling(bool newer){
				old_disable = this.parent.temporary_disable;
				this.parent.temporary_disable = newer;
				return this;
			}
			public session Override_Ability(int newer){
				this.old_ability = this.parent.default_ability_id;
				this.parent.default_ability_id = newer;
				return this;
			}
		}

		public void ADD_TL(JALRARENTimeLine datum){
			// The order of steps matters: drop if closed, default the recipients, try to merge,
			// renumber, prune, add, then apply the side effects that depend on the entry type.
			if (this.writedisable) {
				return;
			}
			if (pool == null) {
				return;
			}
			if (datum.to == null) {
				datum.to = new int[]{
					0,1,2,3
				};
			}
			var arr = pool.ToArray ();
			// When the last entry has the same side, who and does, its opt.after is -1 and the new
			// opt.before is -1, the two are joined. Example: the last entry has after = -1, the
			// new one has before = -1 and after = 30; the last entry's after becomes 30 and the
			// new entry is not added.
			if (arr.Count () > 0) {
				var ano = arr.Last();
				if (ano.side == datum.side && ano.who==datum.who && ano.does==datum.does
					&& ano.opt !=null
					&& datum.opt !=null)
				{
					if (ano.opt.after==-1 && ano.opt.after!=null
						&& datum.opt.before==-1 && datum.opt.before!=null
					){
						ano.opt.after = datum.opt.after;
						return;
					}
				}
			}
			// Serial is renumbered to follow the last stored entry, overriding the counter value
			// set by the builder.
			datum.serial = pool.Count > 0 ? pool[pool.Count - 1].serial + 1 : 1;
			// next_action_id derives the next action id from this value.
			last_action_id = datum.action_id;
			if (datum.does == CDXstorytype.RUN_AWAY) {
				// A run-away removes the pending ability use and hit records through storylogmisc
				// before it is added.
				storylogmisc.removelast_as (pool, CDXstorytype.ABILITY_HIT, datum);
				storylogmisc.removelast_as (pool, CDXstorytype.ABILITY_USE, datum);
			}
			this.pool.Add (datum);
			switch (datum.does) {
			case CDXstorytype.TURNCHANGE:
				// TURNCHANGE entries must carry opt.after; it becomes the turn stamped on later
				// entries.
				this.default_turn = datum.opt.after.Value;
				break;
			case CDXstorytype.DEATH:
			case CDXstorytype.DEATH_BOSS:
				//取り逃がされた断末魔を…掃除します。
				if (datum.side == CDXsidecode.ENEMY) {
					// Enemy deaths remove the first ANGRY entry that has the same action id and
					// who.
					var found = this.pool.Where (
						o => o.action_id == datum.action_id
						&& o.who == datum.who
						&& o.does == CDXstorytype.ANGRY
					).FirstOrDefault ();
					if (found != null) {
						this.pool.Remove (found);
					}
				}
				break;
			}
			// Example: the pool holds TURN_END and then HALF_END; TURN_END becomes _WARNING with
			// opt.user "TURN_END", replacing its previous opt.
			var finalers = this.pool.Where (o => this._finalizers.Any (yy => yy == o.does)).ToArray ();
			if (finalers.Count () > 1) {
				finalers [0].opt = new JALRARENTimeLine.detail (){
					user = finalers [0].does.ToString ()
				};
				finalers [0].does = CDXstorytype._WARNING;
			}
		}
		protected wJALRARENTimeLine create_message(IAnyGuardian who, string message,CDXstorytype facility){
			// who may be null; the message text is carried in opt.user.
			var log = this.builder (who,facility);
			log.opt = new JALRARENTimeLine.detail{
				user=message
			};
			return log;
		}
		public void NOTICE_ERROR(string message,IAnyGuardian who=null){
			this.create_message (who, message, CDXstorytype._ERROR).Append ();
		}
		public void NOTICE_WARNING(string message,IAnyGuardian who=null){
			this.create_message (who, message, CDXstorytype._WARNING).Append ();
		}
	}
}
