/*
 * Runs a single-player battle in Photon offline mode, answering every battle request from a local
 * BattleCorePP. PreInitialize either resumes from saved static and modified data or starts a fresh
 * battle and loads its first wave. Each later step (player action, enemy half, continue, next
 * wave) asks the core for a new log, stores it in BattleLog and dumps its timeline. SaveBattleData
 * exports the core's state after setup and after each player action so the battle can be resumed.
 * Request methods answer their observers at once from the core.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Codex;
using SyvaZa;
using UniRx;
using UniRx.Triggers;
using System.Xml.Serialization;
using DG.Tweening;
using MasterMemory;
using Datapool.Staticdata;
using jalraren.battle.v20150427;
using PDD.Txt;

namespace Codex
{
	public class SingleBattlePlayer : BattlePlayer
	{
		/// <summary>
		/// Local battle engine created in PreInitialize. Every later override reads from it or
		/// advances it, so they depend on it already being set.
		/// </summary>
		jalraren.battle.v20150427.BattleCorePP battleCore;
		
		override public IEnumerator PreInitialize(GameInitializeData initData)
		{

			PhotonManager.offlineMode();

			battleCore = new jalraren.battle.v20150427.BattleCorePP();

			battlesysteminit_t battleinit = DATAPOOL.ROOT.battleinit;

			SingleTurnbattleLogs getSingle = null;

			// Loaded even for a fresh battle but read only when initData is null. Elements 0 and 1
			// hold the static and modified JSON.
			var battlesave = BattleResumeData.LoadBattleData();

			if (initData == null)
			{
				var resumestatic = CodexUtil.ToObject<ResumedataStatic>(battlesave[0]);
				var resumemodifydata = CodexUtil.ToObject<ResumedataTransition>(battlesave[1]);
				// Resume data already held in DATAPOOL takes priority over the data loaded from
				// BattleResumeData.
				if (DATAPOOL.ROOT.battle_resume != null && DATAPOOL.ROOT.battle_resume.staticdata != null)
				{
					resumestatic = DATAPOOL.ROOT.battle_resume.staticdata;
				}
				if (DATAPOOL.ROOT.battle_resume != null && DATAPOOL.ROOT.battle_resume.modifydata != null)
				{
					resumemodifydata = DATAPOOL.ROOT.battle_resume.modifydata;
				}

				// If either half is missing, the restart RPC is awaited and initData becomes
				// non-null, so the fresh-start branch below runs with the battleinit read again
				// after the restart.
				if (resumemodifydata == null || resumestatic == null)
				{
					//セーブデータがない場合はリスタート
					yield return ObservableJRpc.SingleRestart().StartAsCoroutine();

					initData = new GameInitializeData();

					battleinit = DATAPOOL.ROOT.battleinit;
				}

				if (initData == null)
				{
					//セーブデータがあるのでシングルセーブから始める。
					battleCore.import_data(resumestatic, resumemodifydata);
					// Cleared after import, so a later PreInitialize no longer finds this resume
					// data in DATAPOOL.
					DATAPOOL.ROOT.battle_resume = null;
					getSingle = battleCore.getResumeData();

					// Each saved player state goes to the guardian at its pos, so every pos must
					// be a valid PlayerGuardians index.
					foreach (var p in getSingle.player_after)
					{
						PlayerGuardian_Net player = battleData.PlayerGuardians[p.pos];
						player.index = p.pos;
						player.after = p;
					}

					CodexUtil.WriteToFile("getResumeData_" + System.DateTime.Now.ToString("HH_mm_ss") + ".txt", CodexUtil.ConvertJson(getSingle));
				}
			}

			if (initData != null) {
				battleCore.SingleBattleInit (battleinit.stage_id, battleinit, null, "single", false);

				var aisetting = PlayerPrefsData.AISetting;
				// The stored AI setting is used only when longer than one character, and every
				// entry is applied.
				if (1 < aisetting.Length) {
					CodexUtil.DLog ("aisetting = " + aisetting);
					var AiCharaList = CodexUtil.ToObject<AICharaInfo[]> (aisetting);
					foreach (var aiChara in AiCharaList) {
						battleCore.update_ai_mode (aiChara.index, aiChara.ai);
					}
				}

				// Both branches leave getSingle set, and the timeline dump and BattleLog below
				// read it.
				getSingle = battleCore.loadNextWave (false, "0");

			}
				
				
			DumpTimeline("initialize timeline", getSingle.timeline);

			BattleLog = getSingle;

			// Saved right after setup, so a resume point exists before the first action.
			SaveBattleData();

			battleData.wavedata = battleCore.buildWaveNumberList ();

			// In NPC multi matches, every guardian whose uid differs from the local user's gets a
			// random AI mode, never manual or MP saving. The mode is sent to the core through
			// SendAIModeUpdate.
			if (DATAPOOL.ROOT.matchSetting.IsNpcMulti ()) {
				BattlePlayer.Instance.battleData.SetActiveAI (true);
				var helperIndex = DATAPOOL.ROOT.battleinit.guardian.Indexed ().Where (x => x.Element.uid != DATAPOOL.ROOT.userdata.uid).Select (x => x.Index);

				var AI_pattern = Enum.GetValues (typeof(CONSTPARAM.ENUM_PlayerAi)).Cast<CONSTPARAM.ENUM_PlayerAi> ().Where(x => x != CONSTPARAM.ENUM_PlayerAi.AI_MANUAL).Where (x => x != CONSTPARAM.ENUM_PlayerAi.AI_MP_SAVING).ToArray();

				foreach (var index in helperIndex) {
					CONSTPARAM.ENUM_PlayerAi ai = AI_pattern.PickUpRandom ();
					BattlePlayer.Instance.battleData.PlayerGuardians [index].aiReactiveP.Value = (int)ai;
					BattlePlayer.Instance.SendAIModeUpdate (index, (int)ai);
				}
			}
		}

		public override void DoRoomStart()
		{
			// The base start runs first. Then the timeline coroutine is subscribed and tied to
			// this component's lifetime.
			base.DoRoomStart();

			// Timelineの解析
			Observable.FromCoroutine(DoRoomStartTimeline).Subscribe().AddTo(this);
		}

		/// <summary>
		/// Exports static and modified state as JSON off the main thread. Then, on the main thread,
		/// it writes both to files stamped with the stage id and time and passes them to
		/// BattleResumeData.
		/// </summary>
		private void SaveBattleData()
		{
			//オフラインの場合は記録しない。
			if (DATAPOOL.ROOT.matchSetting.IsNpcMulti ()) {
				return;
			}

			var staticJsonString = Observable.Start (() => CodexUtil.ConvertJson (battleCore.export_static ()));
			var modifyJsonString = Observable.Start (() => CodexUtil.ConvertJson (battleCore.export_modified ()));
			// WhenAll keeps argument order, so json[0] is the static data and json[1] the modified
			// data.
			Observable.WhenAll (staticJsonString, modifyJsonString).ObserveOnMainThread ().Subscribe (json => {
				CodexUtil.WriteToFile (string.Format ("syvaza_stageid_{0}_{1}_savestatic.json", battleData.StageId, System.DateTime.Now.ToString ("HH_mm_ss")), json [0]);
				CodexUtil.WriteToFile (string.Format ("syvaza_stageid_{0}_{1}_savemodified.json", battleData.StageId, System.DateTime.Now.ToString ("HH_mm_ss")), json [1]);
				BattleResumeData.SaveBattleData (json [0], json [1]);
			}).AddTo (this.gameObject);
		}

		public override void SendAction(int ability, string owner)
		{
			if(Debug.isDebugBuild)
			{
				CodexUtil.DLog("ability = " + ability + ", curEnemy = " + this.curEnemyTarget + ", curPlayerTarget = " + this.curPlayerTarget);
			}
			// The player's half of the turn is computed locally. State is saved before the new
			// turn result is published.
			battlesequenceimpl.actionPlayerHalf(battleCore, ability, this.curEnemyTarget, this.curPlayerTarget);
			SaveBattleData();
			var nextLog = battleCore.currentTurnResult;

			BattleLog = nextLog;

			var timeline = battleCore.getTimeLineData ();
			DumpTimeline ("playerActionTimeline", timeline);
			// The base call runs last, after BattleLog already holds this turn's result.
			base.SendAction(ability,owner);
		}

		public override void SendContinue()
		{
			//依存先PlayerがJRPCが処理できないのでオーバーライドしてしまう。
			ObservableJRpc.StageContinue().Subscribe(_=> {
				// Continuing runs only once the StageContinue RPC emits.
				var nextLog = battleCore.Continuing();
				BattleLog = nextLog;
				DumpTimeline("continue", nextLog.timeline);
				base.SendContinue();
			}).AddTo(this); 
		}

		public override void SendRequestNextWave()
		{
			// The next wave is loaded straight from the core, and DoNextWaveTimeline plays it once
			// BattleLog holds the new log.
			var singlelog = battleCore.loadNextWave (false, "0");
			BattleLog = singlelog;

			DumpTimeline("nextwave timeline", singlelog.timeline);

			DoNextWaveTimeline();
		}

		protected override IEnumerator RequestItemCatchResponse(IObserver<itemCatchResponse> observer)
		{
			// Every collected drop id is sent to the core with the local uid. The answer is
			// emitted once and the observer completes without waiting.
			var res = battleCore.catchDroppedItems (this.collectItemIds.Select (x => (object)x.Value.dropId).ToArray(), DATAPOOL.ROOT.uid);
			CodexUtil.DLog ("request Item Catch " + collectItemIds.toString<KeyValuePair<int, DropItemId>> ());
			CodexUtil.DLog ("request Item Catch Response = " + CodexUtil.DebugToJson (res));
			observer.OnNext (res);
			observer.OnCompleted ();
			yield break;
			
		}

		protected override IObservable<PlayerInfoRPC> PlayerStatusSyncAsObservable(PlayerInfoRPC rpcInfo)
		{
			// The given info is echoed back unchanged as a one-value observable.
			return Observable.Return(rpcInfo);
		}

		/// <summary>
		/// リザルト情報を要求する。
		/// </summary>
		public override IEnumerator RequestResultInfo(IObserver<BattleData> observer)
		{
			// The result for the local uid is stored in battleData before battleData is emitted.
			battleData.resultInfo = battleCore.getResult(DATAPOOL.ROOT.uid);
			
			observer.OnNext(battleData);
			observer.OnCompleted();
			yield break;
		}

		public override void SendRewardRequest()
		{
			//報酬はもらえます。
			var result = battleCore.getResult (DATAPOOL.ROOT.uid);
			// Uses the same getResult call as RequestResultInfo.
			base.ReceiveReward (result);
		}

		public override void SendAIModeUpdate(int playerIndex, int aimode)
		{
			battleCore.update_ai_mode (playerIndex, aimode);
		}

		protected override IObservable<Unit> RequestSecondHalfLog()
		{
			// Runs the enemy half of the turn. The empty observable completes at once, so callers
			// continue without waiting.
			battlesequenceimpl.actionEnemyHalf (battleCore);
			var nextLog = battleCore.currentTurnResult;
			BattleLog = nextLog;

			var timeline = battleCore.getTimeLineData ();
			DumpTimeline ("enemyActionTimeline", timeline);
			return Observable.Empty<Unit>();
		}

		public override IEnumerator RequestGetAfter(IObserver<getAfterResponse> observer)
		{
			var res = battleCore.getCurrentState();
			CodexUtil.DLog("getCurrentState = \n" + CodexUtil.DebugToJson(res));
			observer.OnNext(res);
			observer.OnCompleted();
			yield break;
		}


		[PunRPC]
		override protected void RequestResumeDataRPC(PhotonMessageInfo info)
		{
			CodexUtil.DLog("info = " + info.sender.ToStringFull());
			// Each player and enemy guardian at a saved pos gets its saved state before BattleLog
			// is replaced and the timeline replays. The replay subscription is tied to
			// dotimelineDispose.
			var res = battleCore.getResumeData();

			foreach(var g in res.player_after )
			{
				PlayerGuardian_Net p_guardian = battleData.PlayerGuardians[g.pos];
				p_guardian.after = g;
			}
			
			foreach(var g in res.enemy_after )
			{
				EnemyGuardian_Net e_guardian = battleData.EnemyGuardians[g.pos];
				e_guardian.after = g;
			}

			BattleLog = res;
			DoTimelineObservable().Subscribe(_=>{
				CodexUtil.DLog("RequestResumeDataRPC Timeline終了");
			}).AddTo(dotimelineDispose);
			
		}

		protected override IObservable<Unit> RevivePlayerWait ()
		{
			// Completes immediately with no values. KickPlayerWait below does the same.
			return Observable.Empty<Unit> ();
		}
		protected override IObservable<Unit> KickPlayerWait ()
		{
			return Observable.Empty<Unit> ();
		}

		// 剣投げデバッグ用
		// スキルインデックスとスキルID

		public void ChangeAbilityFordebug(int skillIndex, int abilityId)
		{

		}
	}


}
