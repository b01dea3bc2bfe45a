/*
 * Runs one battle room by holding the shared battle state in gamedata alongside a timeline
 * builder. Each public step (wave load, continue, resume, item catch) restarts the timeline,
 * changes gamedata, then packages the timeline and guardian states into a response object.
 * StartTimeLine has to run before a step records events, because it rebinds the timeline to this
 * instance and restores gamedata's parent link. Setup goes through SingleBattleInit, which calls
 * initializeRoomTransaction to reset gamedata before loadPlayersTeamSD builds the player team;
 * loadNextWave then moves internalwavepos up from -1 and builds each enemy team. Resume data is
 * split into a static part (preset, ids) and a transition part (teams, items, chains), which the
 * import methods put back together.
 */
using PP = jalraren.battle.v20150427;
using SLP = jalraren.battle.v20150427.SingleTurnbattleLogs;
using AWK = jalraren.battle.v20150427.awakemisc1;
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalraren.battle.v20150427
{
	public partial class BattleCorePP
	{
		/// <summary>
		/// Shared by every instance; PSK_surviver passes it to dictionarymisc.Percentage for the
		/// revive roll.
		/// </summary>
		internal static readonly Random unimportant = new System.Random ();

		public const int INTERNAL_PARALIZED = -2;
		public const int INTERNAL_CONFUSED = -3;
		/// <summary>
		/// Every player guardian built by loadPlayersTeamSD starts with this MP.
		/// </summary>
		public const int INITIAL_PLAYER_GUARDIAN_MP = 5;
		public const string version = "10668:ff96442d5423";

		/// <summary>
		/// Collects events for the current step; most public steps reset it through StartTimeLine
		/// and read it back with getFinalData.
		/// </summary>
		internal CDXTLbuilder __timeline = new CDXTLbuilder ();

		/// <summary>
		/// Snapshot of gamedata.currentplayer taken by initialCurrentTurnLog at the start of a
		/// step; the log reports it as currentguardian, while nextguardian carries the value after
		/// the step.
		/// </summary>
		internal int last_currentplayer;

		public string room_id {
			get;
			set;
		}

		public int stage_id {
			get;
			set;
		}

		public ROOT gamedata {
			get;
			set;
		}

		public JALRARENTimeLine[] getTimeLineData ()
		{
			return __timeline.getFinalData ();
		}

		public void Cleanup ()
		{
			__timeline.Cleanup ();
		}


		/// <summary>
		/// Restarts the timeline before reading both teams' states and the AI suggestion, so the
		/// returned timeline holds only events produced during this call.
		/// </summary>
		public getAfterResponse getCurrentState ()
		{
			var self = this;
			StartTimeLine ();

			var s1 = self.gamedata.player.enumerateAllGuardiansStates ();
			var s2 = self.gamedata.enemy.enumerateAllGuardiansStates ();
			var s3 = nextguardian_ai_think ();

			writetimelinelog (__timeline.getFinalData ());

			return new getAfterResponse () {
				timeline = __timeline.getFinalData ().ToList (),
				nextguardian_ai = s3,
				nextguardian = gamedata.currentplayer,
				player_after = s1,
				enemy_after = s2,
				ability_list = AWK.build_response_AbilityList (this),
			};
		}

		private void writetimelinelog (PP.JALRARENTimeLine[] dlogs)
		{
			if (dlogs == null)
				return;
		}

		/// <summary>
		/// Rebuilds a timeline for a client resuming mid-battle. Enemy spawns and a SCREEN_RESUME
		/// marker come first, then the prompt or half-end sequence that matches the saved phase.
		/// </summary>
		public SLP getResumeData ()
		{
			initialCurrentTurnLog ();
			StartTimeLine ();

			// ENEMY_SPAWNが抜けているのでここに
			foreach (var e in gamedata.enemy.g) 
				this.__timeline.ADD_ENEMY_SPAWN (e);

			this.__timeline.builder (
				CDXstorytype.SCREEN_RESUME
			).Append ();

			// HALF_1_PLAYER, INITIAL, NEED_NEXTWAVE and PLAYER_WIN all replay the player prompt;
			// HALF_2_ENEMY replays the half end, and any other phase uses the safe half-end
			// variant.
			switch (gamedata.gamestates) {
			case gamephasing.HALF_1_PLAYER:
				battlesequenceimpl.PromptTLProc (this);
				break;
			case gamephasing.INITIAL:
			case gamephasing.NEED_NEXTWAVE:
				battlesequenceimpl.PromptTLProc (this);
				break;
			case gamephasing.HALF_2_ENEMY:
				battlesequenceimpl.HalfEndTLProc (this);
				break;
			case gamephasing.PLAYER_WIN:
				battlesequenceimpl.PromptTLProc (this);
				break;
			default:
				battlesequenceimpl.SafeHalfEndTLProc (this);
				break;
			}
			// The log is built after the sequence so its timeline includes the replayed events;
			// the player state is then replaced with a fresh snapshot and the enemy state is
			// added.
			var r = buildCurrentTurnResultLog ();
			r.player_after = gamedata.player.enumerateAllGuardiansStates ();
			r.enemy_after = gamedata.enemy.enumerateAllGuardiansStates ();
			return r;
		}

		/// <summary>
		/// Works like getResumeData but does not re-add enemy spawns, and only HALF_1_PLAYER gets
		/// the prompt; every other phase goes to SafeHalfEndTLProc.
		/// </summary>
		public SLP getResumeMultiplay ()
		{
			initialCurrentTurnLog ();
			StartTimeLine ();

			this.__timeline.builder (
				CDXstorytype.SCREEN_RESUME
			).Append ();

			if (gamedata.gamestates == gamephasing.HALF_1_PLAYER) {
				battlesequenceimpl.PromptTLProc (this);
			} else {
				battlesequenceimpl.SafeHalfEndTLProc (this);
			}
			var r = buildCurrentTurnResultLog ();
			r.player_after = gamedata.player.enumerateAllGuardiansStates ();
			r.enemy_after = gamedata.enemy.enumerateAllGuardiansStates ();
			return r;
		}

		/// <summary>
		/// Distinct keeps the first occurrence of each value, so repeated -1 markers for bonus
		/// waves collapse; for example 1, 2, -1, 3, -1 becomes 1, 2, -1, 3.
		/// </summary>
		public IEnumerable<int> buildWaveNumberList ()
		{
			return (
				enumstagenumber ().Distinct ()
			);
		}

		/// <summary>
		/// The first pass numbers played waves from wavehist, counting up from 1 and yielding -1
		/// for bonus waves without advancing the count; it stops after a boss wave. Its break ends
		/// only that pass. The second pass then covers unplayed waves, yielding each entry's vn (0
		/// becomes -1) and stopping after the first entry whose t is 3. Example: history normal,
		/// bonus, normal yields 1, -1, 2.
		/// </summary>
		internal IEnumerable<int> enumstagenumber ()
		{
			var number = 1;

			foreach (var hist1 in gamedata.wavehist) {
				if (hist1.is_boss ()) {
					yield return number;
					break;
				}
				yield return hist1.is_bonus () ? -1 : number++;
			}

			foreach (var hist1 in gamedata.eachwaveinfo.Skip (gamedata.wavehist.Count ())) {
				if (hist1.t == 3) {
					yield return hist1.vn;
					break;
				}
				yield return hist1.vn == 0 ? -1 : hist1.vn;
			}
		}

		/// <summary>
		/// Returns the first waves_meta entry whose t is 3, or null if there is none; the null
		/// check keeps later matches from replacing the first.
		/// </summary>
		internal battlesysteminit_waves_meta_t getBossInitial ()
		{
			battlesysteminit_waves_meta_t bossinfo = null;

			for (int i = 0; i < gamedata.preset.waves_meta.Length; i++) {
				battlesysteminit_waves_meta_t hist1 = gamedata.preset.waves_meta [i];
				if (bossinfo == null && hist1.t == 3) {
					bossinfo = hist1;
				}
			}
			return bossinfo;
		}

		/// <summary>
		/// The static half of resume data, paired with export_modified; import_static restores it.
		/// </summary>
		public ResumedataStatic export_static ()
		{
			return new ResumedataStatic () {
				preset = gamedata.__preset,
				stage_id = stage_id,
				room_id = room_id,
			};
		}

		/// <summary>
		/// Chain values are exported per team in the order player, enemy, which import_chain reads
		/// back by index.
		/// </summary>
		public ResumedataTransition export_modified ()
		{
			return new ResumedataTransition () {
				stage_id = stage_id,
				room_id = room_id,
				player = gamedata.player.g,
				enemy = gamedata.enemy.g,
				gamedata = gamedata,
				takeitems = gamedata.takeitems.ToArray (),
				chain = export_chain (),
			};
		}

		/// <summary>
		/// Needs gamedata to exist already, because it writes the preset into it.
		/// </summary>
		public void import_static (ResumedataStatic sd)
		{
			stage_id = sd.stage_id;
			room_id = sd.room_id;
			gamedata.__preset = sd.preset;
		}

		internal int[][] export_chain ()
		{
			return new int[][] {
				gamedata.player.export_chain (),
				gamedata.enemy.export_chain (),
			};
		}

		/// <summary>
		/// Expects chain[0] for the player team and chain[1] for the enemy team, matching
		/// export_chain; the team wrappers must already be rebuilt.
		/// </summary>
		internal void import_chain (ResumedataTransition src)
		{
			gamedata.__playerteam.import_chain (src.chain [0]);
			gamedata.__enemyteam.import_chain (src.chain [1]);
		}

		/// <summary>
		/// Rebuilds the team wrappers around the saved guardian arrays before import_chain, which
		/// writes into __playerteam and __enemyteam. Guardians' __parent links are left as they
		/// were loaded.
		/// </summary>
		public void import_modified (ResumedataTransition mod)
		{
			gamedata = mod.gamedata;
			stage_id = mod.stage_id;
			room_id = mod.room_id;
			gamedata.__playerteam = new PlayerTeam () {
				g = mod.player,
			};
			gamedata.__enemyteam = new EnemyTeam () {
				g = mod.enemy,
			};
			import_chain (mod);
			// Converts takeitems back to a dictionary keyed by user id, the form that
			// catchDroppedItems and getResult index into.
			gamedata.__takeitems = mod.takeitems.ToDictionary (o1 => o1.Key, o1 => o1.Value);
		}

		/// <summary>
		/// Full restore from both halves. It points every player guardian and each non-null enemy
		/// back to this instance, so null enemy slots are allowed but player entries must be
		/// non-null.
		/// </summary>
		public void import_data (ResumedataStatic sd, ResumedataTransition mod)
		{
			gamedata = mod.gamedata;
			stage_id = mod.stage_id;
			room_id = mod.room_id;
			gamedata.__preset = sd.preset;
			foreach (var p in mod.player) {
				p.__parent = this;
			}
			foreach (var e in mod.enemy) {
				if (e != null)
					e.__parent = this;
			}
			gamedata.__playerteam = new PlayerTeam () {
				g = mod.player,
			};
			gamedata.__enemyteam = new EnemyTeam () {
				g = mod.enemy,
			};
			import_chain (mod);
			gamedata.__takeitems = mod.takeitems.ToDictionary (o1 => o1.Key, o1 => o1.Value);
		}

		internal void initialCurrentTurnLog ()
		{
			last_currentplayer = gamedata.currentplayer;
		}

		public SLP currentTurnResult {
			get;
			protected set;
		}

		/// <summary>
		/// Indexes with internalwavepos, so it throws while the position is still -1, before the
		/// first loadNextWave.
		/// </summary>
		public clear_rule_e getCurrentWaveClearRule ()
		{
			return gamedata.eachwaveinfo [gamedata.internalwavepos].clear_rule ();
		}

		public battlesysteminit_waves_meta_t getCurrentWaveType ()
		{
			return gamedata.eachwaveinfo [gamedata.internalwavepos];
		}

		/// <summary>
		/// Builds a log without running any sequence; its timeline is whatever was recorded since
		/// the last StartTimeLine.
		/// </summary>
		public SLP createZeroResponse ()
		{
			initialCurrentTurnLog ();
			return buildCurrentTurnResultLog ();
		}

		/// <summary>
		/// Walks the non-bonus waves, adding each wave's spc budget and subtracting its actual
		/// turns. If the running remainder reaches zero or below, the method returns -1. Example:
		/// spc 5 with 3 actual leaves 2, then spc 4 with 6 actual leaves 0, so it returns -1. With
		/// no non-bonus history it returns 0.
		/// </summary>
		public int turn_last_speedclear ()
		{
			var rest = 0;
			foreach (var hist1 in gamedata.wavehist) {
				if (hist1._type == CONSTPARAM.ENUM_wavetype.WV_BONUS)
					continue;
				rest -= hist1.spc_actual_total ();
				rest += hist1.spc;
				if (rest <= 0)
					return -1;
			}
			return rest;
		}

		/// <summary>
		/// A result of 0 arises only with no non-bonus history, because any wave that leaves 0
		/// returns -1.
		/// </summary>
		public bool allow_speedclear ()
		{
			return turn_last_speedclear () >= 0;
		}

		/// <summary>
		/// Throws while internalwavepos is -1, because it indexes eachwaveinfo. nextguardian_ai is
		/// a zeroed placeholder that loadNextWave overwrites.
		/// </summary>
		internal SLP buildCurrentTurnResultLog ()
		{
			var wave = gamedata.eachwaveinfo [gamedata.internalwavepos];
			var rule = getCurrentWaveClearRule ();
			// On waves with a boss rule, a dead boss reports zero enemy lives even if other
			// enemies are still alive.
			var bossdefeated = (rule == clear_rule_e.CLEAR_RULE_BOSSABORT || rule == clear_rule_e.CLEAR_RULE_BOSSONLY)
				&& !gamedata.enemy.is_bosslive ();
			var states = gamedata.player.enumerateAllGuardiansStates ();

			return new SLP () {
				rid = room_id,
				turn = gamedata.turn,
				lives_player = gamedata.player.lives,
				creater_uid = gamedata.creater_uid,
				lives_enemy = bossdefeated ? 0 : gamedata.enemy.lives,
				wavenum_internal = gamedata.internalwavepos,
				wavenum_visible = gamedata.wavepos,
				__wavetype = wave.t,
				currentguardian = last_currentplayer,
				nextguardian = gamedata.currentplayer,
				boss_hps = gamedata.boss_hps,
				boss_part = wave.bn,
				maxwave = gamedata.lastwavenum,
				speedclear_lastturn = turn_last_speedclear (),
				nextguardian_ai = new SLP.GuardianAI () {
					ability_id = 0,
					enemy_index = 0,
					friend_index = 0,
					ai_mode = 0,
				},
				player_after = states,
				maybe_bonus = gamedata.maybe_bonus,
				timeline = __timeline.getFinalData (),
				guardian_t_cache = gamedata.preset.guardian.Select (o => o == null ? null : o._params).ToArray (),
				stage_id = stage_id,
				room_id = room_id,
			};
		}

		/// <summary>
		/// Maps an enemy's planned next ability and target, with the enemy's own slot as the
		/// source.
		/// </summary>
		private static angryindicateinfo convertAngryinfo (PP.EnemyGuardian self)
		{
			return new angryindicateinfo () {
				ability_id = self.routine.nextability,
				to = self.routine.target,
				from = self.order,
			};
		}

		/// <summary>
		/// Binds the timeline to this instance, restores gamedata's parent link and rewinds the
		/// avoidcheatlogs state; it runs before a step records anything.
		/// </summary>
		public void StartTimeLine ()
		{
			__timeline.InitializeTimeLineBy (this);
			gamedata.__parent = this;
			avoidcheatlogs.rewindCVL (this);
		}

		/// <summary>
		/// Runs after all events of a step are recorded, so the stored log and the timeline given
		/// to injectCVL are complete.
		/// </summary>
		internal void completionCurrentTurnLog ()
		{
			currentTurnResult = buildCurrentTurnResultLog ();
			avoidcheatlogs.injectCVL (this, currentTurnResult.timeline);
		}

		/// <summary>
		/// The index wraps around the team: with 4 guardians, index 3 moves to 0. An empty team
		/// makes the modulo throw DivideByZeroException.
		/// </summary>
		protected void nextposition_guardian ()
		{
			gamedata.previousplayer = gamedata.currentplayer;
			gamedata.mod_currentplayer = (gamedata.currentplayer + 1) % gamedata.player.g.Length;
		}

		protected IAnyGuardian spotted_guardian {
			get { return gamedata.player [gamedata.currentplayer]; }
		}

		// take and gold items

		public itemCatchResponse catchDroppedItems (int[] item_ids, string to_user)
		{
			// Converts the ids to strings so both overloads share the parsing in the object[]
			// version.
			return catchDroppedItems (item_ids.Select (ob => ob.ToString ()).ToArray (), to_user);
		}

		/// <summary>
		/// For each id, marks the matching dropping item of to_user as got, logs it once per
		/// guardian that user owns, then files it by item_t. Types 1 to 7 go to pickup_items, type
		/// 8 turns into gold, SP, HP or MP through the item data's method, and any other type
		/// throws. Unknown ids and items already got are skipped, so repeating an id has no effect.
		/// to_user must be a key of takeitems.
		/// </summary>
		public itemCatchResponse catchDroppedItems (object[] item_ids, string to_user)
		{
			foreach (var oiid in item_ids) {
				// The action id advances for every id, including ids that are skipped further
				// down.
				__timeline.next_action_id ();

				// Formatting and then parsing accepts both ints and strings; a non-numeric value
				// throws FormatException.
				var iid = int.Parse (string.Format("{0}", oiid));

				if (!gamedata.takeitems [to_user].dropping_items.Any (o => o.drop_id == iid)) {
					Console.Error.WriteLine (iid + ":not found");
					continue;
				}

				var getd = gamedata.takeitems [to_user].dropping_items.Where (o => o.drop_id == iid).FirstOrDefault ();
				if (getd == null || getd.got == true)
					continue;


				// The item is marked before the type switch, so an unknown type that throws still
				// leaves it taken.
				getd.got = true;

				foreach (var p in gamedata.player.g.Where (o => o.owner == to_user)) {
					__timeline.ADD_TL (getd, p, to_user);
				}

				switch (getd.item_t) {
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
					getd.got = true;
					gamedata.takeitems [to_user].pickup_items.Add (getd);
					break;
				case 8:
					var possibleID = DatapoolFinder.findbyID (DATAPOOL.ROOT.Item, getd.item_id);

					// コイン
					switch (possibleID.method) {
					case 1:
						gamedata.takeitems [to_user].dropgold += getd.item_num;
						break;
					case 5:
						raiseSPcauseCatchOrbs (to_user, getd.item_num);
						break;
					case 6:
						raiseHPcauseCatchItems (to_user, getd);
						break;
					case 7:
						raiseMPcauseCatchItems (to_user, getd);
						break;
					}

					break;
				default:
					throw new Exception ("PP版では使えないアイテム分類:" + getd.item_t);
				}

			}

			return new itemCatchResponse () {
				myboxnums = gamedata.takeitems [to_user].pickup_items.Count (),
				player_after = gamedata.player.enumerateAllGuardiansStates (),
				timeline = __timeline.getFinalData (),
				drop_items = ((List<_UU_dropItems>)gamedata.takeitems [to_user].pickup_items).Select (src => new UU_dropItems (src) as UU_dropItems).ToArray (),
			};
		}

		/// <summary>
		/// Yields two entries for each reward key that does not start with '*': the first
		/// luck_reward and the first luckb_reward, or null for each one that is missing or empty. A
		/// null clear_rewards is replaced with an empty dictionary on first enumeration.
		/// </summary>
		internal IEnumerable<battlesysteminit_reward_item_t> get_all_luck_rewards ()
		{
			if (gamedata.preset.clear_rewards == null) {
				gamedata.preset.clear_rewards = new Dictionary<string, battlesysteminit_reward_UU_t> ();
				yield break;
			}
			foreach (var uid in gamedata.preset.clear_rewards.Keys) {
				if(uid[0] == '*')
					continue;
				var chunk = gamedata.preset.clear_rewards [uid];
				yield return chunk.luck_reward != null && chunk.luck_reward.Length > 0 ? chunk.luck_reward [0] : null;
				yield return chunk.luckb_reward != null && chunk.luckb_reward.Length > 0 ? chunk.luckb_reward [0] : null;
			}
		}

		/// <summary>
		/// Returns null for a user with no takeitems entry. The reward code has four rows. On
		/// PLAYER_WIN, row 0 holds exp, gold, the no-continue flag, the speed-clear flag and a
		/// checksum XORed with stage_id; row 1 holds the dropped q values; row 2 holds the defeated
		/// enemy ids. Row 3 holds encoded logs on a win or a loss when all_log exists.
		/// </summary>
		public ResultInfo getResult (string to_user)
		{
			var no_continued = gamedata.continue_count == 0;
			var no_rewards = gamedata.preset.clear_rewards == null || gamedata.preset.clear_rewards.Count () == 0;
			if (!gamedata.takeitems.ContainsKey (to_user))
				return null;
			var c = no_rewards
				? new ResultInfo () {
					dropped = new ResultItemInfo[0],
				}
				: new ResultInfo () {
					dropped = gamedata.takeitems [to_user].pickup_items.ToArray ().convert_dropItems (),
					rewardgetcode = null as int[][],
				};

			if (gamedata.gamestates == gamephasing.PLAYER_WIN) {

				var code1 = new int[] {
					gamedata.guardian_get_exp,
					gamedata.takeitems [to_user].dropgold,
					no_continued.AsInt(),
					allow_speedclear ().AsInt (),
					(guardiandata_checksum () ^ stage_id),
				};
				// When there are no clear rewards, dropped is empty, so this row is empty too.
				var code2 = c.dropped.Select (o => o.q).ToArray ();
				var code3 = gamedata.defeated_enemy_id.ToArray ();
				c.rewardgetcode = new int[][] {
					code1, code2, code3, null,
				};
			} else {
				c.rewardgetcode = new int[4][];
			}
			if (gamedata.all_log != null) {
				if (gamedata.gamestates == gamephasing.PLAYER_WIN || gamedata.gamestates == gamephasing.PLAYER_LOSE) {
					c.rewardgetcode [3] = avoidcheatlogs.ToInt (gamedata.all_log).ToArray ();
				}
			}

			return c;
		}

		/// <summary>
		/// XORs each value after shifting it left by i mod 32 and OR-ing in a right shift by the
		/// remainder of 32. C# masks shift counts to five bits, so at i = 0 both shifts are 0 and
		/// the value passes through unchanged. Example: {1, 1} gives 1 ^ 2 = 3; an empty chunk
		/// gives 0.
		/// </summary>
		internal void tinychecksumv1 (int[] chunk, out int sum)
		{
			sum = 0;
			for (int i = 0; i < chunk.Length; i++) {
				var chx = chunk [i];
				var rop = i % 32;
				var rotated = (chx << rop) | (chx >> (32 - rop));
				sum ^= rotated;
			}
		}

		internal int guardiandata_checksum ()
		{
			// Null guardian slots count as level 0, so later entries keep their positions and
			// their shift amounts.
			var cleanedup = gamedata.__preset.guardian.Select (o => o == null ? 0 : o._params.level).ToArray ();
			int b;
			tinychecksumv1 (cleanedup, out b);
			return b;
		}

		/// <summary>
		/// Discards the chosen ability and indexes and keeps only the packaged AI info.
		/// </summary>
		public SLP.GuardianAI nextguardian_ai_think ()
		{
			int ua, ut, uf;
			return nextguardian_ai (out ua, out ut, out uf);
		}

		/// <summary>
		/// autoPlayAlgorithm fills the out values from gamedata, and build_ai_info packages the
		/// same values.
		/// </summary>
		public SLP.GuardianAI nextguardian_ai (out int use_ability, out int enemy_index, out int friend_index)
		{
			use_ability = 0;
			enemy_index = 0;
			friend_index = 0;
			automaticimpl.autoPlayAlgorithm (gamedata, out use_ability, out enemy_index, out friend_index);

			return automaticimpl.build_ai_info (gamedata, use_ability, enemy_index, friend_index);
		}

		public void update_ai_mode (int player_index, int mode)
		{
			automaticimpl.update_mode (gamedata, player_index, mode);
		}

		// misc


		public static void debuglogging (params object[] data)
		{
		}

		// Setup.

		public void SingleBattleInit (int stage_id, battlesysteminit_t scenario, PP.ROOT gamedata = null, string roomname = "single", bool fakemulti = false)
		{

			// Has to come first: it creates or adopts gamedata and clears takeitems before
			// loadPlayersTeamSD adds an entry per owner.
			initializeRoomTransaction (roomname, stage_id, scenario, gamedata);
			// An mmode of 3 forces fakemulti on regardless of the argument and also sets the
			// team's fakemultimode.
			if (scenario.mmode == 3) {
				fakemulti = true;
			}

			this.gamedata.__parent = this;

			var players1 = battlesysteminit_waves_meta_t_misc.enum_player_guardians (scenario);
			var player1_uid = battlesysteminit_waves_meta_t_misc.enum_player_uid (scenario);

			loadPlayersTeamSD (
				players1,
				player1_uid
			);

			this.gamedata.player.fakemultimode = scenario.mmode == 3;

			// Assumes four player guardians and four scenario guardians; fewer makes the indexing
			// throw.
			if (fakemulti) {
				for (int i = 0; i < 4; i ++)
					(this.gamedata.player [i] as PlayerGuardian).nameplate = scenario.guardian [i].oname;
			}

			avoidcheatlogs.resetCVL (this);
			// Runs only after the player team exists, so gear abilities have guardians to attach
			// to.
			guardian_gear_ability_misc.install_gear_ability (scenario, this.gamedata);
		}

		/// <summary>
		/// Resets the per-battle fields of a new or passed-in gamedata. Setting internalwavepos to
		/// -1 makes the first loadNextWave move to wave 0. The creator uid is the first entry of
		/// the first guardian_order row.
		/// </summary>
		public void initializeRoomTransaction (string room_id, int stage_id, battlesysteminit_t init, PP.ROOT gamedata = null)
		{
			guardian_gear_ability_misc.set_normal_mode (this);

			this.room_id = room_id;
			this.stage_id = stage_id;
			this.gamedata = gamedata == null ? new PP.ROOT () : gamedata;
			this.gamedata.__preset = init;

			this.gamedata.internalwavepos = -1;
			this.gamedata.currentplayer = 0;

			this.gamedata.__takeitems = new Dictionary<string, PP.ROOT.UU_takeItems> ();

			this.gamedata.creater_uid = init.guardian_order [0] [0];
			this.gamedata.continue_count = 0;
			this.gamedata.wavehist = new List <wavectx> ();
			this.gamedata.gamestates = gamephasing.INITIAL;
			this.gamedata.defeated_enemy_id = new List<int> ();
			this.gamedata.meet_enemy_gd = new Dictionary<string, List<int>> ();

			var readcell = DatapoolFinder.findbyArea (DATAPOOL.ROOT.Areainfo, stage_id);
			// An area whose stage_id is 1 uses the requested stage_id for wave data; any other
			// value replaces it.
			var wavedata_id_changable = readcell.stage_id == 1 ? stage_id : readcell.stage_id;

			this.gamedata.wavedata_id = wavedata_id_changable;

			// Starts the timeline so the icon and preview events are recorded; with
			// internalwavepos at -1, the preview shows wave 0.
			StartTimeLine ();
			export_current_guardian_icons_passives ();
			export_nextwave_enemy ();
		}

		/// <summary>
		/// Builds player guardians from the non-null parameter entries. j counts only the guardians
		/// actually built, so owner_uids and order are read by position among non-null entries, not
		/// by slot. The default owner list has four "0" entries. Each new owner gets one empty
		/// takeitems entry.
		/// </summary>
		public void loadPlayersTeamSD (INurtureGuardianParams[] currentparams, string[] owner_uids)
		{
			var playerTeam = new List <PlayerGuardian> ();

			if (owner_uids == null) {
				owner_uids = new string[] {
					"0",
					"0",
					"0",
					"0",
				};
			}

			gamedata.member_uids = new List <string> ();

			gamedata.currentplayer = -1;

			for (int i = 0,j=0; i < currentparams.Count (); i ++) {
				if (currentparams [i] == null)
					continue;
				var gid = currentparams [i].data_id;

				var glist = DatapoolFinder.findbyID (DATAPOOL.ROOT.Player_guardian, gid);

				var guardian = currentparams [i];

				var fg = new PlayerGuardian () {
					__parent = this,
					owner = owner_uids [j],
					order = j,
					mp = BattleCorePP.INITIAL_PLAYER_GUARDIAN_MP,
				};
				// instantiate runs inside a timeline pause scope that ends when the using block
				// disposes it.
				using (var pause = __timeline.pause ()) {
					fg.instantiate (guardian, glist);
				}

				fg.last_awake_times = 0;
				fg.awake_bias = 0;
				fg.awake_attnu = 1;
				fg.awake_num = 0;

				playerTeam.Add (fg);

				if (gamedata.member_uids.Contains (owner_uids [j]) == false) {
					gamedata.member_uids.Add (owner_uids [j]);

					gamedata.__takeitems.Add (owner_uids [j], new PP.ROOT.UU_takeItems () {
						dropgold = 0,
						dropping_items = new List <_UU_dropItems> (),
						pickup_items = new List <_UU_dropItems> (),
					});
				}
				j ++;
			}
			gamedata.__playerteam = new PlayerTeam () {
				g = playerTeam.ToArray (),
			};
		}

		/// <summary>
		/// Stats come from build_as_enemy at the given level, while glist is the enemy guardian
		/// record.
		/// </summary>
		internal EnemyGuardian createEnemySD (int gid, int pos, int level)
		{
			var playerg = guardian_data_extractor.build_as_enemy (gid, level);
			var glist = DatapoolFinder.findbyID (DATAPOOL.ROOT.Enemy_guardian, gid);

			var chunk = new EnemyGuardian () {
				__parent = this,
				order = pos,
			};
			using (var pause = __timeline.pause ()) {
				chunk.instantiate (playerg, glist);
			}
			return chunk;
		}

		/// <summary>
		/// Zero ids are skipped without advancing nextPos, so later enemies shift left and el, b
		/// and q are read at the compacted position. Example: en {5, 0, 7} builds two enemies with
		/// orders 0 and 1, reading el[0] and el[1].
		/// </summary>
		internal void loadEnemyTeamSD (battlesysteminit_waves_meta_t data, bool install_passive = true)
		{
			var newTeam = new List <PP.EnemyGuardian> ();

			int nextPos = 0;
			foreach (var gid in data.en) {

				if (gid == 0)
					continue;

				var guardian = createEnemySD (gid, nextPos, data.el [nextPos]);

				guardian.is_boss = data.b [nextPos];
				guardian.is_quest = storylogmisc.AsBool (data.q [nextPos]);

				newTeam.Add (guardian);
				__timeline.ADD_ENEMY_SPAWN (guardian);

				nextPos++;
			}


			gamedata.__enemyteam = new PP.EnemyTeam () {
				g = newTeam.ToArray (),
			};

			if (install_passive) {
				guardians_passive_abilities.installPassiveAbilities (gamedata.enemy);
			}
		}

		/// <summary>
		/// Used when moving from one boss wave to another. For slot i, a negative id keeps the
		/// existing enemy, 0 drops the slot, and any other id spawns a new enemy at order i. A
		/// replaced boss loses its active buffs and its remaining HP is added to the new enemy; for
		/// example, 300 left plus a new 1000 gives 1300.
		/// </summary>
		protected void overrideEnemyTeamSD (battlesysteminit_waves_meta_t data)
		{
			var newTeam = new List <PP.EnemyGuardian> ();

			for (int i = 0; i < data.en.Length; i ++) {
				var o = gamedata.enemy.g.Length <= i ? null : gamedata.enemy.g [i];
				var gid = data.en [i];
				if (gid == 0)
					continue;
				if (gid < 0) {
					newTeam.Add (o);
					continue;
				}

				var oldhp = o == null ? 0 : o.hp;
				var guardian = createEnemySD (gid, i, data.el [i]);

				guardian.is_boss = data.b [i];
				guardian.is_quest = storylogmisc.AsBool (data.q [i]);

				if (o != null && o.is_boss > 0) {
					// バフの消去

					o.uninstall_activebuffs_on_death ();

					using (var pause = __timeline.pause ()) {
						guardian.hp += oldhp;
					}
				}

				__timeline.ADD_ENEMY_SPAWN (guardian);
				newTeam.Add (guardian);
			}

			this.gamedata.__enemyteam = new PP.EnemyTeam () {
				g = newTeam.ToArray (),
			};
		}

		/// <summary>
		/// True once internalwavepos passes the last waves_meta index; loadNextWave throws
		/// FinalWaveCompleted at that point.
		/// </summary>
		internal bool finalwave_reached {
			get {
				return this.gamedata.internalwavepos >= gamedata.preset.waves_meta.Length;
			}
		}

		public bool is_waveclear ()
		{
			// 新バトルは内部配列が0から
			if (gamedata.internalwavepos < 0)
				return true;

			// Before the first wave the method reports cleared, so loadNextWave advances.
			// CLEAR_RULE_ALL needs every non-null enemy dead. The boss rules need at least one
			// boss and every boss dead, so a wave without a boss never clears under them. Any
			// other rule never clears here.
			var f = gamedata.current_wave_meta ();
			switch (f.clear_rule ()) {
			case clear_rule_e.CLEAR_RULE_ALL:
				var c = gamedata.enemy.g.Where (ob => ob != null && ob.is_live ()).ToList ();
				return c.Count () == 0;
			case clear_rule_e.CLEAR_RULE_BOSSABORT:
			case clear_rule_e.CLEAR_RULE_BOSSONLY:
				var cs = gamedata.enemy.g.Where (ob => ob != null && ob.is_boss > 0).ToList ();
				if (cs.Count () > 0) {
					var chk = cs.Where (ob => ob.is_live ()).ToList ();
					if (chk.Count () == 0)
						return true;
				}
				break;
			default:
				break;
			}
			return false;
		}

		internal battlesysteminit_waves_meta_t[] eachwaveinfo {
			get {
				return gamedata.preset.waves_meta;
			}
		}

		// ready next wave.
		public SLP loadNextWave (bool forcenext = false, string uid_is = "0")
		{
			// Null before the first wave, which is also what keeps the boss-to-boss check false on
			// entry.
			var currwave = gamedata.internalwavepos < 0 ? null : eachwaveinfo [gamedata.internalwavepos];

			// A repeated call in the player half returns a zero response, so it does not advance
			// twice.
			if (gamedata.gamestates == gamephasing.HALF_1_PLAYER) {
				return createZeroResponse ();
			}

			// The phase is set before the clear check, so a return for an uncleared wave still
			// leaves the phase changed.
			gamedata.gamestates = gamephasing.HALF_1_PLAYER;
			StartTimeLine ();

			bool skipwavechange = false;
			if (is_waveclear () == false) {
				skipwavechange = true;
			} else if (currwave != null && currwave.is_bosswave ()) {
				skipwavechange = false;
			}

			if (skipwavechange) {
				return createZeroResponse ();
			}

			gamedata.internalwavepos ++;

			if (finalwave_reached) {
				throw new FinalWaveCompleted ();
			}

			// HPの回復

			recoveringWavePlayerTeam ();

			// Each advance appends one history entry carrying the wave's sc budget, which
			// turn_last_speedclear later compares with actual turns.
			var c = eachwaveinfo [gamedata.internalwavepos];

			this.__timeline.ADD_TL (c, currwave);

			// When both the previous and the new wave have as_boss above zero, the enemy team is
			// patched in place rather than rebuilt.
			var b_to_b = currwave != null && currwave.as_boss () > 0 && c.as_boss () > 0;

			gamedata.wavehist.Add (new wavectx () {
				turn = 0,
				spc = c.sc,
				_type = (CONSTPARAM.ENUM_wavetype)c.t,
			});

			// プレイヤーの情報を送られるのでとりあえず保存しておく
			foreach (var p in gamedata.player.g) {
				__timeline.Add_PLAYER_STATE (p);
			}

			if (gamedata.enemy != null)
				foreach (var en in gamedata.enemy.g) {
					// Enemies with angry equal to 1 are calmed at the wave change, and each one
					// gets a TRANQUILIZE event.
					if (en == null || en.angry != 1)
						continue;
					en.angry = 0;
					__timeline.builder (en, CDXstorytype.TRANQUILIZE).Append ();
				}

			if (b_to_b) {
				overrideEnemyTeamSD (c);
				foreach (EnemyGuardian en in gamedata.enemy.enumAllGuardians()) {
					en.continuesRoutineActions (-1, -1, false);
				}

				// After the override, if the bosses are already dead on a boss wave, every
				// non-boss slot is set to null.
				if (is_waveclear () && c.is_bosswave ()) {
					var aes = gamedata.enemy.g.Select (ob => ob == null || ob.is_boss <= 0 ? null : ob).ToArray ();
					gamedata.enemy.g = aes;
				}
			} else {
				// Passive abilities are not installed here; they are installed further down, after
				// the stage-start and bonus steps.
				loadEnemyTeamSD (c, false);
				foreach (EnemyGuardian en in gamedata.enemy.enumAllGuardians()) {
					en.continuesRoutineActions (-1, -1, false);
				}
			}

			gamedata.enemygroup_id = c._g;

			enemyChainningReset ();
			initialCurrentTurnLog ();

			// Stage-start passives fire only when entering the first wave.
			if (gamedata.internalwavepos == 0) {
				foreach (var g in gamedata.player.g) {
					ability_triggers.launch_passive_abilities_as (
						g,
						stage_start_only: true
					);
				}
			}

			// bonus trigger
			if (gamedata.maybe_bonus == 1) {
				this.__timeline.builder (
					CDXstorytype.MAYBE_BONUS
				).Append ();
			}

			this.__timeline.next_action_id ();
			guardians_passive_abilities.installPassiveAbilities (gamedata.enemy);

			battlesequenceimpl.NextPlayerPromptTLProc (this);
			completionCurrentTurnLog ();

			int ua, ut, uf;
			// The AI suggestion is computed after the log is completed and then attached to the
			// stored result.
			var next_ai = nextguardian_ai (out ua, out ut, out uf);

			var result = currentTurnResult;
			result.nextguardian_ai = next_ai;
			return result;
		}

		public List<int> update_new_meet_table (string user_id)
		{
			// Returns the enemy data ids on the field that this user had not met yet and records
			// them; Except also removes duplicates, so two copies of a new enemy add one id.
			var core = gamedata.enemy.g.Where(o1 => o1 != null).Select(o => o.data_id).ToList();
			var all_meet_gd = gamedata.meet_enemy_gd;
			if (!all_meet_gd.ContainsKey (user_id)) {
				all_meet_gd.Add (user_id, new List<int> ());
			}
			var diff = core.Except (all_meet_gd [user_id]).ToList();
			all_meet_gd [user_id].AddRange (diff);

			return diff;
		}

		public bool is_current_in_lastwave ()
		{
			// Also true at -1 when there are no waves at all.
			return gamedata.internalwavepos == gamedata.eachwaveinfo.Length - 1;
		}

		/// <summary>
		/// Previews the next wave's positive enemy ids; on the last wave nothing is emitted.
		/// </summary>
		public void export_nextwave_enemy ()
		{
			if (is_current_in_lastwave ())
				return;

			var currwave = gamedata.eachwaveinfo [gamedata.internalwavepos + 1];
			using (var builder = this.__timeline.builder (
				       CDXstorytype.MAYBE_ENEMY
			       )) {
				builder.side = CDXsidecode.ENEMY;
				builder.ids = currwave.en.Where (o => o > 0)
				.ToArray ();
				builder.Append ();
			}
		}

		/// <summary>
		/// Emits one icon event for each reinforce and buff entry of each player guardian,
		/// rebuilding the status icons.
		/// </summary>
		protected void export_current_guardian_icons_passives ()
		{
			if (gamedata.player == null) {
				return;
			}
			foreach (var g in gamedata.player.g) {
				foreach (var rf in g.reinforce.Values) {
					__timeline.builder (g, CDXstorytype.STATUS_ICON_ADD, 0, rf.ability).Append ();
				}
				foreach (var bf in g.buff) {
					__timeline.builder (g, CDXstorytype.STATUS_ICON_ADD, 0, bf.ability).Append ();
				}
			}
		}

		/// <summary>
		/// Allowed only from PLAYER_LOSE and only on stages whose not_continue is not 1. It
		/// restores the whole player team and increments continue_count, which getResult reads for
		/// the no-continue flag. It then re-emits each living enemy's waiting state before
		/// prompting the next player.
		/// </summary>
		public SLP Continuing ()
		{
			if (gamedata.gamestates != gamephasing.PLAYER_LOSE)
				throw new Exception ("players not LOSE");
			var stagex = DATAPOOL.ROOT.Stagelist [stage_id.ToString ()];
			if (stagex.not_continue == 1)
				throw new Exception ("not allow continue");
			gamedata.gamestates = gamephasing.HALF_1_PLAYER;
			StartTimeLine ();

			__timeline.builder (
				CDXstorytype.CONTINUE
			).Append ();

			gamedata.continue_count ++;

			initialCurrentTurnLog ();
			recover_cause_Continue ();

			foreach (EnemyGuardian en in gamedata.enemy.enumAllGuardians()) {
				if (en.is_live ()) {
					using (var builder = this.__timeline.builder (
						     en, CDXstorytype.ENEMY_WAITING, opt: new JALRARENTimeLine.detail {
							     after = en.beforehead,
							     before = en.beforehead,
						     }
					     )) {
						builder.Append ();
					}
				}
			}

			battlesequenceimpl.NextPlayerPromptTLProc (this);
			completionCurrentTurnLog ();
			return currentTurnResult;
		}

		/// <summary>
		/// Heals living guardians that have reinforce 3001, logs one WAVE_HEAL if any heal
		/// happened, then runs the 3006 revive roll, and finally resets the team chains.
		/// </summary>
		protected void recoveringWavePlayerTeam ()
		{
			var healed = false;

			PSK_healer (ref healed);

			if (healed) {
				this.__timeline.builder (
					CDXstorytype.WAVE_HEAL,
					CDXsidecode.PLAYER
				).Append ();
			}

			PSK_surviver (ref healed);

			gamedata.player.team_chain_reset ();

		}

		internal void PSK_surviver (ref bool healed)
		{
			// Each dead guardian with reinforce 3006 rolls against the ability's percent; on
			// success it revives and heals by abilityspec[1], passing whether that value exceeds 1
			// as healproc's second argument.
			foreach (var g in PP_targettingmisc.enumAllGuardians(gamedata.player)) {
				if (g.is_dead () && g.reinforce.ContainsKey (3006)) {
					var ability = g.reinforce [3006];
					var percentable = PP.dictionarymisc.Percentage (BattleCorePP.unimportant, (int)ability.percent.Value);
					if (percentable) {
						g.revive ();
						g.healproc (ability.abilityspec [1], ability.abilityspec [1] > 1);
					}
				}
			}
			this.__timeline.next_action_id (false);
		}

		internal void PSK_healer (ref bool healed)
		{
			// 回復治療チェック
			foreach (var g in PP_targettingmisc.enumAllGuardians(gamedata.player)) {
				// Heals each living, damaged guardian by abilityspec[1] percent of maxhp from
				// reinforce 3001, truncated. Example: maxhp 250 at 3 gives 7.5, which heals 7.
				// Without that reinforce the amount is 0 and nothing is healed.
				if (g.is_live ()) {
					var r = g.maxhp - g.hp;
					if (r >= 1) {
						var oh = 0;
						if (g.reinforce.ContainsKey (3001)) {
							var h = g.reinforce [3001];
							oh += h.abilityspec [1];
						}
						// 小数余り何回やっても行かなしね
						var mh = g.maxhp * (float)BattleCorePP.percent (oh);
						var ih = (int)mh;
						if (ih > 0) {
							healed = true;
							g.healproc (ih);
						}
					}
				}
			}
		}

		//HP,SP回復、状態変化を元に戻す
		public void recover_cause_Continue ()
		{
			// Every player guardian, alive or dead, is revived, set to full HP and raised to max
			// SP by the difference.
			foreach (var p in PP_targettingmisc.enumAllGuardians(gamedata.player)) {
				p.revive ();
				p.mod_hp = p.maxhp;
				p.sp_up (p.maxsp - p.sp);
			}
			gamedata.player.team_chain_reset ();
		}

		protected void enemyChainningReset ()
		{
			gamedata.enemy.team_chain_reset ();
		}

		/// <summary>
		/// Converts a whole percent to a fraction; for example, 25 becomes 0.25.
		/// </summary>
		internal static double percent(int value)	{
			return value / 100d;
		}

		public void PP_raisepoisononly (IAnyGuardian g1)
		{
			// Copies the keys to an array first, so the loop still works when entries are removed
			// while damage is applied. Only the entry keyed 1 deals damage.
			foreach (var key in g1.infect.Keys.ToArray ()) {
				if (g1.is_dead ())
					continue;

				// Skips keys removed since the copy was taken, and stops once no entries remain.
				if (!g1.infect.ContainsKey (key)) {
					if (g1.infect.Count () == 0)
						break;
					continue;
				}

				if (key != 1)
					continue;

				__timeline.builder (g1, CDXstorytype.ABILITY_DIFFERED, 0, g1.infect [key].ability).Append ();

				// Example: maxhp 400 at 5 gives 20, which damagetaking may change by ref before
				// the logged amount is read.
				var damage = (int)(g1.maxhp * percent (g1.infect [key].abilityspec [1]));
				var ability = g1.infect [key].ability;
				g1.damagetaking (ref damage, true);

				__timeline.builder (g1, CDXstorytype.DAMAGE, 0, ability, new JALRARENTimeLine.detail {
					damage = damage,
					is_critical = false,
					is_avoid = false,
					is_resist = false,
				}).Append ();
			}
		}

	}
}
