/*
 * Runs the 2D layer of a battle screen and turns server battle timelines into UI effects on the
 * area, player, enemy and button layers. The screen lifecycle runs BeforeInitializeScreen first:
 * it picks a single or multi BattlePlayer, loads sprite sheets and sound, covers the view with a
 * black panel and pre-initializes the battle. InitializeScreen then builds the hidden 3D battle
 * and starts the room. The battle side later calls StageInitialize, which shows the 3D battle and
 * wires the buttons and timer, and then calls one coroutine per timeline kind. StageCleared or
 * OnDestroy tear the battle down, and OnDestroy restores the global frame rate, sleep and time
 * scale settings.
 */
using Datapool;
using Datapool.Staticdata;
using Codex.Matching;
using Unity.Linq;
using UnityEngine;
using UnityEngine.ScreenManagement;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UniRx;
using jalraren.battle.v20150427;


namespace Codex
{
    public class Battle2DController : ScreenBase
    {
        /// <summary>
        /// Sound effect id preloaded by PreloadEffectSE before the battle starts; it is a public
        /// static field, so other code can read it and change it.
        /// </summary>
        public static int SE_ID_AWAKE = 233;


        /// <summary>
        /// One icon per distinct treasure-box sprite name, filled and recounted by
        /// TreasureBoxNumUpdate.
        /// </summary>
        private List<TreasureBoxIcon> listBoxIcon = new List<TreasureBoxIcon>();



        [SerializeField]
        private GameObject _bossName;

        public EnemyBuffText enemyBuffText;

        public PlayerLayerController PlayerLayerController { get { return playerLayer; } }
        public ButtonLayerController ButtonLayer { get { return buttonLayer; } }

        [SerializeField]
        private GameObject parentTreasureBoxes;
        [SerializeField]
        private GameObject treasureBox;

        /// <summary>
        /// When true, TreasureBoxNumUpdate returns at once and the treasure icons stay as they are.
        /// </summary>
        private bool setTreasure;

        [SerializeField]
        private AreaLayerController areaLayer;

        [SerializeField]
        private PlayerLayerController playerLayer;

        [SerializeField]
        private ButtonLayerController buttonLayer;

        [SerializeField]
        private EnemyLayerController enemyLayer;

        [SerializeField]
        private SpeedClearView speedClear;

        [SerializeField]
        private SpeedChangeButton speedChangeButton;

        [SerializeField]
        private SpeedChangeButton multiChangeButton;

        /// <summary>
        /// Turn time limit: shown only outside single play, started in CommandSelectWaiting, and
        /// cancelled on a stop-timer event, a resume or a disconnect.
        /// </summary>
        public TimerLogic limitTimer;

        [SerializeField]
        private GameObject fullScreen3dImage;

        public GameObject FullScreen3dImage { get { return this.fullScreen3dImage; } }

        /// <summary>
        /// Instance of battle3DRes made in InitializeScreen, kept inactive until StageInitialize,
        /// and destroyed in OnDestroy.
        /// </summary>
        private GameObject battle3dGameObject;

        [SerializeField]
        private GameObject[] playerGuardianImageObjects;

        public GameObject[] PlayerGuardianImageObjects { get { return playerGuardianImageObjects; } }

        [SerializeField]
        private GameObject blackoutViewRes;

        [SerializeField]
        private GameObject battle3DRes;

        [SerializeField]
        private AutoButtonController autoButton;

        [SerializeField]
        private GameObject disconnectScreenRes;
        [SerializeField]
        private GameObject parentChatButton;

        [ReadOnly, SerializeField]
        private GameObject blackoutView;

        public GameObject waitingObject;

        [SerializeField]
        private GameObject chatButtonRes;
        [SerializeField]
        private GameObject actionViewRes;

        [SerializeField]
        private GameObject stageClearEffectRes;

        [SerializeField]
        private GameObject battleStartEffectRes;

        [SerializeField]
        private GameObject bossAppearEffectRes;

        [SerializeField]
        private GameObject battleChangeEffectRes;

        [SerializeField]
        private GameObject selectTargetMesssageRes;

        /// <summary>
        /// Own-turn banner kept by ShowPlayerTurnViewAsync so that HideTurnView can destroy it
        /// later; it is null when no banner is being tracked.
        /// </summary>
        private GameObject TurnView;

        [SerializeField]
        private GameObject turnViewRes;


        [SerializeField]
        private GameObject otherTurnViewRes;


        /// <summary>
        /// Chooses the battle driver and the speed buttons for the match kind: single play gets
        /// SingleBattlePlayer, the x-speed button and, outside the tutorial, the auto button; NPC
        /// multi also gets SingleBattlePlayer but shows the multi button; every other match gets
        /// MultiBattlePlayer, and a multi-join player sees the multi button but cannot press it.
        /// </summary>
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            ApplicationManager.SetTargetFrameRate(ApplicationManager.FrameRateState.Battle);

            // Argument is cast with as, so a different argument type gives null here.
            GameInitializeData gameInitData = Argument as GameInitializeData;

            var battleMasterClient = GameObject.Find("BattleMasterClient");
            if (DATAPOOL.ROOT.matchSetting.IsSingle())
            {
                battleMasterClient.SafeAddComponent<SingleBattlePlayer>();
                speedChangeButton.SetActive(true);
                multiChangeButton.SetActive(false);
                if (!TutorialController.Instance.isTutorial()) autoButton.SetActive(true);
            }
            else if (DATAPOOL.ROOT.matchSetting.IsNpcMulti())
            {
                battleMasterClient.SafeAddComponent<SingleBattlePlayer>();
                speedChangeButton.SetActive(false);
                multiChangeButton.SetActive(true);
            }
            else
            {
                battleMasterClient.SafeAddComponent<MultiBattlePlayer>();
                speedChangeButton.SetActive(false);
                multiChangeButton.SetActive(true);
                if (gameInitData.setting.playStyle == Matching.PlayStyle.Style_MultiJoin)
                {
                    multiChangeButton.GetComponent<Button>().interactable = false;
                }
            }

            // The three sprite sheets load at the same time, and the coroutine waits until all of
            // them are done.
            IObservable<Unit> sheet1 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.BATTLEPARTS, this);
            IObservable<Unit> sheet2 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.BATTLEPARTS_AICHAT, this);
            IObservable<Unit> sheet6 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GEAR, this); //装備ID13 ギア処理追加
            yield return Observable.WhenAll(sheet1,sheet2, sheet6).ToYieldInstruction();

            yield return PreloadEffectSE().ToYieldInstruction();

            // Registers this controller before PreInitialize so that the battle logic can call
            // back into the 2D layer while it sets up.
            BattlePlayer.Instance.Controller2D = this;

            // The black cover goes up before PreInitialize runs and stays until the first wave
            // effect or a resume removes it.
            blackoutView = gameObject.Add(blackoutViewRes);
            blackoutView.GetComponent<Image>().color = Color.black;
            blackoutView.SetActive(true);

            yield return BattlePlayer.Instance.PreInitialize(gameInitData)
                .ToObservable()
                .ToYieldInstruction();

            // Keeps a copy of the received quests as an array for later screens.
            TemporarilySaved.CacheQuestArray = DATAPOOL.ROOT.questReceives.quests.ToArray();

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            // The 3D battle is built here but left inactive; StageInitialize turns it on, so 3D
            // content stays hidden until the stage starts.
            battle3dGameObject = (GameObject.Instantiate(battle3DRes) as GameObject);
            BattlePlayer.Instance.Controller3D = battle3dGameObject.GetComponentInChildren<Battle3DController>();
            battle3dGameObject.SetActive(false);

            BattlePlayer.Instance.DoRoomStart();

            // Stops the screen from dimming during a multi battle that was requested or joined;
            // OnDestroy puts back the system setting.
            if (DATAPOOL.ROOT.matchSetting.IsMultiReq() || DATAPOOL.ROOT.matchSetting.IsMultiJoin())
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }



        /// <summary>
        /// Wires the stage UI. StageInitialize calls it after the 3D battle is active, because the
        /// subscriptions below use Controller3D. Each subscription is tied to this object or its
        /// GameObject, so it ends when the screen is destroyed.
        /// </summary>
        public void Create()
        {
            limitTimer.gameObject.SetActive(!DATAPOOL.ROOT.matchSetting.IsSingle());
            playerLayer.gameObject.SetActive(false);
            buttonLayer.gameObject.SetActive(false);

            // FirstOrDefault takes one allowed click, SelectMany opens the option dialog, and
            // RepeatUntilDestroy subscribes again once the dialog stream completes, so a new click
            // is taken only after the dialog is closed.
            gameObject.Child("Option").GetComponent<Button>().OnClickAsObservable()
                .Where(u => !BattlePlayer.Instance.IsTutorial())  // チュートリアル中は弾く
                .FirstOrDefault()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog("OptionScreen", null))
                .RepeatUntilDestroy(this)
                .Subscribe()
                .AddTo(gameObject);

            // Same single-click-then-repeat pattern as the option button, opening the treasure
            // dialog instead.
            parentTreasureBoxes.GetComponent<Button>().OnClickAsObservable()
                .Where(u => !BattlePlayer.Instance.IsTutorial())  // チュートリアル中は弾く
                .FirstOrDefault()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog("TreasureDialog", null))
                .RepeatUntilDestroy(this)
                .Subscribe()
                .AddTo(this);

            // Adds a boss name banner when the 3D side reaches the boss zoom-in moment.
            BattlePlayer.Instance.Controller3D.OnBossAppearZoomInTimingObservable()
                .Subscribe(x =>
                {
                    var obj = gameObject.Add(_bossName);
                    var view = obj.GetComponent<BossNameController>();
                    view.SetBossName(x.name);
                })
                .AddTo(this);

            // Hides the enemy layer while the special player camera work is on and shows it again
            // when it ends.
            BattlePlayer.Instance.Controller3D.OnApplyPlayerSpecialCameraWorkObservable()
                .Subscribe(specialCamMode =>
                {
                    if (enemyLayer != null)
                    {
                        enemyLayer.gameObject.SetActive(specialCamMode ? false : true);
                    }
                }).AddTo(this);
            BattlePlayer.Instance.OnStopTimerAsObservable()
                .Subscribe(_ =>
                {
                    limitTimer.Cancel();
                })
                .AddTo(this);
            // When the time limit ends, the turn is forced: if it is this player's turn, or the
            // battle is NPC multi, a normal attack is sent for them; otherwise touches are blocked
            // until the turn passes on.
            limitTimer.TimerEnd.Where(x => x)
                .Subscribe(x =>
                {
                    BattlePlayer.Instance.IsPrompt = true;
                    BattlePlayer.Instance.IsTargetSelect = false;
                    if (buttonLayer.IsMyTurn() || DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                    {
                        SendNormalAttack();
                    }
                    else
                    {
                        ButtonLayer.EnableTouchIgnoreView(true);
                    }
                })
                .AddTo(this);
            // A skill cancel from the battle logic undoes the target selection in the UI.
            BattlePlayer.Instance.SkillCancelAsObservable()
                .Subscribe(battleData =>
                {
                    OnCancelSelectTargetForPlayer(battleData);
                })
                .AddTo(this);

            // Reacts when the auto-AI flag changes, but only while a command prompt is open, and
            // sends the AI's attack only if AI is on at that moment; turning AI off therefore
            // sends nothing.
            BattlePlayer.Instance.battleData.activeAI
                .Where(b => BattlePlayer.Instance.IsPrompt)
                .Subscribe(flag =>
                {
                    if (!BattlePlayer.Instance.battleData.ActiveAI()) return;
                    buttonLayer.SendAIAttack(BattlePlayer.Instance.battleData.NextGuardianAI);
                })
                .AddTo(this);
        }

        /// <summary>
        /// Opens the command menu for the next guardian and waits until the action view is built.
        /// Then it either lets the AI act for that guardian or enables the buttons, and in timed
        /// modes it starts the time limit.
        /// </summary>
        public IEnumerator CommandSelectWaiting(BattleData data, abilityAwake[] abilityAwake)
        {
            var nextActiveGuardian = data.NextGuardian;
            var completeObservable = buttonLayer.MakeActionView(abilityAwake, playerLayer.PlayerControllers[data.NextGuardianIndex], nextActiveGuardian);
            yield return completeObservable.ToYieldInstruction();
            {
                BattlePlayer.Instance.IsPrompt = true;

                //AIオート
                if (nextActiveGuardian.aiReactiveP.Value != 0 && BattlePlayer.Instance.battleData.ActiveAI())
                {
                    buttonLayer.SendAIAttack(data.NextGuardianAI);
                }
                else
                {
                    if (Input.touchCount > 0)
                    {
                        // 複数タッチ、もしくはタッチが離されていなければ、少し待つ
                        Observable.EveryGameObjectUpdate()
                                .Select(_ => Input.touchCount)
                                .FirstOrDefault(c => c == 0)
                                .Subscribe(_ =>
                                {
                                    buttonLayer.CanButtonClick();
                                })
                                .AddTo(this);
                    }
                    else
                    {
                        buttonLayer.CanButtonClick();
                    }
                }


                // The timer starts on both the AI and the manual path, for any non-single battle
                // and for NPC multi.
                if (!data.IsSingle || DATAPOOL.ROOT.matchSetting.IsNpcMulti())
                    limitTimer.StartTimer();
            }
        }

        public IEnumerator Prompt(JALRARENTimeLine[] timeline, BattleData data)
        {
            foreach (var t in timeline)
            {
                speedClear.SetSpeedClearCount(data.SpeedClearNum);
                enemyLayer.Prompt(t);
                break;
            }
            yield break;
        }

        /// <summary>
        /// Refreshes the speed-clear count, waits one second, and then only the master client
        /// passes -1 and the local uid to SendAction, so the turn moves on once and not once per
        /// client.
        /// </summary>
        public IEnumerator SkipDead(JALRARENTimeLine[] timeline, PlayerGuardian_Net next)
        {
            speedClear.SetSpeedClearCount(BattlePlayer.Instance.battleData.SpeedClearNum);

            yield return new WaitForSeconds(1.0f);

            if (PhotonManager.IsMasterClient)
            {
                BattlePlayer.Instance.SendAction(-1, DATAPOOL.ROOT.uid);
            }
        }

        /// <summary>
        /// Same flow as SkipDead: refresh the count, wait one second, and the master client alone
        /// sends the action.
        /// </summary>
        public IEnumerator SkipParalyze(JALRARENTimeLine[] timeline, PlayerGuardian_Net next)
        {
            speedClear.SetSpeedClearCount(BattlePlayer.Instance.battleData.SpeedClearNum);

            yield return new WaitForSeconds(1.0f);

            if (PhotonManager.IsMasterClient)
            {
                BattlePlayer.Instance.SendAction(-1, DATAPOOL.ROOT.uid);
            }
        }

        /// <summary>
        /// Closes the open dialog and starts the stage BGM again: normal BGM on ordinary waves,
        /// boss BGM on a boss wave. The coroutine ends at once; playback starts when the load
        /// emits.
        /// </summary>
        public IEnumerator Continue(JALRARENTimeLine[] timeline)
        {
            SingletonBase<ScreenManager>.Instance.CloseDialog();

            //BGMループ
            var bgmName = !BattlePlayer.Instance.battleData.IsBossWave
                ? DatapoolFinderEx.findById<Datapool.Staticdata.Areainfo, int>(DATAPOOL.ROOT.Areainfo, BattlePlayer.Instance.battleData.StageId).normal_bgm
                : DatapoolFinderEx.findById<Datapool.Staticdata.Areainfo, int>(DATAPOOL.ROOT.Areainfo, BattlePlayer.Instance.battleData.StageId).boss_bgm;
            SingletonBase<BGMPlayer>.Instance.LoadLoop(bgmName)
                .ToObservable()
                .StartAsCoroutine((onNext) =>
                {
                    SingletonBase<BGMPlayer>.Instance.LoopPlayStart();
                });

            yield break;
        }
        /// <summary>
        /// Runs the wave change for each entry in order. Entry i+1 starts only after entry i's
        /// counter effect and its NextWaveEffect have both finished. Unused assets are unloaded at
        /// the end.
        /// </summary>
        public IEnumerator NextWave(JALRARENTimeLine[] timeline)
        {
            var timelines = timeline;
            for (var i = 0; i < timelines.Length; i++)
            {
                var t = timelines[i];

                var singleCoroutine = Observable.Empty<Unit>();
                // The speed-clear counter gets the animated add effect only for a non-start wave
                // whose entry adds a positive amount and when the count is above zero. For
                // example, count 3 and t.what 2 animate +2, while a start wave just shows 3.
                if (BattlePlayer.Instance.battleData.SpeedClearNum > 0 && !JALRARENTimelineUtil.IsStartWave(t) && t.what > 0)
                {
                    singleCoroutine = speedClear.SpCountAddEffect(t.what);
                }
                else
                {
                    //スピードクリア
                    speedClear.SetSpeedClearCount(BattlePlayer.Instance.battleData.SpeedClearNum);
                }

                var singleCoroutine2 = Observable.FromCoroutine(() => this.NextWaveEffect(t));
                yield return Observable.WhenAll(singleCoroutine, singleCoroutine2).ToYieldInstruction();
            }

            // Assets from the previous wave are unloaded only after every wave effect has
            // completed.
            yield return Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Plays the finishing-blow voice of each guardian named in the timeline; t.who is used as
        /// an index into PlayerGuardians.
        /// </summary>
        public IEnumerator LastAttackVoice(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                var guardian = BattlePlayer.Instance.battleData.PlayerGuardians[t.who].SD_Guardian;

                SingletonBase<VoicePlayer>.Instance.Play(guardian.voice, VoicePlayer.VoiceType.FinishingBrow);
            }

            yield break;
        }

        public IEnumerator DropHpUp(itemCatchResponse responce)
        {
            playerLayer.DROP_HP_UP(responce);
            yield break;
        }
        /// <summary>
        /// Splits the timeline by side: enemy entries go to the enemy layer first, then player
        /// entries to the player layer.
        /// </summary>
        public IEnumerator HpUp(JALRARENTimeLine[] timeline)
        {
            var enemyHpUp = timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t));
            foreach (var t in enemyHpUp)
            {
                enemyLayer.HP_UP(t);
            }

            var playerHpUp = timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t));
            foreach (var t in playerHpUp)
            {
                playerLayer.HP_UP(t);
            }

            yield break;
        }
        public IEnumerator HpDown(JALRARENTimeLine[] timeline)
        {
            var enemyHpDown = timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t));
            foreach (var t in enemyHpDown)
            {
                enemyLayer.HP_DOWN(t);
            }

            var playerHpDown = timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t));
            foreach (var t in playerHpDown)
            {
                playerLayer.HP_DOWN(t);
            }

            yield break;
        }
        /// <summary>
        /// Unlike most handlers, this waits for each player's MP damage animation before starting
        /// the next one; enemy entries are skipped.
        /// </summary>
        public IEnumerator MpDamage(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t)))
            {
                yield return playerLayer.MpDamage(t)
                    .ToYieldInstruction();
            }
            yield break;
        }
        public IEnumerator Damage(JALRARENTimeLine[] timeline)
        {
            var playerDamage = timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t));
            foreach (var t in playerDamage)
            {
                playerLayer.Damage(t);
            }

            var enemyDamage = timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t));
            foreach (var t in enemyDamage)
            {
                enemyLayer.Damage(t);
            }

            yield break;
        }
        public IEnumerator Heal(JALRARENTimeLine[] timeline)
        {
            var playerHeal = timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t));
            foreach (var t in playerHeal)
            {
                playerLayer.Heal(t);
            }

            var enemyHeal = timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t));
            foreach (var t in enemyHeal)
            {
                enemyLayer.Heal(t);
            }
            yield break;
        }
        public IEnumerator WaveHeal(JALRARENTimeLine[] timeline)
        {
            yield break;
        }
        /// <summary>
        /// Passes every entry to the player layer without a side filter.
        /// </summary>
        public IEnumerator MpUp(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                playerLayer.MpUp(t);
            }

            yield break;
        }
        /// <summary>
        /// Like MpUp, every entry goes to the player layer without a side filter.
        /// </summary>
        public IEnumerator MpDown(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                playerLayer.MpDown(t);
            }

            yield break;
        }
        /// <summary>
        /// Sets SP from a plain array in which position i is the guardian slot, e.g. {10, 0, 5}
        /// sets slot 0 to 10, slot 1 to 0 and slot 2 to 5.
        /// </summary>
        public IEnumerator SpUp(int[] newSp)
        {
            for (var i = 0; i < newSp.Length; ++i)
            {
                playerLayer.SpUp(i, newSp[i]);
            }

            yield break;
        }
        public IEnumerator SpUp(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                playerLayer.SpUp(t);
            }
            yield break;
        }
        /// <summary>
        /// Only player entries lower SP; enemy entries are ignored.
        /// </summary>
        public IEnumerator SpDown(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline.Where(tl => JALRARENTimelineUtil.IsPlayer(tl)))
            {
                playerLayer.SpDown(t);
            }
            yield break;
        }
        /// <summary>
        /// Enemy icons are added all at once; player icons are added one after another.
        /// </summary>
        public IEnumerator StatusIconAdd(JALRARENTimeLine[] timeline)
        {
            var enemyIconAdd = timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t));
            foreach (var t in enemyIconAdd)
            {
                enemyLayer.StatusIconAdd(t);
            }
            var playerIconAdd = timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t));
            foreach (var t in playerIconAdd)
            {
                // An entry whose ability proc is 400 waits one second before its icon appears. The
                // wait is per entry, so two such entries add two seconds in total.
                if (JALRARENTimelineUtil.SD_Ability(t).proc == 400)
                {
                    yield return new WaitForSeconds(1.0f);
                }
                playerLayer.StatusIconAdd(t);
            }

            yield break;
        }
        public IEnumerator StatusIconDel(JALRARENTimeLine[] timeline)
        {
            var playerIconDel = timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t));
            foreach (var t in playerIconDel)
            {
                playerLayer.StatusIconDel(t);
            }

            var enemyIconDel = timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t));
            foreach (var t in enemyIconDel)
            {
                enemyLayer.StatusIconDel(t);
            }

            yield break;
        }
        public IEnumerator StatusIconLive(JALRARENTimeLine[] timeline)
        {
            var playerIconLive = timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t));
            foreach (var t in playerIconLive)
            {
                playerLayer.StatusIconLive(t);
            }

            var enemyIconLive = timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t));
            foreach (var t in enemyIconLive)
            {
                enemyLayer.StatusIconLive(t);
            }

            yield break;
        }
        public IEnumerator PlayerState(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                playerLayer.PlayerState(t);
            }

            yield break;
        }
        /// <summary>
        /// t.who is taken as the player slot whose animation is raised.
        /// </summary>
        public IEnumerator PlayerFocus(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                playerLayer.UpPlayerAnimation(t.who);
            }

            yield break;
        }
        public IEnumerator PlayerUnFocus(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                playerLayer.DownPlayerAnimation(t.who);
            }

            yield break;
        }
        public IEnumerator EnemyState(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                enemyLayer.EnemyState(t);
            }

            yield break;
        }
        public IEnumerator EnemyWaiting(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                enemyLayer.EnemyWaiting(t);
            }
            yield break;
        }


        /// <summary>
        /// Only enemy deaths are shown here; player entries are ignored.
        /// </summary>
        public IEnumerator Death(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t)))
            {
                enemyLayer.Death(t);
            }

            yield break;
        }

        /// <summary>
        /// Turns on the 3D battle, wires the UI through Create, and shows the wave count. It must
        /// run once per screen, because Create subscribes again on each call.
        /// </summary>
        public IEnumerator StageInitialize(BattleData battleData)
        {
            battle3dGameObject.SetActive(true);
            this.Create();

            yield return StartCoroutine(areaLayer.SetMaxWaveCount(battleData.MaxWave));

            if (!battleData.IsSingle)
            {
                // The chat button prefab loads on first use and is cached in chatButtonRes, so a
                // second stage reuses it; OnDestroy clears the cache.
                if (chatButtonRes == null)
                {
                    yield return AssetLoader.loadPrefab("ChatButton")
                        .StartAsCoroutine(resultHandle =>
                        {
                            chatButtonRes = resultHandle;
                        });
                }

                // Multi battles get a chat button as the first child of its parent.
                parentChatButton.AddFirst(chatButtonRes);
            }
        }

        public IEnumerator EnemySpawnStart(BattleData battledata)
        {
            yield return StartCoroutine(enemyLayer.EnemySpawnStart(battledata));
        }
        /// <summary>
        /// Waits 0.4 seconds before the enemy layer finishes spawning.
        /// </summary>
        public IEnumerator EnemySpawnEnd(JALRARENTimeLine[] timeline, EnemyGuardian_Net[] enemy_guardians)
        {
            yield return new WaitForSeconds(0.4f);

            yield return StartCoroutine(enemyLayer.EnemySpawnEnd(enemy_guardians));
        }

        /// <summary>
        /// Enemy entries start their ability animation first; then an ability name view is shown
        /// for each entry, players included, one after another.
        /// </summary>
        public IEnumerator AbilityUse(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t)))
            {
                enemyLayer.AbilityUse(t);
            }
            foreach (var t in timeline)
            {
                yield return StartCoroutine(ShowAbilityView(t));
            }
        }
        /// <summary>
        /// Shows an ability name banner marked for the player or enemy side and for awakened
        /// abilities. The banner destroys itself after one second, and the coroutine itself ends at
        /// once.
        /// </summary>
        IEnumerator ShowAbilityView(JALRARENTimeLine t)
        {
            var ability = JALRARENTimelineUtil.SD_Ability(t);
            var actionView = gameObject.Add(actionViewRes);
            var actionViewController = actionView.GetComponent<ActionViewController>();
            actionViewController.IsPlayer = JALRARENTimelineUtil.IsPlayer(t);
            actionViewController.IsAwakenAbility = DatapoolFinder.is_already_awaken(ability);
            actionViewController.bodyText = ability.name;

            UnityEngine.Object.Destroy(actionView, 1f);

            yield break;
        }
        /// <summary>
        /// Each entry gets its banner and its run-away animation without waiting for either.
        /// </summary>
        public IEnumerator RunAway(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                StartCoroutine(ShowAbilityView(t));
                enemyLayer.RunAway(t);
            }

            yield break;
        }

        /// <summary>
        /// Only player entries are passed on to the last-stand effect.
        /// </summary>
        public IEnumerator AbLastStand(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t)))
            {
                playerLayer.AbLastStand(t);
            }
            yield break;
        }

        /// <summary>
        /// Only ability-hit entries that were not resisted are passed on, players first and then
        /// enemies.
        /// </summary>
        public IEnumerator AbilityHit(IObserver<JALRARENTimeLine[]> observer, JALRARENTimeLine[] timeline)
        {
            //敵と味方の状態異常にかかり具合を送る前に処理必須
            var grantHit = timeline.Where(t => t.does == CDXstorytype.ABILITY_HIT).Where(t => !JALRARENTimelineUtil.IsRegist(t));
            foreach (var t in grantHit.Where(hit => JALRARENTimelineUtil.IsPlayer(hit)))
            {
                playerLayer.AbilityHitSucess(t);
            }
            foreach (var t in grantHit.Where(hit => JALRARENTimelineUtil.IsEnemy(hit)))
            {
                enemyLayer.AbilityHitSucess(t);
            }
            yield break;
        }

        /// <summary>
        /// Handles the timelines one at a time; each AbilityHit finishes before the next starts.
        /// </summary>
        public IEnumerator AbilityHitForAll(IObserver<JALRARENTimeLine[]> observer, IEnumerable<JALRARENTimeLine[]> timelines)
        {
            foreach (var timeline in timelines)
            {
                yield return StartCoroutine(AbilityHit(observer, timeline));
            }
        }


        /// <summary>
        /// Loads the game over effect, closes any dialog, removes a waiting window whose name
        /// starts with "WaitingMasterWindow" if there is one, and waits until the effect animation
        /// finishes.
        /// </summary>
        public IEnumerator GameOver()
        {
            yield return AssetLoader.loadPrefab("GameOverEffect").SelectMany((gameObj) =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog();
                var waitingMasterWindow = gameObject.Children().FirstOrDefault(g => g.name.StartsWith("WaitingMasterWindow"));
                if (waitingMasterWindow != null)
                {
                    waitingMasterWindow.Destroy();
                    waitingMasterWindow = null;
                }
                var gameOverEffect = gameObject.Add(gameObj);
                var gameOverController = gameOverEffect.GetComponent<GameOverEffectController>();
                return gameOverController.AnimCompleteAsync();
            }).ToYieldInstruction();
        }

        /// <summary>
        /// Stops all BGM in a separate coroutine without waiting for it, then loads and plays the
        /// lose effect and waits for it to finish.
        /// </summary>
        public IEnumerator Wavelose(JALRARENTimeLine[] timeline)
        {
            StartCoroutine(SingletonBase<BGMPlayer>.Instance.StopAll());
            GameObject loseEffectRes = null;
            yield return AssetLoader.loadPrefab("LoseEffect")
            .StartAsCoroutine(resultHandle =>
            {
                loseEffectRes = resultHandle;
            });

            var loseEffect = gameObject.Add(loseEffectRes).GetComponent<LoseEffectController>();
            yield return loseEffect.AnimCompleteAsync().ToYieldInstruction();
        }

        /// <summary>
        /// Ends a cleared stage. It caps the speed, removes the 3D guardians and cached objects,
        /// plays the clear BGM, and waits for the battle result before sending the stage finish
        /// request. It then plays the clear effect, disposes the battle and hides this screen, and
        /// goes to the tutorial follow-up screen or to the result screen.
        /// </summary>
        public IEnumerator StageCleared(JALRARENTimeLine[] timeline)
        {
            AssetBundleDownloader.GetDownLoader().IsForceDisableAyncAssetLoad = false;
            // A x4 speed is cut back to x2 for the clear sequence; any other speed is left as it
            // is.
            if (Time.timeScale == SpeedChangeButton.TIME_SCALSE_X4)
            {
                Time.timeScale = SpeedChangeButton.TIME_SCALSE_X2;
            }

            playerLayer.gameObject.SetActive(false);

            yield return StartCoroutine(BattlePlayer.Instance.Controller3D.DestroyPlayerGuardians());
            yield return StartCoroutine(BattleResourceCache.Instance().DestroyAllPreCacheObjects());

            // The clear BGM is looked up by a fixed id in the Bgm table.
            var bgmData = DatapoolFinderEx.findById<Datapool.Staticdata.Bgm, int>(DATAPOOL.ROOT.Bgm, 7);

            yield return SingletonBase<BGMPlayer>.Instance.LoadLoop(bgmData.name)
                .ToObservable()
                .ToYieldInstruction();
            SingletonBase<BGMPlayer>.Instance.LoopPlayStart();

            //戦闘終了の通信
            var result = BattlePlayer.Instance.ObservableResultInfo();
            BattleData resultBattle = null;
            // The result must arrive before the finish request, because its stage id, room id and
            // result info are sent.
            yield return result.StartAsCoroutine((complete) =>
            {
                resultBattle = complete;
            });
            yield return ObservableJRpc
                .StageFinishRequest(resultBattle.StageId, resultBattle.RoomId, resultBattle.resultInfo)
                .ToYieldInstruction();
            CodexUtil.DLog(string.Format("StageFinishRequest Done!"));

            var clearController = gameObject.Add(stageClearEffectRes).GetComponent<StageClearEffectController>();
            // The speed-clear banner shows whenever the count is zero or more.
            clearController.IsSpeedClear = BattlePlayer.Instance.battleData.SpeedClearNum >= 0;
            clearController.IsFirstClear = false;
            // The first-clear banner shows only for the room creator when new trophies were
            // received.
            if (BattlePlayer.Instance.battleData.isRoomCreater == true && DATAPOOL.ROOT.new_trophy != null && 0 < DATAPOOL.ROOT.new_trophy.Length)
            {
                clearController.IsFirstClear = true;
            }
            yield return clearController.AnimCompleteAsync().ToYieldInstruction();

            buttonLayer.gameObject.SetActive(false);
            limitTimer.gameObject.SetActive(false);

            CodexUtil.DLog("result = " + CodexUtil.DebugToJson(resultBattle.resultInfo));

            // The battle is disposed only after the finish request and the clear effect have
            // completed.
            BattlePlayer.Instance.ManualDispose();

            BattlePlayer.Instance.Controller3D.SetBattleResultScreenMode(true);

            //2DBattle終了
            gameObject.SetActive(false);

            // In the tutorial, the result screen is skipped and the flow moves to the next
            // tutorial screen.
            if (TutorialController.Instance.isTutorial())
            {
                SingletonBase<ScreenManager>.Instance.SetNextScreen(15, null)
                    .Subscribe()
                    .AddTo(gameObject);
                yield break;
            }

            //リザルト開始
            SingletonBase<ScreenManager>.Instance.PushScreen(35, DATAPOOL.ROOT.battlefinish, LoadSceneMode.Single)
                .Subscribe(go =>
                {
                    // The result screen gets the stage id and creator flag from the battle result
                    // that was collected above.
                    var resultController = go.GetComponent<ResultController>();
                    resultController.stageId = resultBattle.StageId;
                    resultController.isRoomCreater = resultBattle.isRoomCreater;
                }).AddTo(gameObject);
        }

        /// <summary>
        /// Rebuilds the UI after a resume. Turn banners are removed, the enemy and player layers
        /// restore at the same time, the timer is cancelled, the black cover is removed, BGM
        /// restarts and the tips view is hidden.
        /// </summary>
        public IEnumerator ResumeUI(BattleData battleData)
        {
            areaLayer.Resume(battleData);

            gameObject.Children().Where(g => g.name.StartsWith("TurnView")).Destroy();

            var enemyResume = Observable.FromCoroutine(() => enemyLayer.Resume(battleData));
            var playerResume = Observable.FromCoroutine(() => playerLayer.Resume(battleData));
            yield return Observable.WhenAll(enemyResume, playerResume).ToYieldInstruction();

            limitTimer.Cancel();
            speedClear.SetSpeedClearCount(battleData.SpeedClearNum);

            if (blackoutView != null)
            {
                blackoutView.Destroy();
                blackoutView = null;
            }

            yield return StartCoroutine(PlayBattleBGM(battleData));


            SingletonBase<ScreenManager>.Instance.SetTipsView(false);

            yield break;
        }

        /// <summary>
        /// Plays one wave change. BGM starts first and the black cover goes away; then one effect
        /// is picked: the stage start banner, a boss-part change for boss part 2 and up, the first
        /// boss appearance, a bonus wave or an ordinary wave change. The coroutine waits for that
        /// effect's animation to finish.
        /// </summary>
        IEnumerator NextWaveEffect(JALRARENTimeLine timeline)
        {
            var battleData = BattlePlayer.Instance.battleData;

            IObservable<Unit> waveChange = null;
            yield return Observable.FromCoroutine(() => PlayBattleBGM(battleData)).ToYieldInstruction();

            if (blackoutView != null)
            {
                blackoutView.Destroy();
                blackoutView = null;
            }

            if (JALRARENTimelineUtil.IsStartWave(timeline))
            {
                SingletonBase<ScreenManager>.Instance.SetTipsView(false);
                var startEffect = gameObject.Add(battleStartEffectRes);
                var battleStartController = startEffect.GetComponent<BattleStartEffectController>();
                battleStartController.SetStage(battleData.stagelist);
                battleStartController.StartAnimation();
                // When the start banner slides in, the players slide in too, and a possible bonus
                // wave shows a 3D object on the current battle field.
                battleStartController.onSlideIn = () =>
                {
                    playerLayer.SetSlideAnimation();
                    if (battleData.IsMaybeBonus)
                    {
                        BattlePlayer.Instance.Controller3D.FxGenerator.CreateYotyouObject(BattlePlayer.Instance.Controller3D.battleFieldIndex);
                    }
                };
                waveChange = battleStartController.AnimCompleteAsync();

                areaLayer.SetWaveNumber(battleData.CurrentWaveForArea, battleData.CurrentWave);
                areaLayer.ScreenInAnimation();
                playerLayer.SetGuardinaInfo(battleData.PlayerGuardians);
            }
            else if (battleData.IsBossWave)
            {
                // BossPart above 1 means a later part of the boss wave, so the boss change effect
                // is numbered with that part; part 1 uses the appearance effect.
                if (battleData.BossPart > 1)
                {
                    GameObject bossChangeEffectRes = null;
                    yield return AssetLoader.loadPrefab("BossChangeEffect")
                        .StartAsCoroutine(resultHandle =>
                        {
                            bossChangeEffectRes = resultHandle;
                        });

                    var changeEffect = gameObject.Add(bossChangeEffectRes);
                    var bossChangeEffect = changeEffect.GetComponent<BossChangeEffectController>();
                    bossChangeEffect.AreaNumber = battleData.BossPart;

                    waveChange = bossChangeEffect.AnimCompleteAsync();
                }
                else
                {
                    var bossAppear = gameObject.Add(bossAppearEffectRes).GetComponent<BossAppearance>();
                    waveChange = bossAppear.AnimCompleteAsync();
                    if (areaLayer != null)
                    {
                        // The area layer is destroyed when the boss first appears, and the field
                        // is set to null so that later null checks can see it is gone.
                        areaLayer.Destroy();
                        areaLayer = null;
                    }
                }
            }
            else if (battleData.IsBonus)
            {
                GameObject bonusBattleEffectRes = null;
                yield return AssetLoader.loadPrefab("BonusBattleEffect")
                    .StartAsCoroutine(resultHandle =>
                    {
                        bonusBattleEffectRes = resultHandle;
                    });

                waveChange = gameObject.Add(bonusBattleEffectRes).GetComponent<BonusEffectController>().AnimCompleteAsync();
                areaLayer.SetWaveNumberWithBonus(battleData.CurrentWaveForArea, battleData.CurrentWave);
            }
            else
            {
                var battleChange = gameObject.Add(battleChangeEffectRes).GetComponent<BattleChangeEffectController>();
                battleChange.AreaNumber = battleData.CurrentWave;
                waveChange = battleChange.AnimCompleteAsync();
                areaLayer.SetWaveNumber(battleData.CurrentWaveForArea, battleData.CurrentWave);
            }

            if (waveChange != null)
            {
                yield return waveChange.ToYieldInstruction();
            }
        }

        public void SendNormalAttack()
        {
            CodexUtil.DLog("SendNormalAttack");

            buttonLayer.SendNormalAttack();
        }

        /// <summary>
        /// Puts the enemy layer into target selection and adds the "select a target" message.
        /// </summary>
        void OnSelectTargetForPlayer()
        {
            enemyLayer.SelectTargetPlayer();
            gameObject.Add(selectTargetMesssageRes);
        }

        /// <summary>
        /// Undoes a target selection: MP goes back to the guardian's after-MP value, the selection
        /// and the message are removed, and the command buttons are reset.
        /// </summary>
        void OnCancelSelectTargetForPlayer(BattleData data)
        {
            playerLayer.SetNewMp(data.NextGuardian.aftermp);
            playerLayer.CancelSelectTarget();

            gameObject.Child("SelectTargetMessage").Destroy();

            buttonLayer.CancelButtonSelected().Subscribe().AddTo(this);
        }
        /// <summary>
        /// Shows the hate banner and plays the provoke animations. The named enemy is the first
        /// boss in the timeline, or the first entry if there is no boss. One entry uses the
        /// single-enemy text and more than one uses the group text. The banner is destroyed after
        /// 1.5 seconds.
        /// </summary>
        public IEnumerator Angry(JALRARENTimeLine[] timeline, EnemyGuardian_Net[] enemy)
        {

            var acView = gameObject.Add(actionViewRes);
            var actionViewController = acView.GetComponent<ActionViewController>();
            actionViewController.IsPlayer = false;
            //最初に敵により攻撃を受けたボスが存在した場合は最初にボスがヘイトをためる
            //上記のボスが存在しない場合は最初に敵により攻撃を受けた敵がヘイトをためる
            var row = timeline.FirstOrDefault(t => JALRARENTimelineUtil.IsBoss(t));
            if (row == null)
            {
                row = timeline.FirstOrDefault();
            }
            // row.who is used as an index into the enemy array passed in.
            var hateText = enemy[row.who].name;
            if (timeline.Count() > 1)
            {
                hateText = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C_03, hateText);
            }
            else
            {
                hateText = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C_02, hateText);
            }
            actionViewController.bodyText = hateText;
            UnityEngine.Object.Destroy(acView, 1.5f);


            var angryList = new List<IObservable<Unit>>();
            foreach (var t in timeline)
            {
                var ability = JALRARENTimelineUtil.SD_Ability(t);
                var target = ability.getTargetProc();
                bool to_friend, to_enemy, to_enemy_all;
                target.targetTeam(out to_friend, out to_enemy, out to_enemy_all);
                // An ability that targets the whole enemy side animates every player target, and a
                // single-enemy ability animates one. Each entry also plays its enemy animation.
                if (to_enemy_all)
                {
                    angryList.AddRange(playerLayer.ObservableAngryTargetsAnimation(t));
                }
                else if (to_enemy)
                {
                    angryList.Add(playerLayer.ObservableAngryTargetAnimation(t));                 
                }
                enemyLayer.Angry(t);
            }

            // Waits until all the collected target animations have completed together.
            yield return angryList.Merge().ToYieldInstruction();
            
        }


        /// <summary>
        /// Each entry goes to both the enemy and the player layer.
        /// </summary>
        public IEnumerator Tranquilize(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                enemyLayer.Tranquilize(t);
                playerLayer.Tranquilize(t);
            }

            yield break;
        }

        public void BeforeExecutionDoTimeline(BattleData battleData)
        {
            enemyLayer.BeforeExecutionDoTimeline();
            playerLayer.BeforeExecutionDoTimeline();
            buttonLayer.BeforeExecutionDoTimeline();
        }

        /// <summary>
        /// Rebuilds the treasure icon counts from the full drop list. It sets every existing icon
        /// to 0, then counts each item under its box sprite name and makes a new icon at 1 for a
        /// name it has not seen. For example, drops X, X, Y on an empty list give X=2 and Y=1. A
        /// later call with X only gives X=1 and Y=0, and the Y icon stays.
        /// </summary>
        public void TreasureBoxNumUpdate(int dropnum ,UU_dropItems[] items)
        {
            if (setTreasure) return;
            if (listBoxIcon == null)
            {
                listBoxIcon = new List<TreasureBoxIcon>();
            }

            for (int i = 0; i < listBoxIcon.Count; i++)
            {
                var data = listBoxIcon[i];
                data.SetGetNum(0);
            }

            foreach (var item in items)
            {
                Datapool.Staticdata.CodexRewardData info = new CodexRewardData(item.item_id,item.item_t,item.item_num,item.rarity);
                Sprite sprite = info.TreasureBoxForStageDrop();
                // Items with no box sprite, or with a sprite whose name is empty, are not counted.
                if (sprite == null)
                {
                    continue;
                }
                string spriteName = sprite.name;
                if (spriteName == string.Empty)
                {
                    continue;
                }

                bool findFlag = true;
                for (int i = 0; i < listBoxIcon.Count; i++)
                {
                    var data = listBoxIcon[i];
                    if (data.spriteName == spriteName)
                    {
                        data.SetGetNum(data.getNum + 1);
                        findFlag = false;
                    }
                }
                if (findFlag)
                {
                    var obj = parentTreasureBoxes.Add(treasureBox);
                    var target = obj.GetComponent<TreasureBoxIcon>();
                    target.SetData(sprite, 1);
                    listBoxIcon.Add(target);                
                }
            }
        }

        public GameObject AddChild(GameObject addObject)
        {
            return this.gameObject.Add(addObject);
        }

        /// <summary>
        /// Turns an enemy part's 3D world position into screen space for the canvas. It needs
        /// Controller3D and its battle camera to exist, so it works only after InitializeScreen.
        /// </summary>
        public static Vector2 GetScreenPosition(int enemyIndex, NullPartsType type)
        {
            Vector3 worldPos = Vector3.zero;
            BattlePlayer.Instance.Controller3D.GetEnemyGuardiansWorldPosition(enemyIndex, type, ref worldPos);

            var cam = BattlePlayer.Instance.Controller3D.BattleCamera;
            return BattleStageUtils.GetWorldToScreenPosition(
                cam.Camera, SingletonBase<ScreenManager>.Instance.CachedCanvasScaler, worldPos);
        }


        /// <summary>
        /// Undoes the global changes made at setup: it destroys the 3D battle, removes the
        /// BattlePlayer component and drops the cached chat prefab, and resets the frame rate, the
        /// sleep timeout, the time scale and the async asset load flag.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (battle3dGameObject != null)
            {
                GameObject.Destroy(battle3dGameObject);
                battle3dGameObject = null;
            }

            chatButtonRes = null;

            var battleMasterClient = GameObject.Find("BattleMasterClient");
            battleMasterClient.RemoveComponent<BattlePlayer>();

            ApplicationManager.SetTargetFrameRate(ApplicationManager.FrameRateState.Normal);

            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            Time.timeScale = 1.0f;

            AssetBundleDownloader.GetDownLoader().IsForceDisableAyncAssetLoad = false;
        }


        /// <summary>
        /// Picks the normal or boss BGM of the current stage by whether this is a boss wave, waits
        /// for it to load, then starts the loop.
        /// </summary>
        IEnumerator PlayBattleBGM(BattleData battleData)
        {
            var areaInfo = DatapoolFinderEx.findById<Datapool.Staticdata.Areainfo, int>(DATAPOOL.ROOT.Areainfo, battleData.StageId);
            var bgmId = !battleData.IsBossWave ? areaInfo.normal_bgm : areaInfo.boss_bgm;
            if (DATAPOOL.ROOT.Areainfo != null)
            {
                yield return SingletonBase<BGMPlayer>.Instance.LoadLoop(bgmId)
                    .ToObservable()
                    .ToYieldInstruction();
                SingletonBase<BGMPlayer>.Instance.LoopPlayStart();
            }
        }
        /// <summary>
        /// Clears the thinking image on the guardian whose turn starts, if any player controllers
        /// exist.
        /// </summary>
        public IEnumerator TurnStart(JALRARENTimeLine[] timeline)
        {
            if (playerLayer.PlayerControllers.Length > 0)
            {
                playerLayer.PlayerControllers[BattlePlayer.Instance.battleData.NextGuardianIndex].ThinkingImageDisable();
            }
            yield break;
        }

        /// <summary>
        /// Destroys the tracked own-turn banner and any child whose name starts with "TurnView",
        /// which covers banners that were not tracked.
        /// </summary>
        public void HideTurnView()
        {
            if (TurnView != null) {
                TurnView.Destroy();
                TurnView = null;
            }
            gameObject.Children().Where (g => g.name.StartsWith ("TurnView")).Destroy ();
        }

        /// <summary>
        /// A disconnect adds the disconnect screen and stops the turn timer, so the timer cannot
        /// force an attack afterwards.
        /// </summary>
        public void ShowDisconnectScreen()
        {
            AddChild(disconnectScreenRes);
            limitTimer.Cancel();
        }

        /// <summary>
        /// Shows whose turn it is and signals the observer once. On this player's turn, single play
        /// uses the plain banner and stops tracking it, while multi play keeps tracking it and may
        /// vibrate. On another player's turn, the banner shows how many turns remain before this
        /// player's guardian acts.
        /// </summary>
        public IEnumerator ShowPlayerTurnViewAsync(IObserver<Unit> observer, BattleData battleData)
        {

            TurnViewAnimation turnAnim = null;
            TurnViewAnimationMulti turnAnimMulti = null;
                       
            if (battleData.NextGuardian.IsMineTurn)
            {
                TurnView = gameObject.Add(turnViewRes);
                Text MainText = TurnView.Child("MainText").GetComponent<Text>();

                

                // A guardian whose turn comes up with 0 hp still gets a turn view. The observer
                // completes at once, and TurnView is kept so HideTurnView can remove it later.
                // turnAnim and turnAnimMulti stay null on this path, so the yield below must not
                // be reached with them, and this path ends before it.
                if (battleData.NextGuardian.after.hp == 0)
                {
                    MainText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_D_02);
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    TurnView.AddComponent<TurnViewAnimation>();
                    //同期を取るためにNULLになるまでは入れっぱなし
                    yield break;
                }
                else if (battleData.IsSingle)
                {
                    MainText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_D);
                    turnAnim = TurnView.AddComponent<TurnViewAnimation>();
                    TurnView = null;
                }
                else
                {                    
                    // Vibration happens only when the turn option is set to 1 and the device
                    // supports it.
                    if (ApplicationManager.optionDatas.Turn == 1f && SystemInfo.supportsVibration)
                    {
                        Handheld.Vibrate();
                    }
                    turnAnimMulti = TurnView.AddComponent<TurnViewAnimationMulti>();
                }

                if (battleData.IsSingle)
                {
                    yield return turnAnim.TurnAnimAsObservable();
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }
                else
                {
                    yield return turnAnimMulti.TurnAnimAsObservable();
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }
            }
            else
            {
                //他プレイヤーのターン
                var myowner = DATAPOOL.ROOT.uid;
                // Rotates the owner list so that it starts at the next guardian, then finds the
                // first position owned by this player. For example, owners A,B,C,D with next index
                // 2 give C,D,A,B; for owner A the count is 2. If no owner matches, the count is
                // the last position.
                var owners = battleData.PlayerGuardians.Select(player => player.owner);
                var sorted1 = owners.Skip(battleData.NextGuardianIndex).Take(owners.Count());
                var sorted2 = owners.Take(battleData.NextGuardianIndex);
                var sortedowners = sorted1.Concat(sorted2).ToArray();
                var index = 0;
                for (int i = 0; i < sortedowners.Length; i++)
                {
                    index = i;
                    if (sortedowners[i].Equals(myowner))
                    {
                        break;
                    }
                }

                var otherTurnView = gameObject.Add(otherTurnViewRes).GetComponent<OtherTurnViewController>();
                otherTurnView.SetRemainTurnNum(index);
                turnAnim = otherTurnView.GetComponent<TurnViewAnimation>();

                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// Returns an empty stream, so the screen appears without the slide-in animation.
        /// </summary>
        protected override IObservable<Unit> SlideShowAnimationAsync(float time, CanvasGroup canvasGroup)
        {
            return Observable.Empty<Unit>();
        }

        /// <summary>
        /// Also empty, so the screen hides without the slide-out animation.
        /// </summary>
        protected override IObservable<Unit> SlideHideAnimationAsync(float time, CanvasGroup canvasGroup)
        {
            return Observable.Empty<Unit>();
        }
        /// <summary>
        /// Loads every sound effect id in the array at the same time, and the returned stream
        /// completes when all of them have loaded.
        /// </summary>
        IObservable<Unit> PreloadEffectSE()
        {
            int[] se_id_array = {SE_ID_AWAKE};
            IEnumerable<IObservable<Unit>> PreLoadListSE = se_id_array.Select(seId =>
                                SingletonBase<SePlayer>.Instance.LoadAsync(seId));
            return Observable.WhenAll(PreLoadListSE);
        }

        /// <summary>
        /// Enemy resist effects all show at once; each player resist effect waits one second first,
        /// so N player entries take N seconds.
        /// </summary>
        public IEnumerator AbilityResistedEffect(JALRARENTimeLine[] timeline)
        {
            var enemyResisted = timeline.Where(t => JALRARENTimelineUtil.IsEnemy(t));
            foreach (var t in enemyResisted)
            {
                enemyLayer.AbilityResistedEffect(t);
            }

            var playerResisted = timeline.Where(t => JALRARENTimelineUtil.IsPlayer(t));
            foreach (var t in playerResisted)
            {
                yield return new WaitForSeconds(1f);
                playerLayer.AbilityResistedEffect(t);
            }

            yield break;
        }

    }
}
