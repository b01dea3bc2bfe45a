/*
 * Plays a networked battle's server timeline and relays player input between clients. Start fills
 * lamdaMap, which maps each timeline row type to a handler that either updates battleData or runs
 * 2D and 3D controller coroutines, often merged so both play together. DoTimeline walks
 * battleData.AreaTimelines and runs each row's matching subscriber to completion before moving on.
 * Derived classes supply the server requests and wait phases. Button, exit, cancel and game-over
 * input travels by Photon RPC to every client and comes back out as subject streams. Timeline runs
 * share dotimelineDispose, and disposing it cancels prompt waits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using jalraren.battle.v20150427;

using UniRx;
using System.Text;
using SampleJsonrpc;
using MiniJSON;

namespace Codex
{
	/// <summary>
	/// Abstract base; derived classes supply the server requests and waits. Instance finds this
	/// component on the scene object named "BattleMasterClient".
	/// </summary>
	[System.Serializable]
	public abstract class BattlePlayer :Photon.MonoBehaviour
	{
		/// <summary>
		/// Selected enemy index, read and written through curEnemyTarget. Tapping in the 3D view,
		/// ChangeEnemyTarget and ResetTarget all set it.
		/// </summary>
		public IntReactiveProperty enemyTarget = new IntReactiveProperty(0);
		/// <summary>
		/// Selected player guardian index. It is reset to 0 whenever a log with ENEMY_SPAWN rows is
		/// assigned, and ChangePlayerTarget ignores negative values.
		/// </summary>
		public int curPlayerTarget;

		/// <summary>
		/// True while this client waits for a command. ReceiveSelectButtonAsObservable only passes
		/// values while it is set. SendAction clears it and SkillCancelRPC sets it again.
		/// </summary>
		public bool IsPrompt = false;
		public bool IsTargetSelect = false;

		public Datapool.Staticdata.Ability useAbility;
		/// <summary>
		/// The setter uses SetValueAndForceNotify, so subscribers are notified even when the same
		/// index is assigned again.
		/// </summary>
		public int curEnemyTarget
		{
			get { return enemyTarget.Value; }
			set { enemyTarget.SetValueAndForceNotify(value); }
		}
		public BattleData battleData = new BattleData();
		/// <summary>
		/// Write-only entry point for a turn log. It copies room, stage and log into battleData and
		/// rebuilds the enemy list from ENEMY_SPAWN rows in timeline order. It then writes player
		/// states from PLAYER_STATE rows and after that from player_after, so player_after values
		/// win for the same slot. Indexes in who, pos and the guardian_t_cache position must be
		/// valid PlayerGuardians indexes.
		/// </summary>
		protected SingleTurnbattleLogs BattleLog{
			set{

				battleData.RoomId = value.room_id;
				battleData.StageId = value.stage_id;
				battleData.singleLog = value;
				if(value.timeline.Any(row => row.does == CDXstorytype.ENEMY_SPAWN)){
					var enemyGuardianlist = new List<EnemyGuardian_Net> ();
					foreach(var row in value.timeline.Where(row =>row.does == CDXstorytype.ENEMY_SPAWN)){
						var enemy = JALRARENTimelineUtil.EnemySpawn(row);
						enemyGuardianlist.Add(enemy);
					}
					battleData.EnemyGuardians = enemyGuardianlist.ToArray();				
					// A new enemy set invalidates old selections, so both targets go back to the
					// first slot.
					curEnemyTarget = 0;
					curPlayerTarget = 0;
					// In a resume log the spawn rows are taken out of the timeline after the enemy
					// list has been built from them, so the timeline no longer carries ENEMY_SPAWN
					// rows.
					if(value.timeline.Any(t => t.does == CDXstorytype.SCREEN_RESUME)){
						value.timeline = value.timeline.Where(t => t.does != CDXstorytype.ENEMY_SPAWN).ToArray();
					}
				}
				foreach(var row in value.timeline.Where(t => t.does == CDXstorytype.PLAYER_STATE)){
					battleData.PlayerGuardians[row.who].after = row.gdata;
					battleData.PlayerGuardians[row.who].index = row.who;
				}

				if(value.player_after != null) {
					foreach(var state in value.player_after) {
						var existingGuardian = battleData.PlayerGuardians[state.pos];
						existingGuardian.after = state;
					}
				}

				// Guardian info is index-aligned with PlayerGuardians and is created only for
				// slots that have none, so a later log never replaces existing info.
				foreach(var guardian_t in value.guardian_t_cache.Indexed()) {
					if(battleData.PlayerGuardians[guardian_t.Index].playerGuardianInfo == null) {
						battleData.PlayerGuardians[guardian_t.Index].playerGuardianInfo = new PlayerGuardianInfo(guardian_t.Element);
					}
				}
			}
		}

		public bool gamePause;

		/// <summary>
		/// Drop ids already tapped in the 3D view. Keying by dropId makes a repeated tap on the
		/// same drop a no-op. DropItemReport clears it after each drop report.
		/// </summary>
		protected Dictionary<int, DropItemId> collectItemIds = new Dictionary<int, DropItemId>();
		protected Battle2DController _2dController;
		public Battle2DController Controller2D {
			get {
				return _2dController;
			} set {
				_2dController = value;
			}
		}
		protected Battle3DController _3dController;
		/// <summary>
		/// Assigning a non-null controller wires four subscriptions. Tapped drops are recorded, and
		/// collections into the treasure box or orb box are forwarded to dropItemCollect. Taps also
		/// set curEnemyTarget from Item1. The first three live as long as the controller; the tap
		/// subscription lives as long as this component. Every new assignment adds another set, and
		/// assigning null adds none.
		/// </summary>
		public Battle3DController Controller3D {
			get {
				return _3dController;
			}set {
				_3dController = value;
				if(_3dController != null) {
					var collectItems = _3dController.collectDropItems;
					collectItems
						.OnTapDropItemTimingObservable()
						.Where(x => !collectItemIds.ContainsKey(x.dropId))
						.Subscribe(x => {
							collectItemIds.Add(x.dropId, x);
						})
						.AddTo(_3dController);

					collectItems
						.treasureBox.GetComponent<TreasureBox3D>()
						.OnCollectToTreasureBoxTimingAsObservable()
						.Subscribe(x => dropItemCollect.OnNext(x))
						.AddTo(_3dController);

					collectItems
						.orbCollectBox.GetComponent<PlayerGuardianItemCollectBox3D>()
						.OnCollectToPlayerGuardianTimingAsObservable()
						.Subscribe(x => dropItemCollect.OnNext(x))
						.AddTo(_3dController);
				
					Controller3D.TapActionAsObservable()
						.Subscribe (tapAction => {
							curEnemyTarget = tapAction.Item1;
						})
						.AddTo (this);
				}
			}
		}
		/// <summary>
		/// Maps each living enemy's index to its screen positions for center and HP gauge.
		/// Dictionary.Add throws if two living enemies report the same index.
		/// </summary>
		private Dictionary<int, ScreenPosSet> GetScreenPosSet()
		{
			var screenPosSet = new Dictionary<int, ScreenPosSet> ();
			
			foreach (var index in battleData.EnemyGuardians.Where(e => e.isAlive).Select(e => e.index)) {
				screenPosSet.Add (index, new ScreenPosSet () {
					center = Battle2DController.GetScreenPosition (index, NullPartsType.Center),
					hpGauge = Battle2DController.GetScreenPosition (index, NullPartsType.HpGauge)
				});
			}
			return screenPosSet;
		}
		/// <summary>
		/// Turns each camera-move value from the 3D controller into an event that carries a fresh
		/// screen-position snapshot taken at that moment. _3dController must already be set when
		/// the property is read.
		/// </summary>
		public IObservable<CameraMoveEvent> CameraMoveAsObservable {
			get {
				var source = _3dController.OnBattleCameraMoveAsObservable ();
				return source.Select (value => {
					var e = new CameraMoveEvent();
					e.moving = value;
					e.screenPos = GetScreenPosSet();
					return e;
				});
			}
		}
		private static BattlePlayer mInstance;

		/// <summary>
		/// Lazy lookup that repeats on every call while the cached field is null. It returns null
		/// when the scene object is missing, and logs an error when the object exists without this
		/// component.
		/// </summary>
		public static BattlePlayer Instance
		{
			get
			{
				if(mInstance == null)
				{
					var obj = GameObject.Find("BattleMasterClient");
					if(obj != null)
					{
						mInstance = obj.GetComponent<BattlePlayer>();
						if ( mInstance == null ) CodexUtil.ELog("BattlePlayerIsNull");
					}
				}
				return mInstance;
			}
		}
		/// <summary>
		/// Checks only the cached field. It stays false until Instance has resolved once, and it is
		/// false again after OnDestroy clears the field.
		/// </summary>
		public static bool IsBattle()
		{
			return mInstance != null;
		}

		/// <summary>
		/// Fills lamdaMap. TimelineHandlers and the re-dispatch in AbilityHitDivide and
		/// ObservableAbilityDifferd need this to have run. SCREEN_RESUME ignores its rows and
		/// rebuilds the stage from battleData.
		/// </summary>
		protected virtual void Start()
		{
			lamdaMap = new Dictionary<CDXstorytype, Func<JALRARENTimeLine[], IObservable<Unit>>> {
				{ CDXstorytype.NEXTWAVE, ObservableNextWave },
				{ CDXstorytype.ENEMY_SPAWN, ObservableEnemySpawn },
				{ CDXstorytype.PLAYER_STATE, ObservablePlayerState },
				{ CDXstorytype.ENEMY_STATE, ObservableEnemyState },
				{ CDXstorytype.DAMAGE, ObservableDamage },
				{ CDXstorytype.ABILITY_USE, ObservableAbilityUse },
				{ CDXstorytype.ABILITY_HIT, ObservableAbilityHitDivide },
				{ CDXstorytype.ABILITY_DIFFERED, ObservableAbilityDifferd },
				{ CDXstorytype.ABILITY_PASSIVE, ObservableAbilityPassive },
				{ CDXstorytype.DEATH, ObservableDeath },
				{ CDXstorytype.DEATH_BOSS, ObservableDeathBoss },
				{ CDXstorytype.REVIVE, ObservableRevive },
				{ CDXstorytype.HEAL, ObservableHeal },
				{ CDXstorytype.HP_UP, ObservableHpUp },
				{ CDXstorytype.HP_DOWN, ObservableHpDown },
				{ CDXstorytype.SP_UP, ObservableSpUp },
				{ CDXstorytype.SP_DOWN, ObservableSpDown },
				{ CDXstorytype.MP_UP, ObservableMpUp },
				{ CDXstorytype.MP_DOWN, ObservableMpDown },
				{ CDXstorytype.ITEM_DROP, ObservableItemDrop },
				{ CDXstorytype.ITEM_DROP_END, ObservableItemDropEnd },
				{ CDXstorytype.PLAYER_FOCUS, ObservablePlayerFocus },
				{ CDXstorytype.PLAYER_UNFOCUS, ObservablePlayerUnFocus },
				{ CDXstorytype.STATUS_ICON_ADD, ObservableStatusIconAdd },
				{ CDXstorytype.STATUS_ICON_DEL, ObservableStatusIconDel },
				{ CDXstorytype.STATUS_ICON_LIVE, ObservableStatusIconLive },
				{ CDXstorytype.PROMPT, ObservablePrompt },
				{ CDXstorytype.SKIP_PARALIZE, ObservableSkipParalyze },
				{ CDXstorytype.SKIP_DEAD, ObservableSkipDead },
				{ CDXstorytype.MAYBE_ENEMY, ObservableMaybeEnemy },
				{ CDXstorytype.WAVE_CLEARED, ObservableWaveCleared },
				{ CDXstorytype.WAVE_LOSE, ObservableWaveLose },
				{ CDXstorytype.ANGRY, ObservableAngry },
				{ CDXstorytype.ENEMY_WAITING, ObservableEnemyWaiting },
				{ CDXstorytype.TRANQUILIZE, ObservableTranquilize },
				{ CDXstorytype.CONTINUE, ObservableContinue },
				{ CDXstorytype.STAGE_CLEARED, ObservableStageCleared },
				{ CDXstorytype.HALF_END, ObservableHalfEnd },
				{ CDXstorytype.RUN_AWAY, ObservableRunAway },
				{ CDXstorytype.AB_LAST_STAND, ObservableAbLastStand },
				{ CDXstorytype.HALF_RESUME, ObservableHalfResume },
				{ CDXstorytype.SCREEN_RESUME, _ => ObservableScreenResume() },
				{ CDXstorytype.MP_DAMAGE, ObservableMpDamage },
				{ CDXstorytype.WAVE_HEAL, ObservableWaveHeal },
				{ CDXstorytype.RESISTED, ObservableAbilityResistedEffect },
			};
		}

		/// <summary>One timeline subscriber per kind of group this player can play.</summary>
		public IEnumerable<JALRARENTimelineSubscriber> TimelineHandlers()
		{
			// Builds new subscriber objects on every call, one per lamdaMap key.
			return lamdaMap.Select(kv => new JALRARENTimelineSubscriber(kv.Key, kv.Value));
		}

		public bool IsTutorial() {
			return battleData.areaList.IsTutorial();
		}

		public abstract IEnumerator PreInitialize(GameInitializeData initData);
		protected abstract IObservable<Unit> RequestSecondHalfLog();



		protected abstract IObservable<PlayerInfoRPC> PlayerStatusSyncAsObservable(PlayerInfoRPC rpcInfo);

		public abstract IEnumerator RequestGetAfter (IObserver<getAfterResponse> observer);

		public abstract void SendRequestNextWave ();

		protected abstract IEnumerator RequestItemCatchResponse (IObserver<itemCatchResponse> observer);

		public abstract IEnumerator RequestResultInfo(IObserver<BattleData> observer);

		protected abstract IObservable<Unit> RevivePlayerWait();
		protected abstract IObservable<Unit> KickPlayerWait();

		[PunRPC]
		protected abstract void RequestResumeDataRPC(PhotonMessageInfo info);
		/// <summary>
		/// Holds the subscriptions of timeline runs. Prompt and CommonPromptWait build cancel
		/// tokens from it that report cancellation once it is disposed. RetireCore and OnDestroy
		/// dispose it and set it to null.
		/// </summary>
		protected CompositeDisposable dotimelineDispose = new CompositeDisposable();

		/// <summary>
		/// Polls every 0.1 seconds until a 3D controller has been assigned. It activates the
		/// controller and waits for both controllers' stage initialization before the first
		/// timeline pass starts.
		/// </summary>
		protected IEnumerator DoRoomStartTimeline()
		{
			while ( Controller3D == null ) {
				CodexUtil.WLogOnDebugClient ("Controller3D is null.");
				yield return new WaitForSeconds (0.1f);
			}
			Controller3D.gameObject.SetActive(true);

			yield return ObservableStageInitialize ().StartAsCoroutine ();
			DoTimelineObservable().Subscribe ().AddTo (dotimelineDispose);
		}
		public virtual void DoRoomStart(){
			
		}
		protected void DoNextWaveTimeline(){
			DoTimelineObservable().Subscribe (_ => {
				CodexUtil.DLog ("DoNextWaveTimeline end");

			}).AddTo (dotimelineDispose);
		}

		/// <summary>
		/// For each row, every subscriber is checked. The one whose targetTiming matches runs doit
		/// to completion before the next subscriber or row. Errors are logged and swallowed, so one
		/// failing group does not stop the pass. Every non-matching subscriber logs a warning: with
		/// subscribers for A, B and C, an A row plays A and logs two warnings. Cancellation is
		/// checked only between rows, and the observer completes without OnNext even when
		/// cancelled.
		/// </summary>
		protected IEnumerator DoTimeline(IObserver<Unit> observer, CancellationToken cancel){
			foreach(var row in battleData.AreaTimelines.Items){
				foreach(JALRARENTimelineSubscriber sub in battleData.AreaTimelines.subsccriber){
					if(sub.targetTiming == row.does()){
						yield return sub.doit(row).StartAsCoroutine(_ => { }, e => CodexUtil.ELog("error", e), cancel);
					}
					else{
						CodexUtil.WLog(string.Concat(row.does()," not found!"));
					}
				}
				if(cancel.IsCancellationRequested) {
					break;
				}
			}
			observer.OnCompleted ();
		}

		/// <summary>
		/// Cold stream: each subscription starts a new pass over the current AreaTimelines items.
		/// </summary>
		protected IObservable<Unit> DoTimelineObservable(){
			return Observable.FromCoroutine<Unit>((observer, cancellation) => 
				                                      DoTimeline (observer, cancellation));
		}
		public IObservable<PPlayerInfo> DisconnectUserAsObservable(){
			return PhotonManager.Instance.OnPlayerDisconnectedAsObservable ();
		}
		/// <summary>
		/// Emits a drop once it reaches the treasure box or the orb box. OnDestroy completes it.
		/// </summary>
		Subject<DropItemId> dropItemCollect = new Subject<DropItemId> ();
		public IObservable<DropItemId> DropItemCollectAsObservable(){
			return dropItemCollect.AsObservable ();
		}

		/// <summary>
		/// Created on first request. StopTimer pushes to it only if it exists.
		/// </summary>
		protected Subject<Unit> onStopTimerEvent = null;
		public IObservable<Unit> OnStopTimerAsObservable() {
			return onStopTimerEvent ?? (onStopTimerEvent = new Subject<Unit> ());
		}

		/// <summary>
		/// Neither subject is created in this class except updatePlayerAfter through
		/// UpdatePlayerAfterAsObservable. ItemCatchedNotifier pushes only when itemCatched has been
		/// assigned.
		/// </summary>
		protected Subject<PlayerInfoRPC> itemCatched = null;
		protected Subject<DisConnectInfo> updatePlayerAfter = null;

		/// <summary>
		/// Keeps the current target if it is in range with hp above 0; otherwise it picks the
		/// lowest index whose hp is above 0. The array holds all enemies, dead ones included, so
		/// indexes match EnemyGuardians. Example: hp [0, 0, 50] with target 1 moves the target to
		/// 2. If no enemy has hp, the target is left as is.
		/// </summary>
		public void ResetTarget(){
			if (false == battleData.IsLiveEnemy) {
				return;
			}
			var aliveEnemies = battleData.EnemyGuardians.Select (enemy => enemy.after).ToArray ();
			if (curEnemyTarget < aliveEnemies.Length && 0 < aliveEnemies [curEnemyTarget].hp) {
				// ちゃんと生きてるのでそのまま
				curEnemyTarget = curEnemyTarget;
				return;
			}
			for (int index = 0; index < aliveEnemies.Length; index++) {
				if (0 < aliveEnemies [index].hp) {
					curEnemyTarget = index;
					break;
				}
			}
		}
		/// <summary>
		/// Both default to streams that complete at once, so in this class the resume and
		/// other-player waits end immediately.
		/// </summary>
		protected virtual IObservable<Unit> ObservableHalfResume(JALRARENTimeLine[] timeline) {
			return Observable.Empty<Unit>();
		}
		protected virtual IObservable<Unit> OtherPlayerWaitAsync() {
			return Observable.Empty<Unit>();
		}
		/// <summary>
		/// Leaves prompt state, hides the turn view, lets the 2D layer prepare, then starts a new
		/// timeline pass.
		/// </summary>
		public virtual void SendAction(int ability, string owner) {
			IsPrompt = false;
			IsTargetSelect = false;
			Controller2D.HideTurnView();
			Controller2D.BeforeExecutionDoTimeline(battleData);
			
			DoTimelineObservable ().Subscribe(_ => {
			}).AddTo(dotimelineDispose);
		}
		public virtual void SendContinue() {
			DoTimelineObservable ().Subscribe (_ => {
			}).AddTo (dotimelineDispose);
		}
		/// <summary>
		/// PhotonTargets.All includes the sender, so every client, this one too, runs GameOverRPC.
		/// </summary>
		public virtual void SendGameOver(){
			RPC("GameOverRPC", PhotonTargets.All);
		}

		protected void ResetEnemyDataWithNextWave() {
			
		}
		protected void ItemCatchedNotifier(PlayerInfoRPC value) {
			if(null != itemCatched) itemCatched.OnNext(value);
		}
		/// <summary>
		/// Negative indexes are ignored, so a caller can pass -1 to mean no change.
		/// </summary>
		public void ChangeEnemyTarget(int target) {
			if ( target < 0 ) return;
			curEnemyTarget = target;
		}
		public void ChangePlayerTarget(int target) {
			if ( target < 0 ) return;
			curPlayerTarget = target;
		}

		/// <summary>
		/// Wraps the derived RequestResultInfo coroutine; the request starts on subscription.
		/// </summary>
		public IObservable<BattleData> ObservableResultInfo() {
			return Observable.FromCoroutine<BattleData> ((observer) => RequestResultInfo (observer));
		}

		// if you wanna disconnect client manually, override on derived classes.
		public virtual IObservable<Unit> SendDisconnectedUser() {
			return Observable.Empty<Unit> ();
		}

		public IObservable<DisConnectInfo> UpdatePlayerAfterAsObservable() {
			return updatePlayerAfter ?? (updatePlayerAfter = new Subject<DisConnectInfo>());
		}

		/// <summary>
		/// Created on first request. ReceiveReward drops info that arrives before anyone has asked
		/// for the stream.
		/// </summary>
		Subject<ResultInfo> rewardGet = null;
		public IObservable<ResultInfo> RewardGetAsObservable() {
			return rewardGet ?? (rewardGet = new Subject<ResultInfo>());
		}
		public virtual void SendRewardRequest() {
		}
		public void ReceiveReward(ResultInfo info) {
			if(null != rewardGet) rewardGet.OnNext(info);
		}

		/// <summary>
		/// Carries (button index, owner uid) from SendSelectButtonIndexRPC. The IsPrompt filter is
		/// evaluated when each value arrives, not when the subscription is made.
		/// </summary>
		Subject<Tuple<int, string>> receiveSelectButton = new Subject<Tuple<int, string>> ();
		public IObservable<Tuple<int, string>> ReceiveSelectButtonAsObservable() {
			return receiveSelectButton.AsObservable().Where(x => IsPrompt);
		}
		/// <summary>
		/// The touch-ignore view is turned on before the RPC is sent, and the local uid goes along
		/// as owner.
		/// </summary>
		public void SendSelectButtonIndex(int index) {
			Controller2D.ButtonLayer.EnableTouchIgnoreView(true);
			RPC("SendSelectButtonIndexRPC", PhotonTargets.All, index, DATAPOOL.ROOT.uid);
		}
		[PunRPC]
		protected void SendSelectButtonIndexRPC(int index, string owner, PhotonMessageInfo info) {
			CodexUtil.DLog("sendselectbuttonindexrpc :"+ info.ToString());
			receiveSelectButton.OnNext(Tuple.Create(index, owner));
		}

		Subject<ButtonEventCallback> onEnterButton = new Subject<ButtonEventCallback> ();
		public IObservable<ButtonEventCallback> OnEnterButtonAsObservable() {
			return onEnterButton.AsObservable ();
		}
		/// <summary>
		/// Hides the turn view locally, then sends the button, ability and force flag to every
		/// client, where ReceiveOnEnterRPC packs them into a ButtonEventCallback.
		/// </summary>
		public void SendOnEnterButton(int buttonIndex, int ability, bool force = false) {
			Controller2D.HideTurnView();
			RPC("ReceiveOnEnterRPC", PhotonTargets.All, buttonIndex, ability, force);
		}
		[PunRPC]
		public void ReceiveOnEnterRPC(int buttonIndex, int ability, bool forceEnter) {
			ButtonEventCallback cb = new ButtonEventCallback ();
			cb.index = buttonIndex;
			cb.abilityId = ability;
			cb.force = forceEnter;

			onEnterButton.OnNext (cb);
		}

		Subject<int> onExit = new Subject<int>();
		public IObservable<int> OnExitAsObservable() {
			return onExit.AsObservable ();
		}
		public void SendOnExit(int buttonIndex) {
			RPC("ReceiveOnExitRPC", PhotonTargets.All, buttonIndex);
		}

		/// <summary>
		/// SkillCancelRPC emits the current battleData to this stream, then returns to prompt state
		/// with target selection off.
		/// </summary>
		Subject<BattleData> skillCancel = new Subject<BattleData>();
		public virtual void SendAIModeUpdate(int playerIndex, int aimode) {
		}
		public void SkillCancel() {
			RPC("SkillCancelRPC", PhotonTargets.All);
		}
		[PunRPC]
		public void SkillCancelRPC() {
			skillCancel.OnNext(battleData);
			IsPrompt = true;
			IsTargetSelect = false;
		}
		public IObservable<BattleData> SkillCancelAsObservable() {
			return skillCancel.AsObservable ();
		}

		[PunRPC]
		public void ReceiveOnExitRPC(int buttonIndex) {
			if ( null != onExit ) onExit.OnNext(buttonIndex);
		}

		/// <summary>
		/// Sends only while connected and inside a room, and returns whether it sent. Otherwise
		/// only the debug log happens. RPCs sent to All are also run on the sending client.
		/// </summary>
		protected bool RPC(string method, PhotonTargets targets, params object[] parameters) {
			CodexUtil.DLog("RPC " + method + ", parameters = " + ExtensionUtils.toString(parameters));
			if (PhotonNetwork.connected && PhotonNetwork.room != null) {
				photonView.RPC(method, targets, parameters);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Static entry point; Instance must resolve to a live component, and the local uid is read
		/// before the core runs.
		/// </summary>
		public static void Retire() {
			var uid = DATAPOOL.ROOT.uid;
			SingletonBase<ScreenManager>.Instance.SetTipsView(true, false);
			Instance.RetireCore(uid);
		}

		/// <summary>
		/// Cancels timeline runs, disconnects Photon and clears screen history before telling the
		/// server the stage is retired. Afterwards a non-event area goes to screen id 15. An event
		/// area first sets the home option, pushes screen id 49 onto history, opens screen id 73
		/// with the area id, shows the stage select UI and then hides the tips view. The chain
		/// lives as long as this GameObject.
		/// </summary>
		protected virtual void RetireCore(string uid) {
			if (null != dotimelineDispose) {
				dotimelineDispose.Dispose();
				dotimelineDispose = null;
			}
			PhotonManager.Instance.PhotonDisconnect();
			SingletonBase<ScreenManager>.Instance.RemoveAllHistory();
			ObservableJsonrpcClient.StageRetire(battleData.StageId, battleData.RoomId)
				.SelectMany(_ => {
					var stage = DatapoolFinderEx.findById<Datapool.Staticdata.Stagelist, int>(DATAPOOL.ROOT.Stagelist, battleData.StageId);
					var area = DatapoolFinderEx.findById<Datapool.Staticdata.Arealist, int>(DATAPOOL.ROOT.Arealist, stage.area_id);
					if (area.is_event == 0) {
						return SingletonBase<ScreenManager>.Instance.SetNextScreen(15, null).AsUnitObservable();
					}
					TemporarilySaved.home_option_id = 1;
					SingletonBase<ScreenManager>.Instance.AddScreenHistory(49);
					return SingletonBase<ScreenManager>.Instance.SetNextScreen(73, area.ID)
						.SelectMany(screen => screen.GetComponent<StageSelectScreen>().ShowUI())
						.Do(__ => SingletonBase<ScreenManager>.Instance.SetTipsView(false, false));
				})
				.Subscribe()
				.AddTo(gameObject);
		}

		/// <summary>
		/// Builds and logs the dump only in debug builds.
		/// </summary>
		protected void DumpTimeline(string prefix, JALRARENTimeLine[] timeline) {
			if (Debug.isDebugBuild) {
				var builder = new StringBuilder();
				builder.AppendLine(prefix);
				foreach (var row in timeline) {
					builder.AppendLine(row.ToString());
				}
				CodexUtil.DLog(builder.ToString());
			}
		}

		private IObservable<Unit> ObservableEnemySpawn(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=> EnemySpawn(timeline));
		}
		/// <summary>
		/// The 2D spawn start is launched without being awaited, so it runs alongside the 3D spawn.
		/// The 2D spawn end waits for the 3D spawn and receives the enemy list set by the log.
		/// </summary>
		private IEnumerator EnemySpawn(JALRARENTimeLine[] timeline) {
			Observable.FromCoroutine(() => Controller2D.EnemySpawnStart(battleData)).StartAsCoroutine();
			yield return Observable.FromCoroutine(() => Controller3D.EnemySpawn(timeline, battleData)).StartAsCoroutine();
			yield return Observable.FromCoroutine(() => Controller2D.EnemySpawnEnd(timeline, battleData.EnemyGuardians)).StartAsCoroutine();
		}

		// プロンプト表示
		private IObservable<Unit> ObservablePrompt(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				() => Prompt (timeline));
		}
		/// <summary>
		/// First waits in CommonPromptWait for server state and the ability list, and stops if the
		/// timeline runs were disposed. It then plays the 3D and 2D prompts together. The turn view
		/// is shown only when the next guardian is alive. Command selection then waits with the
		/// fetched abilities before AbilityChecker is told. The last two waits take no cancel
		/// token.
		/// </summary>
		protected virtual IEnumerator Prompt(JALRARENTimeLine[] timeline) {
			abilityAwake[] ability_list = null;
			var cancelToken = new CancellationToken (dotimelineDispose);
			yield return Observable.FromCoroutine<abilityAwake[]> (
				(observer) => CommonPromptWait (observer))
			     .StartAsCoroutine(result => ability_list = result, cancelToken);
			if (cancelToken.IsCancellationRequested) {
				yield break;
			}
			var mergedPrompt = Observable
				.Merge(Observable.FromCoroutine(() => Controller3D.Prompt(battleData)),
					   Observable.FromCoroutine(() => Controller2D.Prompt(timeline, battleData)));
			yield return mergedPrompt.StartAsCoroutine(cancelToken);
			if (cancelToken.IsCancellationRequested) {
				yield break;
			}

			//  自分のターン
			if(battleData.NextGuardian.isAlive) {
				yield return Observable.FromCoroutine<Unit> (
					observer => Controller2D.ShowPlayerTurnViewAsync (observer, battleData)).StartAsCoroutine();
			}

			IsTargetSelect = false;
			yield return Observable.FromCoroutine(
				() => Controller2D.CommandSelectWaiting (battleData, ability_list)).StartAsCoroutine();

			AbilityChecker.GetAbilityChecker ().Prompt ();
		}
		
		/// <summary>
		/// Refreshes battleData from the server's get-after response. player_after must have at
		/// least as many entries as PlayerGuardians, and the enemy list is replaced entirely. It
		/// then runs the derived revive, other-player and kick waits in that order. Any
		/// cancellation ends the coroutine without emitting to the observer. On success it hides
		/// the waiting object, then emits the ability list and completes.
		/// </summary>
		IEnumerator CommonPromptWait(IObserver<abilityAwake[]> abilityAwakeObserver){
			var cancelToken = new CancellationToken (dotimelineDispose);

			var getAfterStream = Observable.FromCoroutine<getAfterResponse> (
				observer => RequestGetAfter (observer));

			getAfterResponse getafter = null;
			yield return getAfterStream.StartAsCoroutine (result => {
				getafter = result;
				// assign server logs
			}, cancelToken);
			if(cancelToken.IsCancellationRequested) {
				yield break;
			}

			for(int i = 0; i < battleData.PlayerGuardians.Length; i++) {
				battleData.PlayerGuardians[i].after = getafter.player_after[i];
			}
			var eList = new List<EnemyGuardian_Net>();
			foreach(var e in getafter.enemy_after){
				eList.Add( new EnemyGuardian_Net(e));
			}
			battleData.EnemyGuardians = eList.ToArray ();
			battleData.NextGuardianAI = getafter.nextguardian_ai;

			var dispose = null as IDisposable;
			var revivePlayerWaitForAnayltics = null as IDisposable;
			var otherPlayerWaitForAnayltics = null as IDisposable;
			// Multiplayer only: the waiting object appears if the wait passes 1 second, and an
			// analytics event is reported if the revive wait passes 30 seconds.
			if ( ! battleData.IsSingle ) {
				// 1秒以上は待たされてる事が表示
				dispose = Observable.ReturnUnit().Delay(TimeSpan.FromSeconds(1)).Subscribe(_ =>  {
					Controller2D.waitingObject.SetActive(true);
				});
				// ランキング用の計測(参加者・復旧完了待ち)
				revivePlayerWaitForAnayltics = Observable.Timer(TimeSpan.FromSeconds(30)).Subscribe(x => {
					ObservableJsonrpcClient.ReportMultiBattleEvent("RevivePlayerWait30secLimit", "復旧待ち30秒経過");
				}).AddTo(this);
			}
			yield return RevivePlayerWait().StartAsCoroutine(cancelToken);
			if(cancelToken.IsCancellationRequested) {
				if ( dispose != null ) {
					dispose.Dispose();
				}
				yield break;
			}
			// The 30-second revive timer is stopped once the revive wait has finished, so the
			// event is reported only for slow recoveries.
			if ( revivePlayerWaitForAnayltics != null ) {
				// 復旧完了したら計測を終了
				revivePlayerWaitForAnayltics.Dispose();
			}

			if ( ! battleData.IsSingle ) {				
				// ランキング用の計測(参加者・参加者の処理終了待ち)
				otherPlayerWaitForAnayltics = Observable.Timer(TimeSpan.FromSeconds(30)).Subscribe(x => {
					ObservableJsonrpcClient.ReportMultiBattleEvent("OtherPlayerWait30secLimit", "準備待ち30秒経過");
				}).AddTo(this);
			}
			yield return OtherPlayerWaitAsync().StartAsCoroutine(cancelToken);
			if(cancelToken.IsCancellationRequested) {
				if ( dispose != null ) {
					dispose.Dispose();
				}
				yield break;
			}
			if ( otherPlayerWaitForAnayltics != null ) {
				// 参加者の処理終了待ちが完了したら計測を終了
				otherPlayerWaitForAnayltics.Dispose();
			}

			yield return KickPlayerWait().StartAsCoroutine(cancelToken);
			if(cancelToken.IsCancellationRequested) {
				if ( dispose != null ) {
					dispose.Dispose();
				}
				yield break;
			}
			
			if ( dispose != null ) {
				dispose.Dispose();
			}
			Controller2D.waitingObject.SetActive(false);
			abilityAwakeObserver.OnNext(getafter.ability_list);
			abilityAwakeObserver.OnCompleted();
		}

		/// <summary>
		/// Both controllers play the wave change together; the merged stream completes when both
		/// have finished.
		/// </summary>
		private IObservable<Unit> ObservableNextWave(JALRARENTimeLine[] timeline) {
			var npc = Observable.FromCoroutine(() => Controller3D.NextWave(timeline));
			var ndc = Observable.FromCoroutine(() => Controller2D.NextWave(timeline));

			return Observable.Merge(npc, ndc);
		}

		// ステータス変更（utl1fadeout)
		private IObservable<Unit> ObservablePlayerState(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				() => PlayerState(timeline));
		}
		/// <summary>
		/// Each row's guardian data is written into its who slot before the 2D coroutine starts.
		/// </summary>
		private IEnumerator PlayerState(JALRARENTimeLine[] timeline) {
			foreach(var t in timeline) {
				var p_gdata = battleData.PlayerGuardians[t.who];
				p_gdata.after = t.gdata;
			}
			yield return Observable.FromCoroutine(() => Controller2D.PlayerState(timeline)).StartAsCoroutine();
		}

		// 死亡した場合スキップ
		private IObservable<Unit> ObservableSkipDead(JALRARENTimeLine[] timeline) {
			// Runs the same server sync as Prompt and discards the ability list. The 2D skip then
			// uses NextGuardian as refreshed by that sync.
			return Observable.FromCoroutine<abilityAwake[]>(observer => CommonPromptWait(observer))
				.SelectMany(_ =>
					Observable.FromCoroutine(
					() => Controller2D.SkipDead(timeline, battleData.NextGuardian)));
		}

		// 眠っていた場合スキップ
		private IObservable<Unit> ObservableSkipParalyze(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine<abilityAwake[]>(observer => CommonPromptWait(observer))
				.SelectMany(_ =>
					Observable.FromCoroutine(
					() => Controller2D.SkipParalyze(timeline, battleData.NextGuardian)));
		}

		// HP UP
		private IObservable<Unit> ObservableHpUp(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.HpUp(timeline));
		}

		// HP DOWN　Poison回復で減らすときに使用
		private IObservable<Unit> ObservableHpDown(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.HpDown(timeline));
		}

		// MP UP
		private IObservable<Unit> ObservableMpUp(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.MpUp(timeline));
		}

		// MP DOWN
		private IObservable<Unit> ObservableMpDown(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.MpDown(timeline));
		}

		private IObservable<Unit> ObservableSpUp(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.SpUp(timeline));
		}
		private IObservable<Unit> ObservableSpDown(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.SpDown(timeline));
		}

		private IObservable<Unit> ObservableAbilityDifferd(JALRARENTimeLine[] timeline) {
			var differ = Observable.FromCoroutine<JALRARENTimeLine[]> (
				observer => Controller3D.AbilityDiffered (observer, timeline));
			// Dispatches the differed rows by the first row's type within the caller's single
			// subscription to the returned stream. A missing key in lamdaMap throws.
			return differ.Do (timelinelog => {
				// Each dispatched handler's subscription is tied to this component, not to the
				// returned stream, so it can keep running after the returned stream completes.
				lamdaMap[timelinelog.First().does].Invoke(timelinelog).Subscribe().AddTo(this);
			}).AsUnitObservable ();

		}

		// 技発動
		private IObservable<Unit> ObservableAbilityUse(JALRARENTimeLine[] timeline) {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.AbilityUse(timeline)),
				Observable.FromCoroutine(
					()=>Controller3D.AbilityUse(timeline)));
		}
		
		// 技による命中演出とダメージ表記
		private IObservable<Unit> ObservableAbilityHit(IObserver<JALRARENTimeLine[]> observer, JALRARENTimeLine[] timeline) {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.AbilityHit(observer, timeline)),
				Observable.FromCoroutine(
					()=>Controller3D.AbilityHit(observer, timeline, true, true)));
		}

		// 状態アイコンの表示
		private IObservable<Unit> ObservableStatusIconAdd(JALRARENTimeLine[] timeline) {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.StatusIconAdd(timeline)),
				Observable.FromCoroutine(
					()=>Controller3D.StatusIconAdd(timeline)));
		}

		// 倒されていた時以外などに状態アイコンを非表示にする
		private IObservable<Unit> ObservableStatusIconDel(JALRARENTimeLine[] timeline) {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.StatusIconDel(timeline)),
				Observable.FromCoroutine(
					()=>Controller3D.StatusIconDel(timeline)));
		}
		// ステータスアイコンの遷移
		private IObservable<Unit> ObservableStatusIconLive(JALRARENTimeLine[] timeline) {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.StatusIconLive(timeline)),
				Observable.FromCoroutine(
					()=>Controller3D.StatusIconLive(timeline)));
		}

		// 技の抵抗効果表示
		private IObservable<Unit> ObservableAbilityResistedEffect(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.AbilityResistedEffect(timeline));
		}

		// 対象プレイヤーのフォーカス
		private IObservable<Unit> ObservablePlayerFocus(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.PlayerFocus(timeline));
		}

		// 対象プレイヤーのフォーカスを解除
		private IObservable<Unit> ObservablePlayerUnFocus(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.PlayerUnFocus(timeline));
		}

		// 戦闘不能プレイヤーを復活させる
		private IObservable<Unit> ObservableRevive(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller3D.Revive(timeline));
		}

		// ステータス(吹き出しでの表示)
		private IObservable<Unit> ObservableEnemyState(JALRARENTimeLine[] timeline) {
			// Enemy data for each row's who is written first, then the 2D display is chained with
			// SelectMany.
			return Observable.FromCoroutine(
				()=> EnemyState(timeline)).SelectMany(Observable.FromCoroutine(
					()=>Controller2D.EnemyState(timeline)));
		}
		
		private IEnumerator EnemyState(JALRARENTimeLine[] timeline) {
			foreach(var t in timeline) {
				var e_gdata = battleData.EnemyGuardians[t.who];
				e_gdata.after = t.gdata;
			}
			yield break;
		}

		/// <summary>
		/// Plays the 2D loss and then WaveLose; derived classes may replace either step.
		/// </summary>
		protected virtual IObservable<Unit> ObservableWaveLose(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(() => Controller2D.Wavelose(timeline))
				.SelectMany(_ => WaveLose());
		}

		protected virtual IEnumerator WaveLose() {
			// When the stage allows no continue (NotContinue), this retires. Otherwise it opens the
			// continue dialog without awaiting it.
			if ( StageUtil.NotContinue (battleData.stagelist) ) {
				Retire ();
			}
			else{
				SingletonBase<ScreenManager>.Instance.ShowDialog(
					"ContinueWindow", null).StartAsCoroutine();
			}
			// Ends immediately in both branches, so the caller's timeline is not held by the
			// dialog.
			yield break;
		}

		// ステージクリア・必要に応じて連絡先交換ダイアログを表示する
		private IObservable<Unit> ObservableStageCleared(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.StageCleared(timeline));
		}

		// 敵待機
		private IObservable<Unit> ObservableEnemyWaiting(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.EnemyWaiting(timeline));
		}
		private IObservable<Unit> ObservableMaybeEnemy(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				() => Controller3D.MaybeEnemy(timeline));
		}

		// 撃破演出
		private IObservable<Unit> ObservableDeath(JALRARENTimeLine[] timeline) {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.Death(timeline)),
				Observable.FromCoroutine(
					()=>Controller3D.Death(timeline)));
		}

		private IObservable<Unit> ObservableDeathBoss(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				() => Controller3D.DeathBoss(timeline));
		}

		// コンティニュー
		private IObservable<Unit> ObservableContinue(JALRARENTimeLine[] timeline) {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.Continue(timeline)),
				Observable.FromCoroutine(
					()=>Controller3D.Continue(timeline)));
		}

		// 技のパッシブ発動
		private IObservable<Unit> ObservableAbilityPassive(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller3D.AbilityPassive(timeline));
		}

		private IObservable<Unit> ObservableRunAway(JALRARENTimeLine[] timeline) {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.RunAway(timeline)),
				Observable.FromCoroutine(
					()=>Controller3D.RunAway(timeline)));
		}

		private IObservable<Unit> ObservableStageInitialize() {
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.StageInitialize(battleData)),
				Observable.FromCoroutine(
					()=>Controller3D.StageInitialize(battleData)));
		}

		private IObservable<Unit> ObservableAngry(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.Angry(timeline, battleData.EnemyGuardians));
		}

		private IObservable<Unit> ObservableTranquilize(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.Tranquilize(timeline));
		}

		private IObservable<Unit> ObservableHalfEnd(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(()=>HalfEndCore());
		}

		protected virtual IObservable<Unit> ObservableWaveCleared(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine (
				() => WaveCleared (timeline));
		}

		/// <summary>
		/// Waits for the other players. A client that is not master also waits 0.2 seconds, then
		/// asks for the next wave.
		/// </summary>
		IEnumerator WaveCleared(JALRARENTimeLine[] timeline){
			yield return OtherPlayerWaitAsync ().StartAsCoroutine ();
			if( ! PhotonManager.IsMasterClient ) {
				yield return new WaitForSeconds (0.2f);
			}
			SendRequestNextWave ();
		}

		private IObservable<Unit> ObservableMpDamage(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				() => Controller2D.MpDamage(timeline));
		}

		// ダメージ
		private IObservable<Unit> ObservableDamage(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.Damage(timeline));
		}

		// 回復
		private IObservable<Unit> ObservableHeal(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.Heal(timeline));
		}

		// HP全快（宝箱開け等）
		private IObservable<Unit> ObservableWaveHeal(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				()=>Controller2D.WaveHeal(timeline));
		}
		private IObservable<Unit> ObservableItemDrop(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				() => Controller3D.ItemDrop(timeline));
		}

		private IObservable<Unit> ObservableItemDropEnd(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine (DropItemReport);
		}

		/// <summary>
		/// Rows are grouped by target; the 2D and 3D controllers play the groups together and may
		/// push sub-groups back through pushObserver.
		/// </summary>
		private IObservable<Unit> AbilityHitForAll(
			Subject<JALRARENTimeLine[]> pushObserver,
			List<JALRARENTimeLine[]> result) {
			
			return Observable.Merge(
				Observable.FromCoroutine(
					()=>Controller2D.AbilityHitForAll(pushObserver, result)),
				Observable.FromCoroutine(
					()=>Controller3D.AbilityOrderHitForAll(pushObserver, result)));
		}

		/// <summary>
		/// Timeline row type to handler, filled in Start. Used by TimelineHandlers and by the
		/// re-dispatch of pushed or deferred row groups.
		/// </summary>
		Dictionary<CDXstorytype ,Func<JALRARENTimeLine[], IObservable<Unit>>> lamdaMap;


		private IObservable<Unit> ObservableAbilityHitDivide(JALRARENTimeLine[] timeline) {
			return Observable.FromCoroutine(
				() => AbilityHitDivide(timeline));
		}

		/// <summary>
		/// First takes the first ABILITY_HIT row (First throws if there is none) and its static
		/// ability. Groups pushed back by the controllers are dispatched by their first row's type,
		/// and unknown types are only logged. A solo ability plays one hit over the whole timeline.
		/// Otherwise hitfx_disp_type 0 groups rows by who in order of first appearance, and 1 plays
		/// one 3D hit for all. Any other value plays nothing before pushObserver completes.
		/// </summary>
		private IEnumerator AbilityHitDivide(JALRARENTimeLine[] timeline) {
						
			JALRARENTimeLine hitTimeline = timeline.First(t => t.does == CDXstorytype.ABILITY_HIT);

			var sd_ability = hitTimeline.SD_Ability();
			
			var pushObserver = new Subject<JALRARENTimeLine[]>();
			pushObserver.Subscribe(row=>{
				var jalrarenType = row.First().does;
				Func<JALRARENTimeLine[], IObservable<Unit>> func;
				if(lamdaMap.TryGetValue(jalrarenType, out func)){
					func(row).Subscribe().AddTo(this);
				}
				else{
					CodexUtil.DLog("not found story type = "+jalrarenType);
				}
			}).AddTo(this);

			if(sd_ability.IsSolo()) {
				yield return ObservableAbilityHit(pushObserver, timeline).StartAsCoroutine();
			} else {
				switch(sd_ability.hitfx_disp_type) {
				case 0:
					var result = new List<JALRARENTimeLine[]>();
					// Example: rows with who 2, 0, 2 become the groups [[2, 2], [0]].
					var whoGroup = from t in timeline group t by t.who;
					foreach(var g in whoGroup)
					{
						result.Add(g.ToArray());
					}
					yield return AbilityHitForAll(pushObserver, result).StartAsCoroutine();
					break;
				case 1:
					yield return Observable.FromCoroutine(() =>
						Controller3D.AbilityOneHitForAll(pushObserver, timeline)).StartAsCoroutine();
					break;
				}
			}
			pushObserver.OnCompleted ();
			pushObserver.Dispose();
		}

		/// <summary>
		/// Disposed only by ManualDispose and OnDestroy; derived code adds to it.
		/// </summary>
		protected CompositeDisposable manualDispose = new CompositeDisposable();
		public void ManualDispose() {
			manualDispose.Dispose ();
		}

		/// <summary>
		/// Each row's type is rewritten to ABILITY_PASSIVE in place when this handler is called,
		/// before subscription. The passive animation then plays the changed rows.
		/// </summary>
		private IObservable<Unit> ObservableAbLastStand(JALRARENTimeLine[] timeline) {
			foreach(var tl in timeline) {
				tl.does = CDXstorytype.ABILITY_PASSIVE;
			}
			return Observable.FromCoroutine(
				()=>Controller3D.AbilityPassive(timeline));
		}
		
		/// <summary>
		/// Runs only when the battle timeline contains an ITEM_DROP row. It requests the catch
		/// result and then starts the HP and SP 2D updates without awaiting them. Next it updates
		/// the treasure box counts and clears the tapped-drop record. The other-player wait ends
		/// the coroutine.
		/// </summary>
		private IEnumerator DropItemReport() {
			if(battleData.Timeline.Any(t => t.does == CDXstorytype.ITEM_DROP) == false) {
				yield break;
			}

			var observableItemCatchResponse = Observable.FromCoroutine<itemCatchResponse>(
				observer => RequestItemCatchResponse (observer));
			itemCatchResponse resultResponse = null;
			yield return observableItemCatchResponse.StartAsCoroutine(
				result => resultResponse = result);			
			CodexUtil.DLog("DropItemReport::[before]" + battleData.PlayerGuardians.Select(x => x.hp).ToResult() + ",[after]" + resultResponse.player_after.Select(x => x.hp).ToResult());
			StartCoroutine(Controller2D.DropHpUp(resultResponse));

			var newSpArray = resultResponse.player_after.Select (x => x.sp).ToArray ();

			CodexUtil.DLog(
				"DropItemReport::[before]" + battleData.PlayerGuardians.Select (x => x.sp).ToResult() 
				+ ",[after]" + newSpArray.ToResult());
			StartCoroutine(Controller2D.SpUp(newSpArray));
			
			Controller2D.TreasureBoxNumUpdate(resultResponse.myboxnums, resultResponse.drop_items);

			collectItemIds.Clear();
			// ランキング用計測(敵ドロップアイテム取得参加者・参加者の処理終了待ち)
			// ドロップで宝箱が見つかって、次へが押されるまでのタイムラグ計測用
			yield return OtherPlayerWaitAsync().StartAsCoroutine();
		}

		/// <summary>
		/// Fetches the second-half log through the derived request and then starts a new timeline
		/// pass over it.
		/// </summary>
		public virtual IEnumerator HalfEndCore() {
			yield return RequestSecondHalfLog ().StartAsCoroutine();
			DoTimelineObservable().Subscribe().AddTo(dotimelineDispose);
		}
		/// <summary>
		/// NPC multiplayer stops the timer through the local subject. Other multiplayer sends
		/// StopTimerRPC to all clients, and a single-player battle does nothing.
		/// </summary>
		public void StopTimer() {
			if ( DATAPOOL.ROOT.matchSetting.IsNpcMulti() )  {
				if ( null != onStopTimerEvent ) onStopTimerEvent.OnNext(Unit.Default);
			}
			else if ( ! battleData.IsSingle ) {
				RPC("StopTimerRPC", PhotonTargets.All);
			}
		}

		/// <summary>
		/// Each client plays the 2D game-over and then retires.
		/// </summary>
		[PunRPC]
		public void GameOverRPC() {
			Observable.FromCoroutine(() => Controller2D.GameOver ())
				.Subscribe (_ => {
					Retire();
				}).AddTo (this);
		}
		
		IObservable<Unit> Tutorial1() {
			return Observable.FromCoroutine (Tutorial1Core);
		}

		IEnumerator Tutorial1Core() {
			SingletonBase<TutorialController>.Instance.SetShow (1);
			SingletonBase<TutorialController>.Instance.PlayShow ();
			yield break;
		}

		IObservable<Unit> ObservableScreenResume() {
			return Observable.FromCoroutine(ResumeBattleGame);
		}

		/// <summary>
		/// Rebuilds the 3D stage from battleData, pauses 0.5 seconds, then restores the 2D UI.
		/// </summary>
		IEnumerator ResumeBattleGame() {
			yield return Observable.FromCoroutine(() => Controller3D.RebuildBatttleStage(battleData)).StartAsCoroutine();
			yield return new WaitForSeconds(.5f);
			yield return Observable.FromCoroutine(() => Controller2D.ResumeUI(battleData)).StartAsCoroutine();
		}

		/// <summary>
		/// Cancels timeline runs and manual subscriptions, then completes each subject so
		/// subscribers receive OnCompleted. Setting the controllers to null wires nothing new.
		/// Clearing mInstance makes IsBattle false and makes Instance search again.
		/// </summary>
		protected virtual void OnDestroy() {
			if(null != dotimelineDispose) {
				dotimelineDispose.Dispose();
				dotimelineDispose = null;
			}
			manualDispose.Dispose ();

			if (null != onEnterButton) {
				onEnterButton.OnCompleted ();
				onEnterButton = null;
			}
			if (null != dropItemCollect) {
				dropItemCollect.OnCompleted ();
				dropItemCollect = null;
			}
			if (null != onStopTimerEvent) {
				onStopTimerEvent.OnCompleted ();
				onStopTimerEvent = null;
			}
			if (null != itemCatched) {
				itemCatched.OnCompleted ();
				itemCatched = null;
			}
			if(null != updatePlayerAfter) {
				updatePlayerAfter.OnCompleted ();
				updatePlayerAfter = null;
			}
			if(null != rewardGet) {
				rewardGet.OnCompleted();
				rewardGet = null;
			}
			if(receiveSelectButton != null) {
				receiveSelectButton.OnCompleted ();
				receiveSelectButton = null;
			}
			if (null != onEnterButton) {
				onEnterButton.OnCompleted ();
				onEnterButton = null;
			}
			if(null != onExit) {
				onExit.OnCompleted ();
				onExit = null;
			}
			if(null != skillCancel) {
				skillCancel.OnCompleted ();
				skillCancel = null;
			}
			Controller2D = null;
			Controller3D = null;

			mInstance = null;
		}

	}
}
