/*
 * Runs the online, Photon-networked version of a turn battle by overriding the base battle
 * player's phase hooks. Server calls go to a JSON-RPC battle endpoint; the master client or room
 * creator asks the server for the authoritative log, then sends a Photon RPC stamped with
 * battleData.lastTime so the other clients fetch the same log with getReplay and drop stale
 * messages through checkRpcMessage. Shared reactive state (roomStartCount, readyMemberCount,
 * maxPlayer, isActionEnemyHalfReplayOk) gates each phase until every player reports ready or
 * MaxWaitSeconds passes. Disconnected, reconnected and kicked players are tracked in lists and
 * reported to the server during the kick and revive waits, and fatal failures end in RetireLocal.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Codex.Battle;

using jalraren.messagingpack.battle.v20150427;
using jalraren.battle.v20150427;
using UnityEngine;
using CONSTPARAM;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using Unity.Linq;
using Codex.Matching;
using SampleClassLibrary;

/// <summary>
/// オンライン戦闘 プレイヤー
/// </summary>
namespace Codex {
  /// <summary>
  /// Each phase here follows one shape: a local server request, an RPC to the others, and a wait on
  /// readiness counters. Subscriptions tied to dotimelineDispose are cancelled as a group when the
  /// timeline is reset or the player retires.
  /// </summary>
  public class MultiBattlePlayer : BattlePlayer {
    // 切断中のユーザーか
    [SerializeField]
    bool IsDisconnectUser = false;

    [SerializeField]
    ClientState peerState;

    // リタイア済みか
    [SerializeField]
    bool retired;

    // ルーム解散がありえるフェーズか
    [SerializeField]
    bool roombreakPhase;

    // 戦闘データ取得済みの人数
    [SerializeField]
    IntReactiveProperty roomStartCount = new IntReactiveProperty();

    // プレイヤー同期完了判定用コレクション
    [SerializeField]
    ReactiveCollection<string> ownerReactiveCollection = new ReactiveCollection<string>();

    // 前半リプレイ準備完了通知
    [SerializeField]
    BoolReactiveProperty isActionEnemyHalfReplayOk = new BoolReactiveProperty(false);

    // 準備完了したメンバー
    [SerializeField]
    ReactiveCollection<PhotonMessageInfo> readyMemberCount = new ReactiveCollection<PhotonMessageInfo>();

    // ルームに入っている最大人数
    [SerializeField]
    IntReactiveProperty maxPlayer = new IntReactiveProperty(1);

    // RoomStart処理完了したか
    [SerializeField]
    BoolReactiveProperty IsRoomStarted = new BoolReactiveProperty(false);

    // 切断したメンバー
    [SerializeField]
    List<PPlayerInfo> disconnectMembers = new List<PPlayerInfo>();

    // 接続してきたメンバー
    [SerializeField]
    List<PPlayerInfo> reconnectMembers = new List<PPlayerInfo>();

    // 準備完了していない為切断したメンバー
    [SerializeField]
    List<PPlayerInfo> kickedMembers = new List<PPlayerInfo>();

    // アクション送信済みフラグ
    bool isSendActionDone = false;

    // マスター待機ウィンドウ
    [SerializeField]
    [ReadOnly]
    GameObject waitingMasterWindow;

    // プレイヤー情報送信受信通知
    Subject<PlayerInfoRPC> rpcWait;

    // 受信通知の準備前に届いたプレイヤー情報
    List<PlayerInfoRPC> pendingRpcInfos = new List<PlayerInfoRPC>();

    // 前半リプレイ受信通知
    Subject<Unit> enemyHalfReplayWait = new Subject<Unit>();

    // サーバーが待機しているとみなす最大時間(s)
    int MaxWaitSeconds {
      // Reads define row 1 each time it is accessed, scales the configured seconds by
      // Time.timeScale and truncates to int; for example, 30 seconds at timeScale 2 gives 60. A
      // Timeout captures the value at the moment it is built.
      get {
        var defineData = DatapoolFinderEx.findById<Datapool.Staticdata.Sd_define, int>(
          DATAPOOL.ROOT.Sd_define,
          1 // id
        );

        // If the define row cannot be found, the wait falls back to 60 seconds, still scaled by
        // Time.timeScale.
        if (defineData == null) {
          Debug.LogError("Sd_define find error.");
          return (int)(60 /* 60秒 */ * Time.timeScale);
        }

        return (int)(defineData.multi_other_player_wait_sec * Time.timeScale);
      }
    }

    // 各プレイヤーが送信アクション完了しているか
    bool IsSendActionDone {
      get {
        return isSendActionDone;
      }
      // Every change is logged on debug clients so the per-round reset points can be followed in
      // logs.
      set {
        CodexUtil.DLogOnDebugClient("IsSendActionDone=" + value);
        isSendActionDone = value;
      }
    }

    /// <summary>
    /// The writer always sends roomStartCount, and sends the speed-up value second only when it is
    /// the room creator. The reader takes two ints in that same order, so the write order and the
    /// read order must stay matched.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
      if (stream.isWriting) {
        int tmp = roomStartCount.Value;
        stream.Serialize(ref tmp);
        if (battleData.isRoomCreater) {
          tmp = battleData.activeSpeedUpRP.Value;
          stream.Serialize(ref tmp);
        }
      } 
      else {
        int tmp = 0;
        stream.Serialize(ref tmp);
        roomStartCount.Value = tmp;

        tmp = 0;
        stream.Serialize(ref tmp);
        battleData.activeSpeedUpRP.Value = tmp;
      }
    }

    /// <summary>
    /// Registering this component as observed makes Photon call OnPhotonSerializeView.
    /// UnreliableOnChange sends data only when the serialized values change.
    /// </summary>
    void Awake() {
      photonView.ObservedComponents.Add(this);
      photonView.synchronization = ViewSynchronization.UnreliableOnChange;
    }

    protected override void Start() {
      base.Start();

      // maxPlayer is the threshold for the start and ready counters. It is decreased once for each
      // disconnect and reset to the live player count after the kick and revive waits.
      maxPlayer.Value = PhotonManager.Instance.PlayerCount;

      //プレイヤー情報同期　終了判定
      ownerReactiveCollection.ObserveCountChanged()
        .Where( x => PhotonManager.IsMasterClient)
        .Where( x => x == maxPlayer.Value)
        .Subscribe( x => {
          // Only the master ends a sync round. It does so once the number of owner entries added
          // by PlayerStatusSyncRPC or CatchCollectItemsRPC equals maxPlayer; for example, the
          // third Add with 3 players sends PlayerSyncEndRPC. Clearing the collection resets the
          // count for the next round.
          RPC("PlayerSyncEndRPC", PhotonTargets.All);
          ownerReactiveCollection.Clear();
        }).AddTo(manualDispose);

      // Photon接続待ち
      PhotonManager.Instance.OnPlayerConnectedAsObservable()
        .Subscribe(player => {
          CodexUtil.DLog("playerConnected " + player);
          // The comparer keeps one entry per player. RevivePlayerWaitCore reads this list to
          // decide whether to broadcast RequestResumeDataRPC.
          if (!reconnectMembers.Contains(player, new PPlayerInfoEqualityComparer())) {
            reconnectMembers.Add(player);
          }
        }).AddTo(manualDispose);

      //戦闘データ取得後、RoomInit()
      Observable.CombineLatest(
        roomStartCount,
        maxPlayer
      ).Do(vs => CodexUtil.DLog("roomstartCount maxPlayer vs: " + vs.toString()))
      .FirstOrDefault(v => v[0] == v[1])
        .Timeout(TimeSpan.FromSeconds(MaxWaitSeconds))
        .Catch((TimeoutException ex) => {
          // 自分だった場合の対応
          if (!PhotonManager.IsConnectedPhoton) {
            // A timeout while this client has itself lost Photon retires it. In every timeout case
            // the fallback pair [1,1] still satisfies the subscriber, so the battle starts with
            // whoever is present.
            RetireLocal(true);
          }

          // 集まらなかった場合は1人で始める
          return Observable.Return<IList<int>>(new[] { 1, 1 });
        })
        .Subscribe(_ => {
          // Runs once, either when roomStartCount equals maxPlayer (for example 2 of 2 logs
          // obtained) or after the timeout fallback. It is called locally here, and the
          // IsRoomStarted guard inside makes any repeat call harmless.
          AllUserBattleDataObtainedRPC();
        })
        .AddTo(manualDispose);

      //ownerの移譲(MasterClientが切断したとき)
      PhotonManager.Instance.MasterClientSwitchedAsObservable()
        .Where(newMaster => newMaster.Item2.owner.Equals(DATAPOOL.ROOT.uid)) //新しいオーナーが自分の時のみ
        .SelectMany(newMaster => {
          // Reached only when the new master's owner is this user. The server is told the room id
          // and this uid, and a failed request retires this client.
          CodexUtil.DLog("あなたがNewMaster = " + newMaster);

          // サーバに新しいMasterClientUserIDをPUSH
          return ObservableJsonrpcClient.RequestBattle("changeOwnerMe", new object[] {
            newMaster.Item1, // roomId
            newMaster.Item2.owner // 新しいmasterClientUserId
          },
            () => { RetireLocal(true); }, // failure
            true
          );
        })
        .Subscribe(result => {
          CodexUtil.DLog("changeownerme end");
        })
        .AddTo(manualDispose);

      // Sets up the ready-count watcher that every ActionReadyRPC wait in this class depends on.
      Subscribe();

      maxPlayer.Subscribe(v => {
        CodexUtil.WLogOnDebugClient("人数が変わった: " + v);
      })
      .AddTo(this);
    }

    /// <summary>
    /// 切断したプレイヤーを監視する
    /// </summary>
    void DisconnectPhotonObserver() {
      // Subscribed only after PreInitialize has the battle data, so disconnects are tracked only
      // from that point.
      PhotonManager.Instance.OnPlayerDisconnectedAsObservable()
        .Subscribe(player => {
          // roombreakPhase is set on wave loss and cleared by a continue. Losing the room creator
          // during that window dissolves the room for this client.
          if (player.owner.Equals(battleData.roomCreater) && roombreakPhase) { // ルームバトルにおいて、ルーム作成者が切断したのでルーム解散
            RetireLocal(true, true);
            return;
          }

          //切断通知
          if (!disconnectMembers.Contains(player, new PPlayerInfoEqualityComparer())) {
            disconnectMembers.Add(player);
            // The Contains check stops a repeated disconnect event from lowering the ready
            // threshold twice for the same player.
            maxPlayer.Value = maxPlayer.Value - 1;
          }

          CodexUtil.DLog("player.owner = "
                         + player.owner + ", battleData.Next = " + battleData.NextGuardian.owner);

          // 切断したユーザーが行動不能だった場合、順番が飛ばないので、行動させて進める
          if (player.owner.Equals(battleData.NextGuardian.owner) && PhotonManager.IsMasterClient && IsPrompt) {
            // Only the master, and only while a prompt is active, acts for a disconnected player
            // whose turn is next. Without this the turn order would not advance.
            Controller2D.SendNormalAttack();
          }
        })
        .AddTo(manualDispose);
    }

    /// <summary>
    /// 再開データを取得してタイムラインを再生する
    /// </summary>
    protected void requestReJoinedRoom() {

      // 3, バトル情報参照
      ObservableJsonrpcClient.RequestBattle("getResumeData", new object[] {
        battleData.RoomId
      }).Select(result => {
        // The resume log replaces BattleLog before the timeline is replayed. The subscription
        // belongs to dotimelineDispose, so a retire cancels it.
        SingleTurnbattleLogs log = result.resumedata;
        BattleLog = log;

        return log;
      })
      .SelectMany(_ => DoTimelineObservable())
      .Subscribe(_ => {
        CodexUtil.DLog("requestRejoinedRoom ");
      }).AddTo(dotimelineDispose);
    }
    #region RPCメソッド

    [PunRPC]
    void AllUserBattleDataObtainedRPC() {
      // 二度目以降は無視する
      if (IsRoomStarted.Value) return;
      IsRoomStarted.Value = true;

      // ObservableReconnect emits when Photon drops. The disconnect screen is shown, the running
      // timeline is cancelled by replacing dotimelineDispose, and IsDisconnectUser is set so RPC
      // handlers ignore messages until RequestResumeDataRPC clears it.
      PhotonManager.Instance.ObservableReconnect().SelectMany(dialog => {
        CodexUtil.DError("Disconnect From Photon :" + DATAPOOL.ROOT.uid);
        Controller2D.ShowDisconnectScreen();
        dotimelineDispose.Dispose();
        dotimelineDispose = new CompositeDisposable();
        IsDisconnectUser = true;
        if (roombreakPhase) {
          // During the room-break phase, reconnecting is not attempted; the error goes to the
          // error handler below, which retires.
          return Observable.Throw<Unit>(new Exception("roombreakphaseでのネットワーク切断"));
        }
        return PhotonManager.Instance.ConnectAsObservable();
      }).SelectMany(_ => PhotonManager.Instance.ObservableJoinRoom(PhotonManager.Instance.joinedRoom))
      .FirstOrDefault()
      .RepeatUntilDestroy(this)
      .Subscribe(x => {
        CodexUtil.DError("Photon再接続成功しました。");
        }, e => {
          CodexUtil.DError("Photon再接続失敗しました。:" + e);
          RetireLocal(true);
        }
      )
      .AddTo(manualDispose);

      // 1, 準備OKボタン表示
      Observable.FromCoroutine(DoRoomStartTimeline)
        .Subscribe(_ => { })
        .AddTo(this);
    }

    [PunRPC]
    void BattleDataObtainedRPC(string owner, PhotonMessageInfo info) { // 準備完了 通知
      CodexUtil.DLog("BattleDataObtainedRPC: " + info);
      if(IsDisconnectUser) return;

      // Each call counts one more player with battle data. Because the call is sent AllBuffered,
      // late joiners receive it too, and the count also reaches others through
      // OnPhotonSerializeView.
      roomStartCount.Value = roomStartCount.Value + 1;
    }
    #endregion

    #region IBattleOwner

    /// <summary>
    /// Matched players call RoomStart, take its log and count themselves directly. Every other play
    /// style fetches a replay from time 0 and announces itself through BattleDataObtainedRPC, which
    /// increments the count on each client including this one.
    /// </summary>
    public override IEnumerator PreInitialize(GameInitializeData initData) {
      if (initData.setting.playStyle == Codex.Matching.PlayStyle.Style_MultiReq) {
        battleData.RoomId = initData.roomId;

        // マッチングで新たに選出された同士のRoomStart
        RequestBattleServer("RoomStart", new object[] { initData.roomId }
        ).Subscribe(result => {
          DisconnectPhotonObserver();

          PhotonManager.RoomStartRPC(initData.roomId);

          BattleLog = result.battlelog;

          roomStartCount.Value = roomStartCount.Value + 1;
        }).AddTo(dotimelineDispose);
      } else {
        // The arguments are room id, the timeline time to replay from, and a mode letter that
        // differs at each getReplay call site in this class.
        object[] param = new object[] { initData.roomId, 0, "r" };
        RequestBattleServer("getReplay", param).Subscribe(result => {
          CodexUtil.DLogOnDebugClient("roomID: " + initData.roomId.Color(Color.white));

          DisconnectPhotonObserver();

          SingleTurnbattleLogs log = result.battlelog;
          log.isGetReplay = true;
          BattleLog = log;
          DumpTimeline("RoomStart getReplay", log.timeline);

          RPC("BattleDataObtainedRPC", PhotonTargets.AllBuffered, DATAPOOL.ROOT.uid);
        },
        (ex) => {
          RetireLocal(true);
        })
        .AddTo(dotimelineDispose);
      }
      // The coroutine returns at once; the real work finishes inside the subscriptions above.
      yield break;
    }

    /// <summary>
    /// 前半が終了した後の処理
    /// </summary>
    /// <param name="timeline">Timeline.</param>
    protected override IObservable<Unit> ObservableHalfResume(JALRARENTimeLine[] timeline) {
      // Clearing the flag at each phase boundary lets the next SendAction through. The same reset
      // happens in ObservableWaveLose, ObservableWaveCleared and HalfEndCore.
      IsSendActionDone = false;
      return base.ObservableHalfResume(timeline);
    }

    protected override IObservable<Unit> ObservableWaveLose(JALRARENTimeLine[] timeline) {
      IsSendActionDone = false;
      // Marks the window in which the room creator leaving dissolves the room. It stays set until
      // a continue succeeds.
      roombreakPhase = true;

      // If the room creator is already gone, the others are told to break up and this client
      // retires with an empty observable, so the base wave-lose flow never runs.
      if (disconnectMembers.Any(p => p.owner.Equals(battleData.roomCreater))) {
        RPC("RoomBreakUp", PhotonTargets.Others);
        RetireLocal(true);
        return Observable.Empty<Unit>();
      }

      return base.ObservableWaveLose(timeline);
    }

    protected override IEnumerator WaveLose() {
      // There are three outcomes. If no continue is allowed, the player retires. The room creator
      // waits for everyone to be ready and then shows the continue window. Other players show a
      // waiting window and announce that they are ready.
      if (StageUtil.NotContinue(battleData.stagelist)) {
        BattlePlayer.Retire();
      }
      else if (battleData.isRoomCreater) {
        RPC("ActionReadyRPC", PhotonTargets.All);
        // On timeout the error handler only clears readyMemberCount, so the continue window still
        // opens with whoever responded.
        yield return isActionEnemyHalfReplayOk
          .FirstOrDefault(b => b)
          .Timeout(TimeSpan.FromSeconds(MaxWaitSeconds))
          .StartAsCoroutine((Exception ex) => {
            readyMemberCount.Clear();
          });
        isActionEnemyHalfReplayOk.Value = false;

        ScreenManager.Instance.ShowDialog("ContinueWindow").StartAsCoroutine();
      }
      else {
        // The window stored here is destroyed by SendContinueRPC when the creator's continue
        // arrives.
        AssetLoader.loadPrefab("WaitingMasterWindow").StartAsCoroutine(go => {
          waitingMasterWindow = Controller2D.AddChild(go);
        });

        RPC("ActionReadyRPC", PhotonTargets.All);
      }
    }

    protected override IObservable<Unit> ObservableWaveCleared(JALRARENTimeLine[] timeline) {
      IsSendActionDone = false;
      return base.ObservableWaveCleared(timeline);
    }

    /// <summary>
    /// プレイヤーアクション送信
    /// </summary>
    /// <param name="ability"></param>
    /// <param name="owner"></param>
    public override void SendAction(int ability, string owner) {
      CodexUtil.DLog("nextguardian = " + battleData.NextGuardian + ", owner = " + DATAPOOL.ROOT.uid);
      // Only the local player's own action is sent; calls for other owners return here.
      if (!DATAPOOL.ROOT.uid.Equals(owner)) return;

      // 念のため
      if (IsSendActionDone) {
        CodexUtil.WLogOnDebugClient("isSendActionDone alreadyDone.");
        return;
      }
      // The flag is set before the request so that repeated input while the request is pending is
      // dropped.
      IsSendActionDone = true;

      object[] param = new object[] { battleData.RoomId, ability, curEnemyTarget, curPlayerTarget };
      RequestBattleServer("actionPlayerHalf", param).Subscribe(result => {
        SingleTurnbattleLogs log = result.battlelog;

        DumpTimeline("playerActionTimeline", log.timeline);

        BattleLog = log;

        CodexUtil.DLog("BattleActionLog = " + CodexUtil.DebugToJson(result.battlelog));

        // Others are told only after the new log is stored, and lastTime lets them discard the
        // message if they already hold newer data. base.SendAction then plays the action locally.
        RPC("SendActionReplayRPC", PhotonTargets.Others, battleData.lastTime);
        base.SendAction(ability, owner);
      }).AddTo(dotimelineDispose);
    }

    /// <summary>
    /// 前半が終了した後の処理の後半
    /// </summary>
    public override IEnumerator HalfEndCore() {
      IsSendActionDone = false;

      return base.HalfEndCore();
    }
    
    #region 前半の終了処理

    // プレイヤーの行動リプレイ
    [PunRPC]
    public void SendActionReplayRPC(long timestamp, PhotonMessageInfo info) {
      // Stale or disconnected-state messages are dropped before any request is made.
      if (checkRpcMessage(timestamp)) return;
      CodexUtil.DLog("SendActionReplayRPC info = " + info.sender.ToStringFull());

      JALRARENTimeLine lastTimeLine = battleData.Timeline.LastOrDefault();
      // Replays start after the newest local timeline entry, or from 0 when the timeline is empty.
      long lastTlTime = lastTimeLine != null ? lastTimeLine.tltime : 0;
      object[] param = new object[] { battleData.RoomId, lastTlTime, "p" };
      RequestBattleServer("getReplay", param).Subscribe(result => {
        SingleTurnbattleLogs log = result.battlelog;
        log.isGetReplay = true;
        BattleLog = log;
        DumpTimeline("playerActionTimeline getReplay", log.timeline);
        // Passing -1 and null plays the fetched replay through the base flow without sending a new
        // action.
        base.SendAction(-1, null);
      }).AddTo(dotimelineDispose);

    }

    #endregion

    #endregion

    [PunRPC]
    void StopTimerRPC() {
      // Forwards to onStopTimerEvent only when it has been set.
      if(onStopTimerEvent != null)
        onStopTimerEvent.OnNext(Unit.Default);
    }
    #region NextWave

    /// <summary>
    /// 次ウェーブのリクエストを送る
    /// </summary>
    public override void SendRequestNextWave() {
      // Sends the room id and the internal wave number; the returned log is stored before
      // DoNextWaveTimeline plays it.
      RequestBattleServer("NextWave", new object[] { battleData.RoomId, battleData.WaveNumInternal }).Subscribe(result => {
        SingleTurnbattleLogs log = result.battlelog;

        DumpTimeline("nextwave timeline", log.timeline);

        BattleLog = log;
        DoNextWaveTimeline();
        }).AddTo(dotimelineDispose);
    }

    #endregion

    #region Continue

    /// <summary>
    /// コンティニューリクエストをサーバに送る
    /// </summary>
    public override void SendContinue() {
      // Only the room creator sends Continue. The other players reach base.SendContinue through
      // SendContinueRPC instead.
      if (battleData.isRoomCreater) {
        ObservableJsonrpcClient.RequestBattle("Continue", new object[] { battleData.RoomId }
        ).Subscribe(result => {
          // The free-coin count is reduced locally by 100 only after the server accepts the
          // continue.
          DATAPOOL.ROOT.userdata.coin_free -= 100;
          RPC("SendContinueRPC", PhotonTargets.Others, battleData.lastTime);

          SingleTurnbattleLogs log = result.battlelog;

          DumpTimeline("continue", log.timeline);

          BattleLog = log;
          roombreakPhase = false;
          base.SendContinue();
        }).AddTo(dotimelineDispose);
      }
    }

    [PunRPC]
    public void SendContinueRPC(long timestamp, PhotonMessageInfo info) {
      if (checkRpcMessage(timestamp)) return;

      // Resetting the ready flag keeps a ready state from the wave-loss wait from carrying into
      // the next wait.
      isActionEnemyHalfReplayOk.Value = false;

      CodexUtil.DLog("SendContinueRPC info = " + info.sender.ToStringFull());
      // Last() needs at least one timeline entry; the replay starts after it.
      object[] param = new object[] { battleData.RoomId, battleData.Timeline.Last().tltime, "c" };
      RequestBattleServer("getReplay", param).Subscribe(result => {
        // Closes the continue dialog and the waiting window opened in WaveLose before the
        // continued battle plays.
        ScreenManager.Instance.CloseDialog();
        if (waitingMasterWindow != null) {
          waitingMasterWindow.Destroy();
          waitingMasterWindow = null;
        }

        result.battlelog.isGetReplay = true;
        BattleLog = result.battlelog;
        roombreakPhase = false;
        DumpTimeline("getReplay continue", result.battlelog.timeline);

        base.SendContinue();
      }).AddTo(dotimelineDispose);
    }

    #endregion

    #region 待機処理

    /// <summary>
    /// 後半ログ取得が準備完了したことを伝え、集まるまで待機する
    /// この命令を発行した人が次の処理を開始するまでに接続してなかったら切断する
    /// </summary>
    protected override IObservable<Unit> OtherPlayerWaitAsync() {
      CodexUtil.DLog("OtherPlayerWaitAsync");

      Observable.NextFrame().Subscribe(_ => {
        // Sent to All, so this client also counts itself in readyMemberCount. The send is deferred
        // by one frame.
        RPC("ActionReadyRPC", PhotonTargets.All);
      }).AddTo(this);

      return isActionEnemyHalfReplayOk
        .FirstOrDefault(b => b)
        .Timeout(TimeSpan.FromSeconds(MaxWaitSeconds))
        .CatchIgnore((TimeoutException ex) => {
          CodexUtil.DError("OtherPlayerWaitAsync timeout : " + ex);
          CloseNotReadlyPlayersConnection();

          isActionEnemyHalfReplayOk.Value = false;
          readyMemberCount.Clear();
          RPC("ActionReadyRPC", PhotonTargets.All);
        })
        .ForEachAsync(_ => {
          // On success the flag is lowered so the next round's wait starts from false.
          isActionEnemyHalfReplayOk.Value = false;
        });
    }

    // 応答を返してないプレイヤーを切断する
    void CloseNotReadlyPlayersConnection() {
      // Only the master can close other players' connections.
      if (!PhotonManager.IsMasterClient) return;

      kickedMembers.Clear();

      PhotonPlayer[] currentPlayers = PhotonNetwork.playerList;
      PhotonPlayer[] readyMemberList = readyMemberCount.Select(x => x.sender).ToArray();

      // MasterClient(自分)もreadyMemberListに追加されないので切断されるのを防ぐためここで指定
      PhotonPlayer[] closePlayerList =
        currentPlayers.Where(x => !readyMemberList.Contains(x) && x != PhotonNetwork.player).ToArray();

      for (int i = 0; i < closePlayerList.Length; i++) {
        bool closeResult = PhotonNetwork.CloseConnection(closePlayerList[i]);
        CodexUtil.WLog("Photon.CloseConnection " + closePlayerList[i].name + " Result=" + closeResult);

        // Kicked players are recorded for KickPlayerWaitCore, which reports them as disconnected.
        kickedMembers.Add(new PPlayerInfo(closePlayerList[i]));
      }

      // Reports how many connections were closed, which can be zero.
      ObservableJsonrpcClient.ReportMultiBattleEvent("CloseNotReadlyPlayersConnection", string.Empty,
        new Dictionary<string, object> { { "closePlayerNum", closePlayerList.Length } });
      CodexUtil.WLog("CloseNotReadlyPlayersConnection Done.");
    }

    #endregion

    #region アイテム獲得処理

    /// <summary>
    /// アイテムの獲得レスポンスをリクエストする
    /// </summary>
    /// <returns>The item catch response.</returns>
    /// <param name="observer">Observer.</param>
    protected override IEnumerator RequestItemCatchResponse(IObserver<itemCatchResponse> observer) {
      List<object> data = new List<object>();
      data.Add(battleData.RoomId);
      // The second argument is a single array of the drop ids of the collected items.
      data.Add(
        collectItemIds.Select(x => (object)x.Value.dropId)
        .ToArray()
      );
     
      RequestBattleServer("catchDroppedItems", data.ToArray())
      .Subscribe(result => {
        // The observer receives the server's drop result; the coroutine itself ends immediately
        // after the request starts.
        observer.OnNext(result.dropresult);
        observer.OnCompleted();
      }).AddTo(dotimelineDispose);

      yield break;
    }

    /// <summary>
    /// プレイヤー状態を全員に送信する
    /// </summary>
    /// <param name="rpcInfo">Rpc info.</param>
    protected override IObservable<PlayerInfoRPC> PlayerStatusSyncAsObservable(PlayerInfoRPC rpcInfo) {
      // A new subject is created for each sync round. Infos that arrived before it existed are
      // drained and replayed first through StartWith.
      rpcWait = new Subject<PlayerInfoRPC>();
      PlayerInfoRPC[] earlyInfos = pendingRpcInfos.ToArray();
      pendingRpcInfos.Clear();
      String json =  CodexUtil.ConvertJson(rpcInfo);
      // Sent to All, so this client's own info also comes back through PlayerStatusSyncRPC and is
      // counted for the master's end check.
      RPC("PlayerStatusSyncRPC", PhotonTargets.All, json, DATAPOOL.ROOT.uid);
      return rpcWait.AsObservable().StartWith(earlyInfos);
    }

    [PunRPC]
    public void PlayerStatusSyncRPC(string json, string owner, PhotonMessageInfo info) {
      if(IsDisconnectUser) return;
      CodexUtil.DLog("PlayerStatusSyncRPC info = " + info.sender.ToStringFull());
      Dictionary<string, PPlayerInfo> players = PhotonManager.PlayerInfoDictionary();
      PlayerInfoRPC rpcInfo = CodexUtil.ToObject<PlayerInfoRPC>(json);
      // players[owner] requires the sender's uid to be in Photon's player dictionary.
      CodexUtil.DLog("sender name = " + players[owner].name + ", sp = " + 
                     rpcInfo.info.Select(x => x.sp).ToArray().ToStrings().Join(", "));

      // Every received status adds an owner entry, and the master uses the count of these entries
      // to decide when to send PlayerSyncEndRPC.
      ownerReactiveCollection.Add(owner);
      // Infos that arrive before PlayerStatusSyncAsObservable creates the subject are kept and
      // replayed when it starts.
      if (rpcWait == null) {
        pendingRpcInfos.Add(rpcInfo);
        return;
      }
      rpcWait.OnNext(rpcInfo);
    }

    [PunRPC]
    public void PlayerSyncEndRPC(PhotonMessageInfo info) {
      if(IsDisconnectUser) return;
      CodexUtil.DLog("PlayerSyncEndRPC info = " + info.sender.ToStringFull());
      // Completing the subject ends the sync stream returned by PlayerStatusSyncAsObservable.
      rpcWait.OnCompleted();
    }

    [PunRPC]
    public void CatchCollectItemsRPC(string json, string owner, PhotonMessageInfo info) {
      if(IsDisconnectUser) return;
      CodexUtil.DLog("CatchCollectItemsRPC info = " + info.sender.ToStringFull());
      Dictionary<string, PPlayerInfo> players = PhotonManager.PlayerInfoDictionary();
      PlayerInfoRPC rpcInfo = CodexUtil.ToObject<PlayerInfoRPC>(json);
      CodexUtil.DLog("sender name = " + players[owner].name + ", sp = " + 
                     rpcInfo.info.Select(x => x.sp).ToArray().ToStrings().Join(", "));

      // Counts toward the same end-of-sync check as status sync before the caught items are handed
      // on.
      ownerReactiveCollection.Add(owner);
      ItemCatchedNotifier(rpcInfo);
    }    

    #endregion

    #region リザルト処理

    /// <summary>
    /// リザルトを受け取る
    /// </summary>
    /// <returns>The result info.</returns>
    /// <param name="observer">Observer.</param>
    public override IEnumerator RequestResultInfo(IObserver<BattleData> observer) {
      IObservable<DATAPOOL> request = ObservableJsonrpcClient.RequestBattle("getResultInfo", new object[] { battleData.RoomId });
      // The coroutine waits for the result info before emitting battleData.
      yield return request.StartAsCoroutine(result => {
        battleData.resultInfo = result.battleresult;
      });

      observer.OnNext(battleData);
      observer.OnCompleted();
    }
    #endregion

    /// <summary>
    /// 現在の戦闘状態を取得する
    /// </summary>
    /// <param name="observer">Observer.</param>
    public override IEnumerator RequestGetAfter(IObserver<getAfterResponse> observer) {
      // The observer gets the getAfter part of the current state once the request completes.
      RequestBattleServer("getCurrentState", new object[] { battleData.RoomId })
        .Subscribe(result => {
          CodexUtil.DLog("getAfterlog = " + CodexUtil.DebugToJson(result));
          observer.OnNext(result.getAfter);
          observer.OnCompleted();
        }).AddTo(dotimelineDispose);

      yield break;
    }

    #region 切断

    /// <summary>
    /// 切断したユーザーをサーバに報告する
    /// </summary>
    /// <returns>The disconnected user.</returns>
    public override IObservable<Unit> SendDisconnectedUser() {
      // 切断したユーザーが一度しか報告されない保障は無い。
      object[] param = new object[] { battleData.RoomId, disconnectMembers.Select( p => p.owner ).ToArray() };
      // Names and owners are copied before the list is cleared, so the next disconnect starts with
      // a fresh list.
      string[] names = disconnectMembers.Select( p => p.name ).ToArray();
      string[] owners = disconnectMembers.Select( p => p.owner ).ToArray();
      disconnectMembers.Clear();
 
      // Only the master reports MemberDisconnect; on other clients the Where filter lets the
      // observable complete empty.
      return Observable.Where(Observable.ReturnUnit(), _ => PhotonManager.IsMasterClient
      ).SelectMany(_ => ObservableJsonrpcClient.RequestBattle("MemberDisconnect", param
      ).ForEachAsync(result => {
        // The after states, lastTime, names and owners go to every client so that all of them
        // rewrite player states the same way.
        RPC("RewriteAfterRPC", 
          PhotonTargets.All,
          CodexUtil.ConvertJson(result.player_after),
          battleData.lastTime,
          names,
          owners
        );
      }));
    }

    [PunRPC]
    public void RewriteAfterRPC(string afterjson, long timestamp, string[] username, string[] owners, PhotonMessageInfo info) {
      // Stale messages are dropped, and so is this message while this client is marked as
      // disconnected.
      if (checkRpcMessage(timestamp)) return;

      if (owners.Contains(DATAPOOL.ROOT.uid)) {// 切断した本人だった場合、切断フラグが立ってるものを 強制リタイア
        // The user who was reported as disconnected forcibly retires here.
        ObservableJsonrpcClient.ReportMultiBattleEvent("RetiredByConnectionClose", string.Empty);
        if (battleData.roomCreater.Equals(DATAPOOL.ROOT.uid)) { // ルーム作成者だったらルーム解散、入ってた人全員強制リタイアさせる
          RPC("RoomBreakUp", PhotonTargets.Others);
        }
        RetireLocal(true);

        return;
      }

      CodexUtil.DLog("RewriteAfter info = " + info.sender.ToStringFull());

      SingleTurnbattleLogs.currentGuardianState[] after = CodexUtil.ToObject<SingleTurnbattleLogs.currentGuardianState[]>(afterjson);
      CodexUtil.DLog("RewriteAfter nameplate = " + after.Select(s => s.nameplate).toString());
      // The after array is applied by position and needs at least as many entries as
      // PlayerGuardians.
      for (int i = 0; i < battleData.PlayerGuardians.Length; i++) {
        PlayerGuardian_Net pNet = battleData.PlayerGuardians[i];
        pNet.after = after[i];
      }

      // 切断した人の残りHPが0なのでその表示を反映させる
      if (updatePlayerAfter != null) updatePlayerAfter.OnNext(new DisConnectInfo() {
        after = battleData.PlayerGuardians,
        currentIndex = Math.Max(battleData.TurnGuardianIndex, 0)
      });

      // 切断したユーザーを表示
      ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.BATTLE_USER_LOST, username.Join(" & ")
      ).Subscribe(_ => {
        // The lost-user dialog lists the names joined with " & ", for example "A & B", and closes
        // when answered.
        ScreenManager.Instance.CloseDialog();
      }).AddTo(gameObject);
    }

    #endregion

    #region 部屋の守護者からアクション指示を受け取る

    /// <summary>
    /// 前半リプレイ～プレイヤーターン～後半リプレイまで行う
    /// </summary>
    protected override IObservable<Unit> RequestSecondHalfLog() {
      // A new subject is needed each round because ActionEnemyHalfReplayRPC completes the previous
      // one.
      enemyHalfReplayWait = new Subject<Unit>();

      // Any error in RequestEnemyAction, such as the ten-second wait timing out on a non-master,
      // starts it again after one second.
      return Observable.OnErrorRetry(Observable.FromCoroutine(RequestEnemyAction), (Exception ex) => {
        ex.ToString();
      }, TimeSpan.FromSeconds(1));
    }

    IEnumerator RequestEnemyAction() {
      // The master runs the enemy half and then releases the others. Each non-master announces
      // that it is ready, waits for the master's signal, and fetches the replay.
      if (PhotonManager.IsMasterClient) {
        // 相手の行動決定＋シミュレーション
        yield return RequestBattleServer("actionEnemyHalf", new object[] { battleData.RoomId }
        ).StartAsCoroutine(result => {
          SingleTurnbattleLogs log = result.battlelog;

          DumpTimeline("enemyActionTimeline", log.timeline);
          BattleLog = log;
        });

        // The master counts itself as ready through this RPC.
        RPC("ActionReadyRPC", PhotonTargets.All);

        CodexUtil.DLog("isActionenemyHalfReplayOk1 = " + isActionEnemyHalfReplayOk);
        // 全員の準備完了を待つ
        yield return isActionEnemyHalfReplayOk
          .FirstOrDefault(b => b)
          .Timeout(TimeSpan.FromSeconds(MaxWaitSeconds))
          .StartAsCoroutine((b) => {
            // The wait clears readyMemberCount on success and on timeout alike, so the master
            // continues after MaxWaitSeconds even if someone has not answered.
            readyMemberCount.Clear();
          }, (ex) => {
            CodexUtil.ELog(ex.Message);
            readyMemberCount.Clear();
          });

        CodexUtil.DLog("isActionenemyHalfReplayOk2 = " + isActionEnemyHalfReplayOk);
        isActionEnemyHalfReplayOk.Value = false;
        // lastTime lets receivers drop the signal if their own log is newer.
        RPC("ActionEnemyHalfReplayRPC", PhotonTargets.Others, battleData.lastTime);
      } 
      else {
        CodexUtil.DLog("enemyHalfReplayWait now");
        System.Exception timeoutError = null;

        // Ready is announced before waiting so that the master's count can reach maxPlayer.
        RPC("ActionReadyRPC", PhotonTargets.All);

        // マスターからの通知を待つ
        yield return enemyHalfReplayWait
          .Timeout(TimeSpan.FromSeconds(10))
          .StartAsCoroutine((Exception exp) => {
            timeoutError = exp;
          });

        if (timeoutError != null) {
          CodexUtil.DError("enemyHalfReplayWait timeout");
          throw timeoutError;
        }

        // 後の処理はフラグが立っていたら始まるので、ここで後始末
        isActionEnemyHalfReplayOk.Value = false;

        // Fetches the enemy-half replay after the newest timeline entry; Last() needs a non-empty
        // timeline.
        object[] param = new object[] { battleData.RoomId, battleData.Timeline.Last().tltime, "e" };
        yield return RequestBattleServer("getReplay", param).StartAsCoroutine(result => {
          result.battlelog.isGetReplay = true;
          BattleLog = result.battlelog;
          DumpTimeline("enemyActionTimeline getReplay", result.battlelog.timeline);
        });
      }
    }
    #endregion

    #region Unity ms教

    /// <summary>
    /// 上記取得処理がmasterClientに限られているので、全員が受け取ったことを知らせるRPC
    /// </summary>
    void Subscribe() {
      // ObserveCountChanged(true) emits the current count at once, so a change in maxPlayer alone
      // can also complete a wait.
      Observable.CombineLatest(
        readyMemberCount.ObserveCountChanged(true),
        maxPlayer
      ).Subscribe(values => {
        CodexUtil.DLog("readyMemberCount : " + values[0] + ", playercount: " + values[1]);
        // For example, with maxPlayer 3 the third distinct ActionReadyRPC makes the count 3, which
        // raises the flag and clears the list. If a player disconnects and maxPlayer drops from 3
        // to 2 while 2 are ready, the flag is raised at once.
        if (values[0] >= values[1]) { // val[0] 受け取った
          isActionEnemyHalfReplayOk.Value = true;
          readyMemberCount.Clear();
        }
      }).AddTo(this);
    }

    [PunRPC]
    void ActionReadyRPC(PhotonMessageInfo info) {
      // Duplicates from the same sender ID, such as the re-announce after a timeout, are counted
      // only once.
      if (!readyMemberCount.Any(p => p.sender.ID == info.sender.ID)) {
        CodexUtil.DLog("actionReadyRPC: " + info);
        readyMemberCount.Add(info);
      }
      else {
        CodexUtil.DLog("同じメンバーからRPC来てる: " + info);
      }
    }

    protected override IEnumerator Prompt(JALRARENTimeLine[] timeline) {
      // The base prompt runs to completion before the checks below.
      yield return Observable.FromCoroutine(() => base.Prompt(timeline)).StartAsCoroutine();

      // 行動プレイヤとネームプレートが乖離していないか確認
      string nextGuardianOwner = battleData.NextGuardian.owner;
      JALRARENTimeLine t = timeline.FirstOrDefault(x => x.does == CDXstorytype.PROMPT);
      if (t != null) {
        // who is zero-based and is added to 1 before string concatenation, so who 0 gives "1".
        string msg = t.who + 1 + "番目のユーザーのターンです";
        string actionTurnUser = battleData.PlayerGuardians[t.who].owner;

        bool nextGuardianOwnerIsDisconnected = disconnectMembers.Any(p => p.owner.Equals(nextGuardianOwner));
        // A mismatch is reported only when the next guardian's owner is still connected.
        if (nextGuardianOwner != actionTurnUser && !nextGuardianOwnerIsDisconnected) {
          ObservableJsonrpcClient.ReportMultiBattleEvent("MissMatchActionUserOnMultiBattle", string.Empty
            , new Dictionary<string, object> { { "nextGuardianOwner", nextGuardianOwner }, { "actionTurnUser", actionTurnUser } });
          Debug.LogError("MissMatchActionUserOnMultiBattle");
        }

        CodexUtil.DLog(msg.Color(Color.white));
      }

      CodexUtil.DLog("disconnectMembers " + disconnectMembers.toString() + ", " + nextGuardianOwner);

      // 切断したユーザーが行動不能だった場合、順番が飛ばないので、行動させて進める
      if (disconnectMembers.Count > 0 && disconnectMembers.Any(p => p.owner.Equals(nextGuardianOwner)) && PhotonManager.IsMasterClient) {
        // Same rule as in DisconnectPhotonObserver: the master acts for a disconnected player
        // whose turn has come.
        Controller2D.SendNormalAttack();
      }
    }

    // 前半リプレイ準備完了をマスターから受け取る
    [PunRPC]
    public void ActionEnemyHalfReplayRPC(long timestamp, PhotonMessageInfo info) {
      if (checkRpcMessage(timestamp)) return;
      CodexUtil.DLog("actionEnemyHalfReplay info = " + info.sender.ToStringFull());
      // Emitting and completing ends the non-master's wait in RequestEnemyAction.
      enemyHalfReplayWait.OnNext(Unit.Default);
      enemyHalfReplayWait.OnCompleted();
    }
    #endregion

    #region 再戦処理

    /// <summary>
    /// 報酬を受け取るリクエスト
    /// </summary>
    public override void SendRewardRequest() {
      ObservableJsonrpcClient.RequestBattle("getResultInfo", new object[] { battleData.RoomId }
      ).Subscribe(result => {
        // The server's battle result is handed to ReceiveReward.
        ReceiveReward(result.battleresult);
      }).AddTo(dotimelineDispose);
      
    }
    #endregion

    #region End
    /// <summary>
    /// 切断から復帰したユーザーが再開データを取得する
    /// </summary>
    [PunRPC]
    protected override void RequestResumeDataRPC(PhotonMessageInfo info) {
      // Every client receives this RPC and clears its reconnect list, but only clients marked as
      // disconnected go on to resume.
      reconnectMembers.Clear();
      CodexUtil.DLog("RequestResumeDataRPC info = " + info);

      if (!IsDisconnectUser) return;
      IsDisconnectUser = false;

      // The ready threshold is reset to the current room size after rejoining.
      maxPlayer.Value = PhotonManager.Instance.PlayerCount;

      ObservableJsonrpcClient.RequestBattle("getResumeData", new object[]{ battleData.RoomId }
      ).Select(result => result.resumedata
      ).Subscribe(log => {
        DumpTimeline("getResumeData", log.timeline);
        foreach (SingleTurnbattleLogs.currentGuardianState currentState in log.player_after) {
          // Player states are written by their pos field. Enemies are rebuilt from scratch because
          // their list may have changed while this client was away.
          PlayerGuardian_Net pNet = battleData.PlayerGuardians[currentState.pos];
          pNet.after = currentState;
        }

        List<EnemyGuardian_Net> enemyList = new List<EnemyGuardian_Net>();
        foreach (SingleTurnbattleLogs.currentGuardianState currentState in log.enemy_after) {
          enemyList.Add(new EnemyGuardian_Net(currentState));
        }
        battleData.EnemyGuardians = enemyList.ToArray();

        BattleLog = log;

        DoTimelineObservable().Subscribe(_ => {
          CodexUtil.DLog("RequestResumeDataRPC Timeline終了");
          // The disconnect screen is removed whether the replay ends normally or fails; a failure
          // also retires.
          Controller2D.gameObject.Children().Where(g => g.name.StartsWith("DisconnectScreen")).Destroy();
        }
        , (ex) => {
          Controller2D.gameObject.Children().Where(g => g.name.StartsWith("DisconnectScreen")).Destroy();
          RetireLocal(true);
        }).AddTo(dotimelineDispose);
      }).AddTo(dotimelineDispose);
    }

    /// <summary>
    /// ルームブレイクする
    /// </summary>
    /// <param name="info">Info.</param>
    [PunRPC]
    void RoomBreakUp(PhotonMessageInfo info) {
      CodexUtil.DLog("RoomBreakUp:" + info);

      // Retires with the host-left breakup dialog.
      RetireLocal(true, true);
    }
    [PunRPC]
    void RetireRPC(bool showDialog, bool isRoomBreakUp, PhotonMessageInfo info) {
      // The dialog is forced on only when this user is neither the room creator nor the sender of
      // the RPC.
      if (!battleData.roomCreater.Equals(DATAPOOL.ROOT.uid)
      && !new PPlayerInfo(info.sender).owner.Equals(DATAPOOL.ROOT.uid)){
        // ルーム作成者 && rpc送信者 が自分以外だったら、自分はメッセージを表示するようにする
        showDialog = true;
      }

      RetireLocal(showDialog, isRoomBreakUp);
    }

    /// <summary>
    /// 呼ばれれば戦闘メソッドを強制戦闘終了する
    /// </summary>
    /// <param name="showDialog">If set to <c>true</c> show dialog.</param>
    void RetireLocal(bool showDialog, bool isRoomBreakUp = false) {
      // The retired flag makes every later call a no-op, so retiring runs only once.
      if (retired) {
        return;
      }
      retired = true;

      // Timeline中だったら止めて良いはず
      if (dotimelineDispose != null) {
        // Cancels every timeline-related request and playback that is still running.
        dotimelineDispose.Dispose();
        dotimelineDispose = null;
      }

      // 次の画面を出す前に切断中の場合は切断してから画面を切う
      // 画面遷移は他でも使われているので、遷移後に切断処理を入れるのが難しいのと、実害はなさそうなのでここに入れている
      Observable.NextFrame().Subscribe(x => {
        // The Photon disconnect is deferred by one frame, and the screen change below is driven by
        // the chain that follows.
        PhotonManager.Instance.PhotonDisconnect();
      }).AddTo(this);

      ScreenManager.Instance.RemoveAllHistory();
      ScreenManager.Instance.CloseDialog(true);
      // Dialog Show
      Observable.ReturnUnit()
      .SelectMany(_ => {
        if(showDialog){
          CodexUtil.DLog("dialogbutton create");
          if (isRoomBreakUp) {
            return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.HOST_LEAVE_BREAKUP).FirstOrDefault();
          } else {
            return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.ROOM_LEAVED).FirstOrDefault();
          }
        } else {
          CodexUtil.DLog("dialogbutton none");
          return Observable.Return(DialogButton.BUTTON_R);
        }
      })
      .SelectMany(_ => Codex.Matching.ObservableJRpc.RoomLeave(battleData.RoomId)) // この部屋から抜けた
      .SelectMany(_ => ObservableJRpc.StageRetire(battleData.StageId, battleData.RoomId)) // ステージから逃げた
      .SelectMany(_ => ScreenManager.Instance.SetNextScreen((int)MainWindow.ENUM.RewardMenu))
      .Subscribe(_ => {})
      .AddTo(this);
    }

    /// <summary>
    /// 戦闘から逃げる
    /// </summary>
    /// <param name="uid">Uid.</param>
    protected override void RetireCore(string uid) {
      // OFFLINEに落ちてたら、移動しちゃう すでにマルチになったらこの処理じゃないからあまり気にしなくていいだろ
      if (Application.internetReachability == NetworkReachability.NotReachable) {
        // With no network at all, this client retires locally and shows the dialog.
        RetireLocal(true);
        return;
      }

      Dictionary <string, PPlayerInfo> playerInfoDictionary = PhotonManager.PlayerInfoDictionary();

      if (battleData.roomCreater.Equals(uid)) {
        // When the room creator retires, the room is broken up for everyone; if the RPC returns
        // false, the breakup is done locally.
        if (!RPC("RetireRPC", PhotonTargets.All, false, true)) {// ルーム解散
          RetireLocal(false, true);
        }
      } else if (!playerInfoDictionary.ContainsKey(battleData.roomCreater)) {// ルーム作成者がいない
        if (!RPC("RetireRPC", PhotonTargets.All, false, true)) {// ルーム解散
          RetireLocal(false, true);// RPC自分が弾いたんで
        }
      } else {
        // Otherwise only this player leaves, with no dialog.
        RetireLocal(false);
      }
    }
    #endregion

    #region WAIT

    protected override IObservable<Unit> KickPlayerWait() {
      // Any error is reported, then Retire is called and the wait completes empty.
      return Observable.FromCoroutine<Unit>((observer) => KickPlayerWaitCore(observer))
        .Catch((Exception e) => {
          ObservableJsonrpcClient.ReportMultiBattleEvent("KickPlayerWaitError", e.Message);

          BattlePlayer.Retire();
          return Observable.Empty<Unit>();
        });
    }

    IEnumerator KickPlayerWaitCore(IObserver<Unit> observer) {
      // キックされたメンバーなし
      if(kickedMembers.Count == 0){
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
        yield break;
      }

      CodexUtil.WLogOnDebugClient("KickPlayerWaitCore Start");

      // 切断者として報告
      disconnectMembers.Clear();
      // Kicked players replace the disconnect list so that SendDisconnectedUser reports exactly
      // them.
      kickedMembers.ForEach(x => disconnectMembers.Add(x));

      // 強制切断したぶんmaxPlayersはサーバーに通知しといた方が良いと思う
      PhotonManager.SetRoomMaxPlayerChange();
      // サーバに切断者を報告
      yield return SendDisconnectedUser().StartAsCoroutine();

      // The local threshold and the room's maxPlayers follow the remaining player count.
      maxPlayer.Value = PhotonManager.Instance.PlayerCount;
      PhotonManager.Instance.room.maxPlayers = maxPlayer.Value;

      // The wait is released before the kick event is reported, so kickNum still reads the list
      // before it is cleared.
      observer.OnNext(Unit.Default);
      observer.OnCompleted();

      ObservableJsonrpcClient.ReportMultiBattleEvent("KickPlayerDone", string.Empty,
        new Dictionary<string, object>{ { "kickNum", kickedMembers.Count } });

      kickedMembers.Clear();

      CodexUtil.WLogOnDebugClient("KickPlayerWaitCore Done.");
    }
    
    // キックの返事だけじゃなく切断通知もここに
    protected override IObservable<Unit> RevivePlayerWait() {
      return Observable.FromCoroutine<Unit>((observer) => RevivePlayerWaitCore(observer))
        .Catch((RoomDissolveException ex) => {
          ObservableJsonrpcClient.ReportMultiBattleEvent("RetireFromRevivePlayerWait", ex.Message);

          BattlePlayer.Retire();
          return Observable.Empty<Unit>();
        });
    }
    
    IEnumerator RevivePlayerWaitCore(IObserver<Unit> observer) {
      // 切断したメンバーなし
      if (disconnectMembers.Count == 0) {
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
        yield break;
      }

      int roomMaxMember = battleData.RoomMemberCount();
      CodexUtil.DLog("復旧待ち : " + disconnectMembers.toString());

      int tryCount = 0;
      int tryMaxCount = 30;
      CodexUtil.DLog("roomMaxMember: " + roomMaxMember + ", maxPlayer: " + maxPlayer.Value);
      // Polls once a second while fewer players than the room size are present. tryCount runs
      // through 0 to 30, so the loop can last about 31 seconds and exits with tryCount 31 when
      // nobody returns.
      while (roomMaxMember > PhotonManager.Instance.PlayerCount && tryCount <= tryMaxCount) {
        yield return new WaitForSeconds(1);
        tryCount++;
      }

      Dictionary<string, PPlayerInfo> playerInfoDictionary = PhotonManager.PlayerInfoDictionary();
      // The loop iterates over a copy because matching entries are removed from disconnectMembers
      // inside it.
      PPlayerInfo[] copyDisconnectMembers = disconnectMembers.ToArray();
      foreach (PPlayerInfo info in copyDisconnectMembers) {
        if (playerInfoDictionary.Select(p => p.Value.owner).Contains(info.owner)) {
          disconnectMembers.RemoveAll(p => p.owner.Equals(info.owner)); // 復旧して切断リストから外れてた場合
          continue;
        }
      }

      // Remaining disconnected players are reported only after the full wait has run out.
      if (tryCount > tryMaxCount && disconnectMembers.Count > 0) {
        if(!PhotonNetwork.connectedAndReady) {
          observer.OnError(new Exception());
          yield break;
        }

        // A missing room creator dissolves the room, which RevivePlayerWait turns into a retire.
        if (!playerInfoDictionary.ContainsKey(battleData.roomCreater)) {
          observer.OnError(new RoomDissolveException("ルーム解散"));
          yield break;
        }
        PhotonManager.SetRoomMaxPlayerChange();

        CodexUtil.DLog("切断者報告");
        yield return SendDisconnectedUser().StartAsCoroutine();
      }

      // If anyone reconnected, every client is asked to resume; only clients marked as
      // disconnected act on it.
      if (reconnectMembers.Count > 0) {
        RPC("RequestResumeDataRPC", PhotonTargets.All);
        reconnectMembers.Clear();
      }

      // 強制切断したぶんmaxPlayersはサーバーに通知しといた方が良いと思う
      maxPlayer.Value = PhotonManager.Instance.PlayerCount;
      PhotonManager.Instance.room.maxPlayers = maxPlayer.Value;

      observer.OnNext(Unit.Default);
      observer.OnCompleted();
    }

    /// <summary>
    /// 出所の分からないログを受けとり続けないように対策
    /// </summary>
    /// <returns><c>true</c>, if rpc message was checked, <c>false</c> otherwise.</returns>
    /// <param name="timestamp">Timestamp.</param>
    bool checkRpcMessage(long timestamp) {
      // Returns true, meaning the message is ignored, while this client is disconnected or when
      // its lastTime is newer than the sender's. For example, lastTime 1200 and timestamp 1100 are
      // dropped, while equal values are accepted.
      bool isLastMessage = IsDisconnectUser || battleData.lastTime > timestamp;
      CodexUtil.DLog("checkRpcMessage = " + timestamp + " lastTime = " + battleData.lastTime + " Changed=" + (isLastMessage+"").Color(Color.white));
      return isLastMessage;
    }
    #endregion

    IObservable<DATAPOOL> RequestBattleServer(string method, object param)
    {
       // On any request failure this client retires, and the error is still passed on to the
       // subscriber.
       return ObservableJsonrpcClient.RequestBattle(method, param, null, false)
                    .Catch((Exception ex) => {
                      RetireLocal(true);
                      return Observable.Throw<DATAPOOL>(ex);
                    });
    }

    // マルチなのでAIモードの変更はなし
    /// <summary>
    /// Sends the ai mode update.
    /// </summary>
    /// <param name="playerIndex">Player index.</param>
    /// <param name="aimode">Aimode.</param>
    public override void SendAIModeUpdate(int playerIndex, int aimode) { }

    protected override void OnDestroy() {
      base.OnDestroy();

      // Stops Photon from serializing this component and clears the registration made in Awake.
      photonView.ObservedComponents.Clear();
      photonView.synchronization = ViewSynchronization.Off;

      waitingMasterWindow = null;

      // Completing the subjects ends any subscriber that is still waiting on a sync round or the
      // enemy-half signal.
      if (rpcWait != null) {
        rpcWait.OnCompleted();
        rpcWait = null;
      }

      if (enemyHalfReplayWait != null) {
        enemyHalfReplayWait.OnCompleted();
        enemyHalfReplayWait = null;
      }
    }
  }
}
