/*
 * Runs the matching-room lobby screen. Setup loads sprite sheets, collects the guardian cells,
 * wires the Photon, chat and button streams, then creates or joins a room depending on
 * setting.roomOwner and draws it with RecreateRoom. Room refreshes go through a queue:
 * RoomInfoUpdteRequest only enqueues, and a per-frame loop runs one UpdateRoomInfo at a time,
 * gated by isRoomInfoUpdateEnable. Streams tied to the live room go into dispose, which is cut on
 * break-up or leave; the rest stay in destroyDispose until OnDestroy. When
 * TemporarilySaved.isNpcJoin is set, a timer (which can be paused) turns a room where the host is
 * still alone into an NPC multi room and fills it with helper guardians.
 */
using UnityEngine;
using Unity.Linq;
using UnityEngine.UI;
using UnityEngine.ScreenManagement;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Extensions.Linq;
using Codex;
using UniRx;
using UniRx.Triggers;
using Datapool.Staticdata;

namespace Codex.Matching
{
    public class MatchingReceptionScreen : ScreenBase
    {
        [SerializeField] Button releaseButton;
        [SerializeField] Button startButton;
        [SerializeField] Button cancelButton;
        [SerializeField] Button chatButton;
        [SerializeField] Button changeButton;
        [SerializeField] Text roomRangeText;
        [SerializeField] Text roomTargetText;
        [SerializeField] Text roomPurposeText;
        [SerializeField] Text areaNameText;
        [SerializeField] Text stageNameText;
        [SerializeField] Text passwordText;
        [SerializeField] Image passwordNoticeImage;
        [SerializeField] GameObject roomGuardianCellLayout;
        [SerializeField] GameObject matchingChatWindowRes;
        [SerializeField] GameObject cameraRes;
        [SerializeField] GameObject light1Res;
        [SerializeField] GameObject light2Res;
        [SerializeField] GameObject chatWindowRes;
        /// <summary>
        /// Not serialized. Found under the chat overlay instance during setup and used by the chat
        /// button and the send stream.
        /// </summary>
        MatchingChatWindow chatWindow;
        [SerializeField] MatchingMyRoomInfo myRoomInfo;
        /// <summary>
        /// Filled from the children of roomGuardianCellLayout in child order. Index i here matches
        /// index i of myRoomInfo.guardians in RecreateRoom, and the slot index carried by chat
        /// RPCs.
        /// </summary>
        MatchingRoomGuardianCell[] guardianCells;
        /// <summary>
        /// Set when the screen moves on to battle, so OnDestroy does not leave the room that the
        /// battle still uses.
        /// </summary>
        bool isGoBattle = false;
        /// <summary>
        /// Cycles DETAIL, GEAR, NAME by ChangeInformationState and is pushed to every cell.
        /// </summary>
        PartyInfomationsCell.INFORMATION_STATE currentState;
        /// <summary>
        /// Non-null only while a mode-change timer is pending. DisposeModeChangeTimer disposes it
        /// and sets it back to null.
        /// </summary>
        IDisposable timerDisposable;
        /// <summary>
        /// Set true by SetModeChangeTimer and false by DisposeModeChangeTimer. TimerAction checks
        /// it, so a timer that fires after being cancelled does nothing.
        /// </summary>
        bool isJoinableNpc;
        int numJoiningNpc;
        /// <summary>
        /// True while ChangeNormalMultiMode leaves and recreates the room. The left-room handlers
        /// then skip the back navigation and reset it to false.
        /// </summary>
        bool isRecreateRoom = false;
        /// <summary>
        /// Time.time at which the current mode-change timer was armed. Pausing subtracts it to get
        /// timeElapsed.
        /// </summary>
        float timeTimerStart;
        /// <summary>
        /// Seconds already run on the timer when it was paused. On resume the remaining time is
        /// TIME_MODE_CHANGE_TIMER minus this value.
        /// </summary>
        float timeElapsed;
        /// <summary>
        /// True while a timer is paused and waiting to be resumed through isPauseTimerRp.
        /// </summary>
        bool isPauseTimer = false;
        [SerializeField] Button reloadButton;
        /// <summary>
        /// Streams bound to the current room. After a UniRx CompositeDisposable has been disposed,
        /// anything added to it later is disposed at once, so later AddTo(dispose) calls never stay
        /// active.
        /// </summary>
        CompositeDisposable dispose = new CompositeDisposable();
        /// <summary>
        /// Streams that live until the screen is destroyed. ViewDidAppear can also dispose this
        /// group early before it navigates back.
        /// </summary>
        CompositeDisposable destroyDispose = new CompositeDisposable();
        /// <summary>
        /// Starts true, so an unplanned left-room or timeout is reported as a kick. RoomLeaveAsync
        /// sets it false for a voluntary leave. The value is copied into
        /// matchSetting.isKickFromRoom.
        /// </summary>
        bool isKickDisconnect = true;
        /// <summary>
        /// Seconds before the host, still alone, is switched to NPC multi. It is also the upper
        /// clamp when a paused timer resumes.
        /// </summary>
        static readonly double TIME_MODE_CHANGE_TIMER = 20.0;

        /// <summary>
        /// Runs before the screen shows. It loads sprites, hooks up chat and Photon events, then
        /// connects to the room and starts the refresh pump. The order matters: guardianCells must
        /// exist before the chat RPC handler and RecreateRoom index into it.
        /// </summary>
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {            
            MatchingSetting setting = DATAPOOL.ROOT.matchSetting;
            // Keeps the device awake while waiting in the lobby. OnDestroy restores the system
            // setting.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            currentState = PartyInfomationsCell.INFORMATION_STATE.DETAIL;

            // スプライトシートの取得を開始
            var loadss1 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MATCHING, this);
            var loadss2 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.BATTLEPARTS_AICHAT, this);
            var loadss3 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MAP, this);
            // Waits for all three sheets together, so the cells and RecreateRoom can look up
            // sprites from them.
            yield return Observable.WhenAll(loadss1, loadss2, loadss3).StartAsCoroutine();

            guardianCells = roomGuardianCellLayout.Children().OfComponent<MatchingRoomGuardianCell>().ToArray();

            var rpcobj = PhotonManager.Instance.GetComponent<ChatRpcObject>();
            rpcobj.ChatAsObservable().Subscribe(rpc =>
            {
                // Drops RPCs whose slot index is outside the cells. This includes -1 from a sender
                // with no first guardian.
                if (rpc.index < 0 || rpc.index >= guardianCells.Length)
                    return;
                // Shows the message as a chat bubble on the cell of the sender's slot.
                guardianCells[rpc.index].AddChatObject(chatWindowRes).GetComponent<ChatWindow>().Message = rpc.message;
            }).AddTo(dispose);

            // The overlay is added inactive. The chat button shows it, and sending or tapping the
            // overlay hides it.
            var overChatWindow = base.gameObject.Add(matchingChatWindowRes, TransformCloneType.KeepOriginal, active: false);

            chatWindow = overChatWindow.Child("MatchingChatWindow").GetComponent<MatchingChatWindow>();

            var overChatEventStream = overChatWindow.SafeAddComponent<ObservableEventTrigger>();

            // One frame after the overlay starts, it subscribes to the send event. n is the index
            // of the local user's first guardian, so receivers place the bubble on that slot.
            // FindIndex gives -1 if there is none.
            overChatEventStream.StartAsObservable()
                .DelayFrame(1)
                .SelectMany(_ => chatWindow.OnClickChatButton())
                .Subscribe(message =>
                {
                    //送信
                    int n = myRoomInfo.guardians.FindIndex(g => g.IsFirst && g.Owner == DATAPOOL.ROOT.uid);
                    rpcobj.SendRpcMessage(message, n);
                    //チャットオブジェクトの非表示
                    chatWindow.Hide();
                }).AddTo(destroyDispose);
            // Releasing a pointer anywhere on the overlay closes the chat window without sending.
            overChatEventStream.OnPointerUpAsObservable()
                .Subscribe(_ => {
                    chatWindow.Hide();
                }).AddTo(destroyDispose);

            //HACK: ForMulti
            if (setting.playStyle == PlayStyle.Style_MultiJoin)
            {
                // Disable start button (for multi join)
                startButton.gameObject.SetActive(false);

                // For a joiner: after the connection view appears, it waits up to 30 seconds for
                // the game start signal and then loads Map with the room's data. If 30 seconds
                // pass with no start, the Catch records the kick flag and goes back.
                PhotonManager.Instance.ShowConnectionAsObservable()
                    .SelectMany(_ => PhotonManager.GameStartAsObservable().Timeout(TimeSpan.FromSeconds(30)))
                    .SelectMany(_ => {
                        SingletonBase<ScreenManager>.Instance.HideConnecting ();
						SingletonBase<ScreenManager>.Instance.SetTipsView(true, false);
                        // Marks the battle as underway so OnDestroy keeps the room.
                        isGoBattle = true;
                        int nextScreen = ScreenID.Map;
                        GameInitializeData gameData = new GameInitializeData(){
                            roomId = myRoomInfo.room_id,
                            stageId = myRoomInfo.stageId,
                            setting = DATAPOOL.ROOT.matchSetting
                        };
                        //ロード終了後、次の画面へ遷移
                        return SetNextScreen(nextScreen, gameData);
                    })
                    .AsUnitObservable()
                    .Catch((System.TimeoutException ex) => {
                        CodexUtil.DLog("timeoutexception:" + isKickDisconnect);
                        DATAPOOL.ROOT.matchSetting.isKickFromRoom = isKickDisconnect;
                        SingletonBase<ScreenManager>.Instance.OnBackPressed();
                        return Observable.ReturnUnit();
                    })
                    .Subscribe().AddTo(destroyDispose);
            }
            // A real player arriving triggers a refresh, except in NPC multi, which has no server
            // room.
            var playerConnectedObservable = PhotonManager.Instance.OnPlayerConnectedAsObservable();

            playerConnectedObservable
                
                .Where(_ => !DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                .Do (_ => {
                    // A second real player makes NPC filling unnecessary, so the pending
                    // mode-change timer is cancelled.
                    if(TemporarilySaved.isNpcJoin){
                        DisposeModeChangeTimer();
                    }
                })
                .SelectMany(_ => RoomInfoUpdteRequest())
                .Subscribe().AddTo(destroyDispose);
            var playerdisconnectStream = PhotonManager.Instance.OnPlayerDisconnectedAsObservable();

            // A member other than the room owner leaving only needs a refresh.
            playerdisconnectStream
                .Where(_ => !DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                .Where(p => !p.owner.Equals(myRoomInfo.roomOwner))
                .SelectMany(_ => RoomInfoUpdteRequest())
                .Subscribe().AddTo(dispose);
            
            // When the room owner disconnects, the room is gone, so this client disconnects too.
            playerdisconnectStream
                .Where(_ => !DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                .Where(p => p.owner.Equals(myRoomInfo.roomOwner))
                .Subscribe(_ => DisconnectFromPhoton()).AddTo(destroyDispose);

            // On the owner's client, every disconnected player is also kicked on the server.
            // RoomUpdate then tells the others to refresh. This stream is in dispose, so it stops
            // once the room breaks up.
            playerdisconnectStream
                .Where(_ => !DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                .Where(p => myRoomInfo.IsRoomOwner)
                .SelectMany(p => RoomMemberKickAsync(p.owner))
                .Subscribe(_ => {
                    CodexUtil.DLog("roomupdateして");
                    PhotonManager.Instance.RoomUpdate();
                })
                .AddTo(dispose);

            var customRoomPropertiesChangedStream = PhotonManager.Instance.OnCustomRoomPropertiesChangedAsObservable();

            // For joiners only: when the room status property changes to started, RoomJoinAsync
            // runs again. That method leaves the room if it sees the started status. A refresh is
            // queued afterwards.
            customRoomPropertiesChangedStream
                .Do(p => CodexUtil.WLog("customRoomPropertiesChangedStream: " + p.ToStringFull()))
                .Where(_ => DATAPOOL.ROOT.matchSetting.IsMultiJoin())
                .Where(p => p.ContainsKey(RoomCustomPropertyKey.RP_ROOM_STATUS)
                       && Convert.ToInt32(p[RoomCustomPropertyKey.RP_ROOM_STATUS]) == RoomStatus.ROOM_STARTED)
                .Do(p => CodexUtil.WLog("roomstatus: " + p[RoomCustomPropertyKey.RP_ROOM_STATUS]))
                .SelectMany(_ => RoomJoinAsync())
                .Subscribe(_ => {
                    RoomInfoUpdteRequest();
                }).AddTo(destroyDispose);

            // When a joiner learns the room was broken up, it cuts the room streams and
            // disconnects. The left-room handler then navigates back.
            PhotonManager.Instance.RoomBreakUpAsObservable()
                .Where(_ => DATAPOOL.ROOT.matchSetting.IsMultiJoin())
                .Subscribe(_ => { dispose.Dispose(); PhotonManager.Instance.PhotonDisconnect(); })
                .AddTo(destroyDispose);

            // The lights are added before any model. RecreateRoom's cleanup keeps objects whose
            // name contains "Light".
            Add3DObject(light1Res);
            Add3DObject(light2Res);

            IObservable<Unit> connection;
            // The owner creates both the Photon room and the server room. Others join an existing
            // room by setting.roomId.
            if (setting.roomOwner)
            {
                connection = RoomCreateAsync();
            }
            else
            {
                connection = RoomJoinAsync();
            }

            // On success the cells and models are drawn. Errors are only logged, and setup goes
            // on. ViewDidAppear later checks whether Photon is actually in a room.
            yield return connection.StartAsCoroutine(_ =>
            {
                RecreateRoom();
            }, exception =>
            {
                CodexUtil.DLog("Exception " + exception);
            });
            currentState = PartyInfomationsCell.INFORMATION_STATE.DETAIL;

            for (int i = 0; i < guardianCells.Length; i++)
            {
                guardianCells[i].SetInformationState(currentState);
            }

            // Refresh pump. While the object is active, each frame starts at most one
            // UpdateRoomInfo, and only when the previous one has finished. Each queued entry
            // causes one fetch. For example, three requests in one frame become three fetches in
            // series, each at least 0.1 s apart.
            Observable.EveryUpdate()
                .Where(_ => gameObject.activeSelf)
                .Subscribe(_ => {
                    if (!roomInfoUpdateQueue.NullOrEmpty() && isRoomInfoUpdateEnable)
                    {
                        isRoomInfoUpdateEnable = false;
                        StartCoroutine(UpdateRoomInfo());
                        roomInfoUpdateQueue.Dequeue();
                    }
                    
                }).AddTo(this);
        }

        /// <summary>
        /// The trophy list is fetched before the screen initializes.
        /// </summary>
        public override IEnumerator InitialRequestData()
        {
            yield return Codex.ObservableJRpc.GetTrophyList().StartAsCoroutine();
        }

        /// <summary>
        /// The queued values are never read. Only the count of pending requests matters.
        /// </summary>
        Queue<bool> roomInfoUpdateQueue = new Queue<bool>();
        /// <summary>
        /// Cleared when a fetch starts, and set again by UpdateRoomInfo 0.1 s after the fetch ends.
        /// </summary>
        bool isRoomInfoUpdateEnable = true;

        /// <summary>
        /// Wires the buttons and the room-level events once the room data from setup is in place.
        /// </summary>
        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            
            
            CodexUtil.WLog("initializeScreen matchingscreen");
            // Release button, usable once: the server unlocks the room, the returned info replaces
            // myRoomInfo, the other clients are told to refresh, and the screen redraws.
            onClickReleaseButton()
                .Subscribe(roominfo =>
                {
                    myRoomInfo = roominfo;
                    PhotonManager.Instance.RoomUpdate();
                    RecreateRoom();
                }).AddTo(destroyDispose);

            reloadButton.OnClickAsObservable()
                .SelectMany(_ => RoomInfoUpdteRequest())
                .Subscribe()
                .AddTo(destroyDispose);

            // A RoomUpdate broadcast from another client queues a refresh. This is in dispose, so
            // it stops after a break-up or leave.
            PhotonManager.Instance.RoomUpdateAsObservable()
                .SelectMany(_ => RoomInfoUpdteRequest())
                .Subscribe()
                .AddTo(dispose);

            OnClickChatButton().Subscribe().AddTo(destroyDispose);

            changeButton.OnClickAsObservable()
                .Subscribe(_ => {
                    ChangeInformationState();
                }).AddTo(destroyDispose);

            // The owner must confirm in the matching dialog before leaving. A non-owner leaves at
            // once.
            cancelButton.OnClickAsObservable()
                .SelectMany(_ =>
                {
                    if(!myRoomInfo.IsRoomOwner)
                        return Observable.ReturnUnit();
                    else
                        return MatchingDialog.CreateMatchingDialog();
                })
                .SelectMany(_ => RoomLeaveAsync())
                .Subscribe()
                .AddTo(destroyDispose);

            OnClickStartButton().Subscribe().AddTo(destroyDispose);

            kickButtonClickedAsObservable().Subscribe().AddTo(destroyDispose);

            // Keep-alive for the owner outside NPC multi. It calls RoomLive, waits one minute, and
            // repeats until the screen is destroyed. The Where condition is checked again on each
            // round.
            Observable.ReturnUnit()
                .Where(_ => {
                    return myRoomInfo.roomOwner.Equals(DATAPOOL.ROOT.uid) && !DATAPOOL.ROOT.matchSetting.IsNpcMulti();
                })
                .SelectMany(_ => ObservableJRpc.RoomLive(myRoomInfo.room_id))
                .Delay(TimeSpan.FromMinutes(1))
                .FirstOrDefault().RepeatUntilDestroy(this).Subscribe()
                .AddTo(destroyDispose);

            // Runs five frames after Photon leaves the room. NPC multi is reset to MultiReq, the
            // kick flag is recorded, and the screen goes back unless a room recreation is in
            // progress.
            PhotonManager.LeftRoomAsObservable()
                .DelayFrame(5)
                .Subscribe(_ => {
                    SingletonBase<ScreenManager>.Instance.HideConnecting ();
                    if(DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                        DATAPOOL.ROOT.matchSetting.playStyle = PlayStyle.Style_MultiReq;
                    DATAPOOL.ROOT.matchSetting.isKickFromRoom = isKickDisconnect;
                    if (!isRecreateRoom)
                    {
                        SingletonBase<ScreenManager>.Instance.OnBackPressed();
                    }
                    isRecreateRoom = false;
                }).AddTo(destroyDispose);

            // Joiners never fill the room with NPCs.
            if(DATAPOOL.ROOT.matchSetting.IsMultiJoin()) {
                TemporarilySaved.isNpcJoin = false;
            }

            // Skip(1) ignores the value given on subscription, so only real changes act. Pausing
            // stores the elapsed time and stops the timer. Resuming arms the remaining time,
            // clamped to [2, 20]. For example, paused at 5 s gives 15 s; paused at 19.5 s gives
            // 0.5, which is raised to 2.
            DATAPOOL.ROOT.matchSetting.isPauseTimerRp
                .Skip(1)
                .Subscribe(isPause => 
                {
                    CodexUtil.WLog("isPauseTimer isPause = " + isPause);
                    if(TemporarilySaved.isNpcJoin) {
                        if(isPause) {
                            if(timerDisposable != null) {
                                timeElapsed = Time.time - timeTimerStart;
                                DisposeModeChangeTimer();
                                isPauseTimer = true;
                            }
                        }
                        else
                        {
                            if(isPauseTimer){
                                var timer = TIME_MODE_CHANGE_TIMER - timeElapsed;
                                timer = Math.Max(timer, 2);
                                timer = Math.Min(timer, TIME_MODE_CHANGE_TIMER);
                                SetModeChangeTimer(timer);
                                isPauseTimer = false;
                            }
                        }
                    }
                })
                .AddTo(this);
            
            // With NPC joining enabled, the host waits the full 20 s before NPCs are brought in.
            if(TemporarilySaved.isNpcJoin) {
                SetModeChangeTimer(TIME_MODE_CHANGE_TIMER);
            }
            
            CodexUtil.WLog("initializeScreen matchingscreen2");
        }

        /// <summary>
        /// Merges the kick clicks of all cells and opens the guardian detail screen for that
        /// guardian. A kick action is passed only when the cell allows kicking; otherwise it is
        /// null.
        /// </summary>
        IObservable<Unit> kickButtonClickedAsObservable ()
        {
            return guardianCells.Select(cell => cell.onClickKickButton())
                                .Merge()
                                .SelectMany(g => {
                                    var detail  = g.PInfo;
                                    var kickAction = g.isKickActive ? RoomMemberKickAsync(g.Owner) : null;
                                    var setting = new GuardianDetailScreen.GuardianDetailSetting(detail, kickAction);
                                    return SingletonBase<ScreenManager>.Instance.PushScreen(ScreenID.GuardianDetail, setting);
                                })
                                .AsUnitObservable();
        }

        /// <summary>
        /// In NPC multi the kick only edits the local guardian list and finds a replacement.
        /// Otherwise the server kicks the player, then the Photon connection is closed, and any
        /// exception from that close is swallowed.
        /// </summary>
        IObservable <Unit> RoomMemberKickAsync(string owner)
        {
            if(DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                return KickNpcPlayerAsync(owner);
            else
                return ObservableJRpc.RoomMemberKick(myRoomInfo.room_id, owner)
                    .Do(_ => {
                        try
                        {
                            PhotonManager.CloseConnection (owner);
                        }
                        catch (System.Exception e)
                        {
                        }
                    });
        }

        /// <summary>
        /// Draws the whole room from myRoomInfo: labels, password state, cell guardians and their
        /// 3D models. It is called after every create, join, refresh or local list change.
        /// </summary>
        void RecreateRoom()
        {
            // The release button only appears for a password room on the host's MultiReq side.
            releaseButton.gameObject.SetActive(myRoomInfo.usePassword && DATAPOOL.ROOT.matchSetting.IsMultiReq());
            passwordText.text = myRoomInfo.password;
            if (!myRoomInfo.usePassword)
            {
                // The notice sprite is only swapped here when there is no password. Nothing sets
                // it back.
                passwordNoticeImage.sprite = SpriteLoader.loadSprite("m_matching_pass02");
            }

            // Newlines are removed so each label shows on a single line.
            string rangeText = myRoomInfo.rangeText.Replace("\n", string.Empty);
            string respText = myRoomInfo.purposeText.Replace("\n", string.Empty);
            string targetText = myRoomInfo.targetText.Replace("\n", string.Empty);

            roomRangeText.text = rangeText;
            roomPurposeText.text = respText;
            roomTargetText.text = targetText;
            areaNameText.text = myRoomInfo.areaName;
            stageNameText.text = myRoomInfo.stageName;

            var observables = new List<IObservable<Tuple<GameObject, RawImage, Player_guardian>>>();
            foreach (var x in myRoomInfo.guardians.Select((g, i) => new { g, i }))
            {
                // Slot i of the room goes to cell i. The guardians list must not be longer than
                // guardianCells.
                var guardianCell = guardianCells[x.i];
                guardianCell.guardian = x.g;
                // In NPC multi, every filled slot not owned by the local user is marked as an NPC.
                guardianCell.isNpc = DATAPOOL.ROOT.matchSetting.IsNpcMulti() && x.g != null && x.g.Owner != DATAPOOL.ROOT.uid;
                observables.Add(guardianCell.loadPrefabAsync());
            }

            // Once every cell has finished loading, all non-light 3D objects are destroyed.
            // DelayFrame(1) lets Unity's end-of-frame Destroy complete before the new models are
            // added.
            observables.WhenAll().Do(models =>
            {
                Children3dObject().Where(go => !go.name.Contains("Light")).Destroy();
            }).DelayFrame(1).Subscribe(models =>
            {
                // 3Dゾーンにガーディアンを追加
                var offset = 0;
                foreach (var model in models)
                {
                    // Empty slots (no value, so WhenAll gives null) and slots that failed to load
                    // are skipped without using a position, so the remaining models stay packed.
                    if (model == null || model.Item1 == null || model.Item2 == null || model.Item3 == null)
                        continue;

                    var guardian3d = Add3DObject(model.Item1);
                    // Each placed model sits at its own position 100 units further right: the
                    // first at +100, the second at +200, and so on.
                    guardian3d.transform.position += Vector3.right * (offset + 1) * 100;
                    var camera = guardian3d.Add(cameraRes);
                    camera.GetComponent<ScreenGuardianCamera>().SetTargetGuardianModel(guardian3d, model.Item3, setting.screen_key);
                    var screenCamera = camera.GetComponent<Camera>();
                    // The model's camera renders into the cell's RawImage texture, which is only
                    // enabled once it has a source.
                    screenCamera.targetTexture = model.Item2.mainTexture as RenderTexture;
                    model.Item2.enabled = true;
                    offset++;
                }
            }).AddTo(destroyDispose);
            
        }

        /// <summary>
        /// Leaving as host in MultiReq also cuts the room streams and breaks up the Photon room for
        /// everyone. In every case the leave is marked voluntary, then the server leave runs and
        /// Photon disconnects after it.
        /// </summary>
        IObservable<Unit> RoomLeaveAsync()
        {
            if(DATAPOOL.ROOT.matchSetting.IsMultiReq())
            {
                dispose.Dispose();
            PhotonManager.Instance.RoomBreakUp();
            }
            isKickDisconnect = false;
            return ObservableJRpc.RoomLeave(myRoomInfo.room_id)
                .ForEachAsync(_ => { DisconnectFromPhoton(); });
        }

        /// <summary>
        /// Order: server join (stores the returned room), then Photon join, then a status check. A
        /// room already started throws RoomJoinException. That is caught here, the connecting view
        /// is hidden and the room is left. Otherwise the player properties are published.
        /// </summary>
        IObservable<Unit> RoomJoinAsync()
        {
            MatchingSetting setting = DATAPOOL.ROOT.matchSetting;

            return ObservableJRpc.RoomJoin(setting.roomId, setting.deckIndex, setting.password)
                .Do(room =>
                {
                    myRoomInfo = room;
                })
                .SelectMany(room =>
                {
                    return PhotonManager.Instance.JoinRoom(room.room_id);
                })
                .Select(room =>
                {
                    var r = new PhotonRoomInfo(room);
                    CodexUtil.DLog("proom.roomstatus = " + r.roomStatus);

                    if (r.roomStatus == RoomStatus.ROOM_STARTED)
                        throw new RoomJoinException(new object[] { "room is started" });

                    return Unit.Default;
                })
                .CatchIgnore<Unit, RoomJoinException>(e => {
                    SingletonBase<ScreenManager>.Instance.HideConnecting();
                    RoomLeaveAsync().Subscribe().AddTo(destroyDispose);
                })
                .ForEachAsync((Unit room) => {
                    SingletonBase<ScreenManager>.Instance.HideConnecting();
                    PhotonManager.Instance.SetPlayerProperty();
                });
        }

        /// <summary>
        /// One refresh cycle: fetch and redraw, then wait 0.1 s before letting the pump start the
        /// next one.
        /// </summary>
        IEnumerator UpdateRoomInfo()
        {
            CodexUtil.DLogOnDebugClient(PrimitiveTypeExtensions.Color("#7012 UpdateRoomInfo Called.", Color.white));
            yield return this.RoomInfo().StartAsCoroutine();
            yield return new WaitForSeconds(0.1f);
            isRoomInfoUpdateEnable = true;
        }
        
        /// <summary>
        /// Only queues the request and returns an empty observable. Chains with SelectMany
        /// therefore emit nothing, and the actual fetch happens later in the pump.
        /// </summary>
        IObservable<Unit> RoomInfoUpdteRequest()
        {
            CodexUtil.DLogOnDebugClient(PrimitiveTypeExtensions.Color("#7012 RoomInfoUpdteRequest Called.", Color.white));
            roomInfoUpdateQueue.Enqueue(true);
            return Observable.Empty<Unit>();
        }

        /// <summary>
        /// In NPC multi there is no server room to query, so it just redraws from the local list.
        /// Otherwise a failed fetch is logged and ignored, with no redraw.
        /// </summary>
        IObservable<Unit> RoomInfo()
        {
            CodexUtil.DLogOnDebugClient(PrimitiveTypeExtensions.Color("#7012 RoomInfo Called.", Color.white));
            //HACK: For multi npc.
            if(DATAPOOL.ROOT.matchSetting.IsNpcMulti())
            {
                RecreateRoom();
                return Observable.ReturnUnit();
            }
            return ObservableJRpc.RoomInfo(myRoomInfo.room_id)
                .CatchIgnore<MatchingMyRoomInfo, Exception>(ex => { CodexUtil.DLog("ex!!!!!!! = " + ex.Message); })
                .ForEachAsync(newroom =>
                {
                    myRoomInfo = newroom;
                    
                    if(TemporarilySaved.isNpcJoin) {
                        // With NPC joining on, being alone restarts the 20 s timer. If the timer
                        // is paused, it is marked paused with zero elapsed, so resuming arms the
                        // full 20 s. If anyone else is present, the timer is cancelled.
                        if(myRoomInfo.memberNum == 1) {
                            if(DATAPOOL.ROOT.matchSetting.IsPauseTimerRp) {
                                timeElapsed = 0f;
                                isPauseTimer = true;
                            }
                            else
                            {
                                SetModeChangeTimer(TIME_MODE_CHANGE_TIMER);
                            }
                        }
                        else {
                            DisposeModeChangeTimer();
                            isPauseTimer = false;
                        }
                    }
                    RecreateRoom();
                });
        }

        /// <summary>
        /// The Photon room is created first, and its info is stored in matchSetting.roominfo. Then
        /// the server room is created from the setting, and the returned info becomes myRoomInfo.
        /// </summary>
        IObservable<Unit> RoomCreateAsync()
        {
            SingletonBase<ScreenManager>.Instance.ShowConnecting();
            return PhotonManager.Instance.CreateRoom()
                   .Select(roominfo => {
                       CodexUtil.DLog("roomcreateasync select:" + roominfo);
                       var setting = DATAPOOL.ROOT.matchSetting;
                       setting.roominfo = roominfo;
                       return setting;
                   })
                   .SelectMany(setting => ObservableJRpc.RoomCreateAndRoomStyle(setting.roomId, setting.stageId, setting.deckIndex, setting.needPassword, setting.roomSettings))
                   .ForEachAsync(room => {
                       myRoomInfo = room;
                       PhotonManager.Instance.SetPlayerProperty();
                       SingletonBase<ScreenManager>.Instance.HideConnecting();
                   });
        }

        /// <summary>
        /// FirstOrDefault takes one click and runs the start. RepeatUntilDestroy then listens
        /// again, so clicks made during a start are not queued.
        /// </summary>
        IObservable<Unit> OnClickStartButton()
        {
            return startButton.OnClickAsObservable()
                .FirstOrDefault()
                .SelectMany(_ => StartBattleAsync())
                .RepeatUntilDestroy(this);
        }

        /// <summary>
        /// NPC multi starts offline through a coroutine. A normal room starts only with more than
        /// one member; otherwise the click does nothing.
        /// </summary>
        IObservable<Unit> StartBattleAsync()
        {
            //HACK: For multi npc.
            if(DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                return Observable.FromCoroutine(StartNpcMultiBattle);

            if(myRoomInfo.memberNum > 1) {
                StartMultiBattle();
                return Observable.ReturnUnit();
            }
            else
                return Observable.ReturnUnit();
        }

        /// <summary>
        /// Setting the room status to started is what joiners watch for. isGoBattle keeps OnDestroy
        /// from leaving the room.
        /// </summary>
        void StartMultiBattle()
        {
            PhotonManager.Instance.UpdateRoomStatus (RoomStatus.ROOM_STARTED);
            SingletonBase<ScreenManager>.Instance.SetTipsView(true, false);
            PhotonManager.Instance.ShowConnecting();
            isGoBattle = true;
            int nextScreen = ScreenID.Map;
            GameInitializeData gameData = new GameInitializeData(){
                roomId = myRoomInfo.room_id,
                stageId = myRoomInfo.stageId,
                setting = DATAPOOL.ROOT.matchSetting
            };
            //ロード終了後、次の画面へ遷移
            SetNextScreen(nextScreen, gameData).Subscribe().AddTo(this);
        }

        /// <summary>
        /// Sets the deck formation, sends the helper uids, then moves to Map in offline mode under
        /// the room id "single".
        /// </summary>
        IEnumerator StartNpcMultiBattle()
        {
            SingletonBase<ScreenManager>.Instance.SetTipsView(true, false);

            //陣形セット
            yield return Codex.ObservableJRpc.GuardianSetformation(DATAPOOL.ROOT.matchSetting.deckIndex).StartAsCoroutine();

            // Helpers are the guardians in slots 1 to 3; slot 0 is the host.
            var helpers = myRoomInfo.guardians.Skip(1).Take(3).Select(x => x.PInfo.uid).ToList();
            CodexUtil.DLog(string.Format("helpers {0}", helpers.ToResult()));

            //通信
            yield return Codex.ObservableJRpc.NPC_multi_start(myRoomInfo.stageId, helpers.ToArray()).StartAsCoroutine();

            //シーン切り替え
            var gameData = new GameInitializeData
            {
                roomId = "single",
                stageId = myRoomInfo.stageId,
            };
            //ルーム入室待ちがなくなったのでオフラインへ設定
            PhotonManager.offlineMode();
            //プレイヤープロパティを引継ぎパラメータへ置換
            PhotonManager.Instance.SetPlayerProperty();
            SetNextScreen(ScreenID.Map, gameData).Subscribe().AddTo(this);
        }

        IObservable<Unit> OnClickChatButton()
        {
            return chatButton.OnClickAsObservable()
                .Do(_ => chatWindow.Show());
        }

        /// <summary>
        /// Only the first click is used. After the unlock, the password label is hidden.
        /// </summary>
        IObservable<MatchingMyRoomInfo> onClickReleaseButton()
        {
            return releaseButton.OnClickAsObservableOnce()
                .SelectMany(_ => ObservableJRpc.RoomUnlock(myRoomInfo.room_id))
                .Do(_ => { passwordText.enabled = false; });
        }

        void DisconnectFromPhoton()
        {
            PhotonManager.Instance.PhotonDisconnect();
        }

        /// <summary>
        /// Stops the timer and restores the sleep setting. It disposes both stream groups before
        /// any leave, so the leave does not trigger the left-room navigation handlers. If the
        /// screen is still connected and not going to battle, it then leaves the room.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            DisposeModeChangeTimer();
            // 画面の点灯維持を解除
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            dispose.Dispose ();
            destroyDispose.Dispose();
            if (!isGoBattle && PhotonManager.IsConnectedPhoton)
            {
                RoomLeaveAsync().StartAsCoroutine();
            }
            CodexUtil.DLog ("OnDestroy!!!!! MatchingReceptionScreen");
        }

        /// <summary>
        /// For MultiReq or password rooms, going back sets matchingDeck in the shared setting.
        /// </summary>
        public override void onBackPressed()
        {
            base.onBackPressed();
            if(DATAPOOL.ROOT.matchSetting.IsMultiReq() || DATAPOOL.ROOT.matchSetting.needPass)
            {
                DATAPOOL.ROOT.matchSetting.matchingDeck = true;
            }
        }

        /// <summary>
        /// If Photon is not connected or not in a room once the screen shows, setup failed. The
        /// host sees the room-create-failed dialog and goes back from it. A joiner first drops
        /// destroyDispose, so the left-room handler does not navigate again, then is flagged as
        /// kicked and sent back.
        /// </summary>
        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            
            CodexUtil.DLog("PhotonManager IsConnectedPhoton = " + PhotonManager.IsConnectedPhoton);

            if (!PhotonManager.IsConnectedPhoton || !PhotonManager.InRoom)
            {
                SingletonBase<ScreenManager>.Instance.HideConnecting ();

                if(DATAPOOL.ROOT.matchSetting.IsMultiReq())
                {
                    ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.ROOM_CREATE_FAILED)
                                    .Subscribe(d => { 
                                        SingletonBase<ScreenManager>.Instance.CloseDialog();
                                        SingletonBase<ScreenManager>.Instance.OnBackPressed ();
                                    })
                                    .AddTo(destroyDispose);
                }
                else
                {
                    destroyDispose.Dispose();
                    DATAPOOL.ROOT.matchSetting.isKickFromRoom = true;
                    SingletonBase<ScreenManager>.Instance.OnBackPressed();
                }
            }
        }

        /// <summary>
        /// Advances DETAIL to GEAR, GEAR to NAME, and NAME back to DETAIL, then applies the new
        /// state to every cell.
        /// </summary>
        public void ChangeInformationState()
        {
            var currentInformationState = currentState;
            switch (currentInformationState)
            {
                case PartyInfomationsCell.INFORMATION_STATE.DETAIL:
                    currentInformationState = PartyInfomationsCell.INFORMATION_STATE.GEAR;
                    break;
                case PartyInfomationsCell.INFORMATION_STATE.GEAR:
                    currentInformationState = PartyInfomationsCell.INFORMATION_STATE.NAME;
                    break;
                case PartyInfomationsCell.INFORMATION_STATE.NAME:
                    currentInformationState = PartyInfomationsCell.INFORMATION_STATE.DETAIL;
                    break;
            }
            currentState = currentInformationState;
            for (var i = 0; i < guardianCells.Length; i++)
            {
                guardianCells[i].SetInformationState(currentState);
            }
        }

        /// <summary>
        /// Turns an NPC room back into a normal MultiReq room. It breaks up and leaves the current
        /// room with isRecreateRoom set, waits a frame, switches the style, then creates and draws
        /// a fresh room.
        /// </summary>
        private IEnumerator ChangeNormalMultiMode ()
        {
            CodexUtil.DLog ("ChangeNormalMultiMode()");

            // ルーム再作成用に一時退室。
            isRecreateRoom = true;

            PhotonManager.Instance.RoomBreakUp();
            yield return RoomLeaveAsync().StartAsCoroutine();

            yield return null;
            DATAPOOL.ROOT.matchSetting.playStyle = PlayStyle.Style_MultiReq;

            IObservable<Unit> connection = RoomCreateAsync();
            yield return connection.StartAsCoroutine(_ =>
            {
                RecreateRoom();
            }, exception =>
            {
                CodexUtil.DLog("Exception " + exception);
            });

            // Subscribes another left-room handler with the same steps as the one in
            // InitializeScreen, tied to destroyDispose.
            PhotonManager.LeftRoomAsObservable()
                .DelayFrame(5)
                .Subscribe(_ => {
                    SingletonBase<ScreenManager>.Instance.HideConnecting ();
                    if(DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                        DATAPOOL.ROOT.matchSetting.playStyle = PlayStyle.Style_MultiReq;
                    DATAPOOL.ROOT.matchSetting.isKickFromRoom = isKickDisconnect;

                    if (!isRecreateRoom)
                    {
                        SingletonBase<ScreenManager>.Instance.OnBackPressed();
                    }
                    isRecreateRoom = false;
                }).AddTo(destroyDispose);
        }

        /// <summary>
        /// Switches to NPC multi and sets the Photon room status to NPC reception. Only the server
        /// room is left here.
        /// </summary>
        IObservable <Unit> ChangeNpcMultiMode()
        {
            CodexUtil.DLog ("ChangeNpcMultiMode()");
            DATAPOOL.ROOT.matchSetting.playStyle = PlayStyle.Style_NPC_Multi;

            PhotonManager.Instance.UpdateRoomStatus (RoomStatus.ROOM_RECEPTION_NPC);

            return ObservableJRpc.RoomLeave(myRoomInfo.room_id);
        }

        private int GetJoiningNpcNum()
        {
            // Counts filled first-guardian slots minus the host. For example, host plus two
            // helpers gives 2.
            return myRoomInfo.guardians.Where(x => x != null && x.IsFirst).Count() - 1;
        }

        // Helperリストの取得(オンライン/オフライン関係なく)
        private IEnumerator GetNpcPlayer()
        {
            // Refreshes DATAPOOL.ROOT.helper.helper_list, which the join and kick code reads right
            // after.
            yield return Codex.ObservableJRpc.GetHelperList(true).StartAsCoroutine ();
        }

        /// <summary>
        /// Fills the free slots with helpers, then queues a refresh. In NPC multi that refresh only
        /// redraws locally.
        /// </summary>
        IObservable <Unit> JoinNpcPlayerAsync()
        {
            return Observable.FromCoroutine(()=>JoinNpcPlayer())
                             .SelectMany(_ => RoomInfoUpdteRequest());
        }

        /// <summary>
        /// Removes the kicked owner, adds a replacement, and queues a redraw. FirstOrDefault makes
        /// the result emit once.
        /// </summary>
        IObservable <Unit> KickNpcPlayerAsync(string owner)
        {
            return Observable.FromCoroutine(()=>KickNpcPlayer(owner))
                             .SelectMany(_ => RoomInfoUpdteRequest())
                             .FirstOrDefault();
        }

        IEnumerator JoinNpcPlayer()
        {
            // The unique ids present before the change are collected so the same guardian is not
            // picked again.
            var oldMembers = myRoomInfo.guardians.Where(x => x != null).Select(g => g.UniqueId).ToArray();

            int joinNum = 0;

            // Walks backward so removals don't shift the indices still to visit. Each null, empty
            // or non-first slot counts as a free place. For example, [host, null, null, null]
            // gives joinNum 3.
            for (int i = myRoomInfo.guardians.Count - 1; i >= 0; i--) {
                if (
                    myRoomInfo.guardians [i] == null
                    || myRoomInfo.guardians[i].isNullData 
                    || !myRoomInfo.guardians[i].IsFirst
                ) {
                    myRoomInfo.guardians.Remove (myRoomInfo.guardians [i]);
                    joinNum++;
                }
            }
            
            yield return GetNpcPlayer();

            // Picks non-friend helpers that have trophy data and are not already in the room, up
            // to the number of free slots.
            var helperList = DATAPOOL.ROOT.helper.helper_list
                        .Where(x => x.is_friend == 0 && x.counter.trp != null && !oldMembers.Contains(x.gd.UniqueId()))
                        .Take(joinNum).ToList();

            // If too few new helpers are found, the pick is redone without the exclusion of
            // current members.
            if(helperList.Count != joinNum) {
                helperList.Clear();
                helperList = DATAPOOL.ROOT.helper.helper_list
                            .Where(x => x.is_friend == 0 && x.counter.trp != null).Take(joinNum).ToList();
            }

            foreach (var helper in helperList)
            {
                guardian_t dummy_g =MakeGuardianIntoHelperGuardian(helper.gd);

                // Helpers added here are marked primary and kickable, so their cells offer the
                // kick action.
                var rg = MakeRoomInfoGuardian (dummy_g, helper.uid, helper.name, helper.counter.trp.stg, true, true);

                var mg = new MatchingRoomInfoGuardian (rg);

                myRoomInfo.guardians.Add (mg);
            }
        }

        /// <summary>
        /// Removes every slot owned by the kicked owner. If no NPC is left, it reverts to a normal
        /// room and rearms the timer. Otherwise it adds one replacement, chosen by the remaining
        /// NPC count.
        /// </summary>
        IEnumerator KickNpcPlayer(string owner)
        {
            var oldMembers = myRoomInfo.guardians.Where(x => x != null).Select(g => g.UniqueId).ToArray();

            for (int i = myRoomInfo.guardians.Count - 1; i >= 0; i--) {
                if (myRoomInfo.guardians[i].Owner == owner) 
                {
                    myRoomInfo.guardians.Remove (myRoomInfo.guardians [i]);
                }
            }

            var numNpc = GetJoiningNpcNum();
            if(numNpc == 0) {
                yield return ChangeNormalMultiMode();
                if(TemporarilySaved.isNpcJoin) {
                    SetModeChangeTimer(TIME_MODE_CHANGE_TIMER);
                }
                yield break;
            }

            yield return GetNpcPlayer();
            // The candidate must be a non-friend, must not be the kicked owner, and must not
            // already be in the room. It may be null.
            var helper = DATAPOOL.ROOT.helper.helper_list
                        .Where(x => x.is_friend == 0 && x.uid != owner && !oldMembers.Contains(x.gd.UniqueId()))
                        .FirstOrDefault();

            var deckSet = UserData.getDeck (DATAPOOL.ROOT.matchSetting.deckIndex + 1);

            roominfo_response_guardian_t joinGuardian = null;

            // With one helper left, the new slot is a fresh helper guardian, when one is available, under that helper's
            // owner. With two left, it is the host's second deck guardian. Other counts add a
            // guardian built from null.
            switch (numNpc) {
            case 1:
                if (helper == null)
                    break;
                guardian_t dummyGuardian = MakeGuardianIntoHelperGuardian(helper.gd);
                // After the removal, slot 1 is the remaining helper. Its owner and name are reused
                // for the new slot.
                MatchingRoomInfoGuardian guest1 = myRoomInfo.guardians[1];
                joinGuardian = MakeRoomInfoGuardian(dummyGuardian, guest1.Owner, guest1.PlayerName, guest1.Ucrown, false, false);
                break;
            case 2:
                // Uses the second guardian of the host's deck. The deck number is deckIndex + 1.
                joinGuardian = MakeRoomInfoGuardian ((guardian_t)deckSet [1].gd, DATAPOOL.ROOT.userdata.uid, DATAPOOL.ROOT.userdata.name, DATAPOOL.ROOT.userdata.counter.trp.stg, false, false);
                break;
            }

            MatchingRoomInfoGuardian joinPlayer = new MatchingRoomInfoGuardian(joinGuardian);
            myRoomInfo.guardians.Add (joinPlayer);
            if(TemporarilySaved.isNpcJoin) {
                SetModeChangeTimer(TIME_MODE_CHANGE_TIMER);
            }
        }

        /// <summary>
        /// Copies a helper's guardian data field by field into a plain guardian_t, so it can be
        /// used as room data.
        /// </summary>
        guardian_t MakeGuardianIntoHelperGuardian(helper_gd_t helperGd)
        {
            guardian_t guardian = new guardian_t();
            guardian.uid          = helperGd.Uid();
            guardian.unique_id    = helperGd.UniqueId();
            guardian.guardian_id  = helperGd.guardian_id;
            guardian.name         = helperGd.Name();
            guardian.level        = helperGd.Level();
            guardian.reincarnation = helperGd.Reincarnation();
            guardian.luck         = helperGd.Luck();
            guardian.boost_hp     = helperGd.BoostHp();
            guardian.boost_atk    = helperGd.BoostAtk();
            guardian.boost_def    = helperGd.BoostDef();
            guardian.boost_int    = helperGd.BoostInt();
            guardian.boost_mgr    = helperGd.BoostMgr();
            guardian.boost_luck   = helperGd.BoostLuck();
            guardian.personal_id  = helperGd.PersonalType();
            guardian.gears        = helperGd.Gear();
            guardian.exp          = helperGd.Exp();
            return guardian;
        }

        /// <summary>
        /// Builds one room-info guardian record from a guardian and the given owner details.
        /// data_id comes from the guardian's static data.
        /// </summary>
        roominfo_response_guardian_t MakeRoomInfoGuardian(guardian_t guardian, string uid, string name, int ucrown, bool primary, bool can_kick) {
            var rg = new roominfo_response_guardian_t ();
            rg.data_id = guardian.Sdata().ID;
            rg.owner = uid;
            rg.name = guardian.Name();
            rg.luck = guardian.Luck();
            rg.level = guardian.Level();
            rg.unique_id = guardian.UniqueId();
            rg.x_persona = guardian.PersonalType();
            rg.member_name = name;
            rg.primary = primary;
            rg.can_kick = can_kick;
            rg.rawdata = guardian;
            rg.ucrown = ucrown;
            return rg;
        }

        /// <summary>
        /// Cancels any pending timer and arms a new one that runs TimerAction after timeLimit
        /// seconds. The start time is recorded so that a pause can compute the elapsed time.
        /// </summary>
        void SetModeChangeTimer(double timeLimit) {
            DisposeModeChangeTimer();
            isJoinableNpc = true;
            timeTimerStart = Time.time;
            timerDisposable = Observable.Timer(TimeSpan.FromSeconds(timeLimit))
                .Subscribe(_ => {
                    Observable.StartAsCoroutine(TimerAction().ToObservable());
                })
                .AddTo(this);
        }

        /// <summary>
        /// Fires once: it stops the timer, switches to NPC multi if not already in it, then fills
        /// the room with helpers.
        /// </summary>
        IEnumerator TimerAction() {
            if(!isJoinableNpc) {
                yield break;
            }
            DisposeModeChangeTimer();
            if(!DATAPOOL.ROOT.matchSetting.IsNpcMulti()) {
                yield return ChangeNpcMultiMode().StartAsCoroutine();
            }

            yield return JoinNpcPlayerAsync().StartAsCoroutine();
        }

        /// <summary>
        /// Safe to call at any time. It always clears isJoinableNpc, even when no timer exists.
        /// </summary>
        void DisposeModeChangeTimer() {
            isJoinableNpc = false;
            if(timerDisposable != null) {
                timerDisposable.Dispose();
                timerDisposable = null;
            }
        }
    }
}
