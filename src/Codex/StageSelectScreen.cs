/*
 * Drives the area map screen where the player picks a stage, quest, stair or treasure tile.
 * BeforeInitializeScreen loads sprite sheets and prefabs, builds DATAPOOL.ROOT.stageRouteData from
 * the area's route JSON plus a shared tileset, and splits its tiles by floor into divideTileList.
 * The slide-in animation is replaced by CreateMap, which clones one StageMap per floor; SetUpLines
 * builds a floor only when it is first shown and routes its merged tile clicks to ClickEvent,
 * which dispatches on tile type. ViewDidAppear runs CheckEvent, which plays any pending quest step
 * and then the coin and experience count-ups collected in the shared setting list, the new-tile
 * sequence and the rank-up effect. ShowUI and HideUI fade the CanvasGroup and are paired around
 * every screen push, dialog and story scene.
 */
using Datapool.Resolver;
using DG.Tweening;
using Unity.Linq;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.ScreenManagement;
using UnityEngine.UI;
using Codex.Quest;
using Codex.CountUp;


namespace Codex
{
    public partial class StageSelectScreen : ScreenBase
    {

        const int MAX_LINE_NUM = 30;
        /// <summary>
        /// Length in seconds of the slow background zoom that ViewDidAppear starts; the image
        /// scales toward 1 from whatever scale the prefab gives it.
        /// </summary>
        const float BG_MOVE_DURATION = 30.0f;

        // SE定数
        const int SE_ID_TREASURE      = 228;  // 宝箱開封
        /// <summary>
        /// Both sound ids are preloaded by PreloadEffectSE during BeforeInitializeScreen, so
        /// playback does not wait on loading; the treasure id is played in TypeTreasure when the
        /// open RPC returns.
        /// </summary>
        const int SE_ID_NEW_STAGE     = 229;  // 新ステージ開放

        // アイテム所持上限判定用
        const int FP_EXCESS_NUM = 1000;
        /// <summary>
        /// ItemExcessCheck combines these as 1000 - 10 - 1 = 989, so any stone, guardian orb or
        /// ticket count of 990 or more blocks a stage start.
        /// </summary>
        const int ITEM_EXCESS_NUM = 10;

        /// <summary>
        /// The prefab loaded in BeforeInitializeScreen; CreateMap clones it once per floor, and
        /// OnDestroy drops the reference.
        /// </summary>
        GameObject resTileMap;
        /// <summary>
        /// Dialog prefab shown by OpenStage for boss stages to choose between single play and
        /// matching.
        /// </summary>
        GameObject resPlayStyleDialog;
        /// <summary>
        /// Dialog prefab shown by StaminaCheck when current stamina is below the cost but the cost
        /// could be paid at full stamina.
        /// </summary>
        GameObject resStaminaResDialog;
        /// <summary>
        /// Effect prefab added to the ScreenManager canvas for each treasure opened, and destroyed
        /// once its PlayEffect finishes.
        /// </summary>
        GameObject treasureOpenEffect;

        // 新ステージ開放演出Prefab
        GameObject stageOpenEffect;

        // リソース予備割り当て変数
        [SerializeField]
        GameObject TileMapContainer;
        [SerializeField]
        Image ScreenMask;
        [SerializeField]
        Image BG;
        [SerializeField]
        Text MapName;
        [SerializeField]
        Text AreaName;
        [SerializeField]
        Text FloorNum;
        /// <summary>
        /// Its parent object is hidden by DrawEventContants on areas that show no event countdown.
        /// </summary>
        [SerializeField]
        Text At;
        /// <summary>
        /// Written only by ConvertText when it is called for the event end time.
        /// </summary>
        [SerializeField]
        Text TimeLeft;
        [SerializeField]
        Button QuestButton;
        [SerializeField]
        Button BackButton;
      
        // オブジェクトを格納する配列
        private List<GameObject> ContainerList = new List<GameObject>();

        //ステータスアップ演出用
        private List<CountUpSetting> setting = new List<CountUpSetting>();

        // クエストのイベントフラグ
        bool isEvent = false;
        // 終了イベントがあるかないか
        bool isEndlessEvent = false;
        // 地下に潜るかどうか 
        bool isDownStage = false;

        // イベントの情報
        long eventEndDate;
        /// <summary>
        /// End time of the active boost window chosen in DrawEventContants; it stays 0 when no
        /// window is active.
        /// </summary>
        long boostEndDate;

        // エリアのデータ
        Datapool.Staticdata.Arealist areaData;

        // エリア情報
        area_t areaT;

        // NEWの新規開放情報
        Dictionary<int, StageTileInfo[]> divideTileList;

        // ステータス演出用の変数
        battleresult_userdata_changes_t beforeUser_t = null;

        /// <summary>
        /// Parent group of the screen UI; ShowUI and HideUI fade it and switch whether it takes
        /// input.
        /// </summary>
        [SerializeField]
        CanvasGroup cGroup;

        /// <summary>
        /// Order matters: sheets and prefabs must exist before CreateMap runs, the route data must
        /// be parsed before the tileset is attached to it, and areaData must be set on the route
        /// data before ConvertTileData builds divideTileList.
        /// </summary>
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {

            // 画像アセットロード
            List<IObservable<Unit>> loadSheetList = new List<IObservable<Unit>>()
            {
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.STAGE_SELECT, this),
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.QUEST_ICON, this),
                SpriteLoader.LoadSpriteSheet("TreasureBox", this),
                SpriteLoader.LoadSpriteSheet("StageSelect_getitem", this),
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MAGIC_STONE, this),
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this),
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MATCHING, this)
            };

            // WhenAll loads the seven sheets in parallel and waits for all of them; the prefabs
            // after it load one at a time.
            yield return Observable.WhenAll(loadSheetList).StartAsCoroutine();
            // プレハブロード
            yield return AssetLoader.loadPrefab("StageMap").StartAsCoroutine(obj =>
            {
                resTileMap = obj;
            });
            yield return AssetLoader.loadPrefab("MatchingPlaySelectDialog").StartAsCoroutine(obj =>
            {
                resPlayStyleDialog = obj;
            });

            yield return AssetLoader.loadPrefab("StaminaShortageDialog").StartAsCoroutine(obj =>resStaminaResDialog = obj);

            yield return AssetLoader.loadPrefab("StageTreasureOpenEffect").StartAsCoroutine(obj => treasureOpenEffect = obj);
            yield return AssetLoader.loadPrefab("StageOpenEffect").StartAsCoroutine(obj => stageOpenEffect = obj);

            var areaId = 0;

            // An int argument selects the area and is stored in TemporarilySaved.lastOpenAreaId,
            // so a later open with no int argument reopens the same area.
            if (Argument is int)
            {
                var v = (int)Argument;
                areaId = v;
                TemporarilySaved.lastOpenAreaId = v;
            }
            else
            {
                areaId = TemporarilySaved.lastOpenAreaId;
            }

            // ステージルートのデータの作成
            try
            {
                // The route entry key is "a" plus the area id, so area 12 reads "a12"; any lookup
                // or parse error is rethrown as a plain Exception carrying the area id and the
                // original message.
                var stagerouteJson = DatapoolFinderEx.findById<string, string>(DATAPOOL.ROOT.stageroute_js, "a" + areaId);
                DATAPOOL.ROOT.stageRouteData = JsonConvert.DeserializeObject<TmxMap>(stagerouteJson);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("[areaId] :{0} , [ex.Message] :{1}", areaId, ex.Message));
            }

            // タイルセットの作成
            try
            {
                // Every area shares the tileset loaded from Resources/json/tileset; if the asset
                // is absent, tileset.text throws inside the try and is rethrown with the area id.
                var tileset = Resources.Load("json/tileset") as TextAsset;
                DATAPOOL.ROOT.stageRouteData.tileset = JsonConvert.DeserializeObject<TmxMap.TmxTileSet>(tileset.text);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("[areaId] :{0} , [ex.Message] :{1}", areaId, e.Message));
            }

            // SrPlayer.Preloadによるエフェクト音の事前ロード処理
            yield return PreloadEffectSE().StartAsCoroutine();

            // ステージルートとエリアID情報からエリアのデータを作成
            areaData = DatapoolFinderEx.findById<Datapool.Staticdata.Arealist, int>(DATAPOOL.ROOT.Arealist, areaId);
            // MapTileの生成
            DATAPOOL.ROOT.stageRouteData.areaData = areaData;

            // Keys are one-based floor numbers; SetUpLines reads divideTileList[floor] and
            // ContainerList[floor - 1] for the same floor.
            divideTileList = DATAPOOL.ROOT.stageRouteData.ConvertTileData();
            // 行き止まりの階段Info
            var stairData = divideTileList
                .FirstOrDefault(x => x.Key == 1).Value
                .FirstOrDefault(x => x.Type == (int)STAGE_BOARD_TYPE.STAIR);

            // もし行き止まりの階段があったら代入する
            if (stairData != null) { isDownStage = stairData.IsDownFloor; }

            // 経験値の試算
            if (DATAPOOL.ROOT.userdata_changes != null) beforeUser_t = DATAPOOL.ROOT.userdata_changes[0];
            
        }

        protected override void InitializeScreen()
        {
            // Must run first, because it sets isEvent, which StageStartCheck and both back
            // handlers read.
            DrawEventContants();

            ShowUI().Subscribe().AddTo(gameObject);

            // Each tap pushes the quest screen additively, and HideUI runs only after the push
            // emits; AddTo ends the subscription when this object is destroyed.
            QuestButton.OnClickAsObservable().SelectMany(_ =>
            {
                return SingletonBase<ScreenManager>.Instance.PushScreen((int)CONSTPARAM.ENUM_screen.QUEST, null, LoadSceneMode.Additive);

            }).Do(_ =>
            {
                //クエストシーンでTweenアニメーションを切るclose()が動作用に隠す。
                HideUI();
            }).Subscribe().AddTo(gameObject);

            //戻る押したら遷移元画面に戻る
            BackButton.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonBase<ScreenManager>.Instance.OnBackPressed();
            }).AddTo(gameObject);

            // The base initialization runs after the button subscriptions are in place.
            base.InitializeScreen();
        }


        public override IEnumerator InitialRequestData()
        {
            // This screen requests nothing on open; all its data comes from DATAPOOL in
            // BeforeInitializeScreen.
            yield break;
        }

        public override void ViewDidAppear()
        {

            BG.rectTransform.DOScale(1f, BG_MOVE_DURATION);

            // CheckEvent runs as an observable tied to this object, so the opening sequence stops
            // if the screen is destroyed midway.
            Observable.FromCoroutine(()=> CheckEvent()).Subscribe().AddTo(gameObject);

            base.ViewDidAppear();
        }

        public override void ViewWillAppear()
        {
            // Pushed screens and story scenes hide the UI, so each reappearance fades it back in.
            ShowUI().Subscribe().AddTo(this.gameObject);
            base.ViewWillAppear();
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
        }

        /// <summary>
        /// The time and canvasGroup arguments are ignored; the transition completes only when
        /// CreateMap has built and shown the first floor.
        /// </summary>
        protected override IObservable<Unit> SlideShowAnimationAsync(float time, CanvasGroup canvasGroup)
        {
            //場面の動作が終わったら、次の場面に遷移できるように、先にする
            return CreateMap();
        }

        private IObservable<Unit> CreateMap()
        {

            // Fills areaT from user map data before the floors are built; if a lookup fails, areaT
            // keeps its previous value.
            GetArea_t();

            // マップに建物を設置する
            var maxFloorNum = DATAPOOL.ROOT.stageRouteData.layers.Max(x => x.Floor);

            // Areaのフロア分カウント
            for (var i = 0; i < maxFloorNum; i++)
            {
                // Containers are named from zero while floors count from one: with floors 1 to 3
                // the clones are "0", "1" and "2", and floor 2 uses ContainerList[1].
                var mapObj = TileMapContainer.Add(resTileMap, TransformCloneType.KeepOriginal);
                mapObj.name = i.ToString();
                ContainerList.Add(mapObj);
            }

            // 背景
            SetBgImage(BG);

            // マップ名、最後に挑戦したフロアを記載
            var mapData = DatapoolFinderEx.findById<Datapool.Staticdata.Maplist, int>(DATAPOOL.ROOT.Maplist, areaData.map_id);
            // An area whose map record is missing shows an empty map name instead of throwing.
            MapName.text = mapData != null ? mapData.name : string.Empty;
            AreaName.text = areaData.name;
            // Shows the total number of floors through localized text.
            FloorNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_07, maxFloorNum.ToString());

            // 最後に挑戦したフロアを最初に表示する
            var firstOpenFloor = LastPlayFloor();

            // The returned observable completes only after SetUpLines finishes the tile build,
            // camera scroll and fade for that floor.
            return Observable.FromCoroutine(() => SetUpLines(firstOpenFloor));
        }

        private IEnumerator SetUpLines(int floor)
        {

            // Exactly one floor container is left active; UpdateTile, UpdateTiles and SetCamera
            // all find the current floor by looking for the active container.
            ContainerList.ForEach(x => x.SetActive(false));
            ContainerList[floor - 1].SetActive(true);

            var currentPageContainer = ContainerList[floor - 1];
            // Both container paths are fixed names inside the StageMap prefab.
            var buttonContainer = currentPageContainer.transform.FindChild("Scroller/ButtonContainer").gameObject;

            // 構築済みだったら返す
            if (currentPageContainer.transform.FindChild("Scroller/RoadContainer").gameObject.Children().Count() != 0) yield break;

            // マップ構築開始
            var map = currentPageContainer.GetComponent<StageMap>();
            // The three steps run in sequence: place the tiles, scroll to the last played stage,
            // then fade in the canvas.
            yield return map.SetUpTile(divideTileList[floor], isDownStage)
                .SelectMany(x => SetCamera())
                .SelectMany(x => map.FadeInCanvas())
                .StartAsCoroutine();

            // ステージの選択をまとめて入力可能状態
            onClickCellAsObservable(buttonContainer)
                .ThrottleFirst(TimeSpan.FromMilliseconds(300))
                .Subscribe(tileData =>
                {
                    // Clicks from every tile on this floor are merged, so ThrottleFirst drops any
                    // tap within 300 ms of an accepted one, even on a different tile.
                    ClickEvent(tileData); ;
                }).AddTo(gameObject);
        }

        /// <summary>
        /// Stageを配置し終えたらクリック判定を取得する
        /// </summary>
        public IObservable<StageTile> onClickCellAsObservable(GameObject parent)
        {
            // Collects tiles two levels below the parent (lines, then their tiles), keeps active
            // StageTile components and merges their clicks; it sees only the tiles present when it
            // is called, and with none the merged stream never emits.
            List<IObservable<StageTile>> ClickList = new List<IObservable<StageTile>>();

            var lines = parent.Children()
                .SelectMany(x => x.Children())
                .OfComponent<StageTile>()
                .Where(x => x.isActive)
                .Select(cell => cell.OnClickTileAsObservable()).ToList();

            lines.ForEach(click =>
            {
                ClickList.Add(click);
            });

            return Observable.Merge(ClickList);
        }

        /// <summary>
        /// Stageのクリック判定後処理
        /// </summary>
        private void ClickEvent(StageTile tileData)
        {
            // Writes the tapped tile's id and type to the debug log.
            CodexUtil.DLog("TAP[id]:" + tileData.Info.Id + "[Type]" + tileData.Info.Type);

            // In the tutorial any tap advances the tutorial step before the tile's own action
            // runs.
            if (SingletonBase<TutorialController>.Instance.isTutorial())
            {
                SingletonBase<TutorialController>.Instance.NextShow();
            }

            // STAGE is handled at once; the other types run as coroutines on this screen, so they
            // end if it is destroyed.
            switch ((STAGE_BOARD_TYPE)tileData.Info.Type)
            {
                case STAGE_BOARD_TYPE.STAGE:
                    // Starts the stage checks, then opens the stage if they pass.
                    TypeStage(tileData);
                    break;
                case STAGE_BOARD_TYPE.QUEST:
                    // Runs the quest story flow for the tapped tile.
                    StartCoroutine(TypeQuest(tileData.Info));
                    break;
                case STAGE_BOARD_TYPE.STAIR:
                    // Moves to another floor by the tapped stair.
                    StartCoroutine(TypeStairs(tileData.Info));
                    break;
                case STAGE_BOARD_TYPE.TREASURE:
                    // Opens the tapped treasure box and plays its reward.
                    StartCoroutine(TypeTreasure(tileData.Info));
                    break;
                default:
                    // Logs an error for a tile type the switch does not handle; nothing else
                    // happens.
                    CodexUtil.ELog("規定外のタイプが指定されています");
                    break;
            }
        }

        /// <summary>
        /// ステージタイプなら戦闘シーンに遷移する
        /// </summary>
        private void TypeStage(StageTile tile)
        {
            // The stage id is stored before the StageData null check, so it changes even when the
            // tap is rejected.
            DATAPOOL.ROOT.stageId = tile.Info.Value;

            // StageDataがなかったら処理を止める
            if (tile.Info.StageData == null)
            {
                // A tile with no StageData logs an error and starts nothing.
                CodexUtil.ELog("StageData is Null" + "[id]" + tile.Info.Value);
                return;
            }
            // Writes the tapped stage's id and name to the debug log.
            CodexUtil.DLog("StageName:[ID]" + tile.Info.StageData.id + ",[name]" + tile.Info.StageData.name + "_Click");

            // 【ステージモードフロー】
            StageStartCheck(tile.Info.StageData.sd).FirstOrDefault().StartAsCoroutine((result)=> {
                // Only the first value from StageStartCheck is used, and only true goes on to
                // OpenStage.
                if (result) { OpenStage(tile); }
            });

       }

        /// <summary>
        /// Picks the start path: multiplayer areas always go to matching at half cost, normal
        /// stages to battle ready at full cost, and boss stages ask the player through the
        /// play-style dialog.
        /// </summary>
        private void OpenStage(StageTile tile)
        {
            if (areaData.is_multi == 1)
            {
                // Integer division halves the cost and rounds down, so a cost of 15 checks 7.
                StaminaCheck(tile.Info.StageData.sd.use_stamina / 2)
                  .Where(x => x)
                  .SelectMany(_ =>
                  {
                      // The matching screen is pushed only when the halved stamina check passes.
                      return SingletonBase<ScreenManager>.Instance.PushScreen((int)CONSTPARAM.ENUM_screen.MATCHING, null, LoadSceneMode.Additive);
                  })
                  .Do(_ => HideUI())
                  .Do(_ =>
                  {
                      // The play style is set after the push has emitted and after HideUI has run,
                      // following the order of the Do steps.
                      DATAPOOL.ROOT.matchSetting.playStyle = Matching.PlayStyle.Style_MultiReq;
                  })
                  .StartAsCoroutine();
            }
            else if (!tile.isBossStage)
            {
                // Non-boss stages on single-player areas check the full stamina cost.
                StaminaCheck(tile.Info.StageData.sd.use_stamina)
                   .Where(x => x)
                   .SelectMany(_ =>
                   {
                       // The battle ready screen is pushed only when the full stamina check
                       // passes.
                       return SingletonBase<ScreenManager>.Instance.PushScreen((int)CONSTPARAM.ENUM_screen.BATTLE_READY, null, LoadSceneMode.Additive);
                   })
                   .Do(_ => HideUI())
                   .Do(_ =>
                   {
                       // The play style is set to single after the push has emitted.
                       DATAPOOL.ROOT.matchSetting.playStyle = Matching.PlayStyle.Style_Single;
                   })
                   .StartAsCoroutine();
            }
            else
            {
                // The UI is hidden as soon as the dialog appears; each button result then selects
                // one of three branches.
                SingletonBase<ScreenManager>.Instance.ShowDialog(resPlayStyleDialog).Subscribe(go =>
                {
                    HideUI();
                    var dialog = go.GetComponent<Matching.MatchingPlaySelectDialog>();
                    dialog.ClickAsObservable().Subscribe(click =>
                    {
                        // The dialog is closed first, so every branch starts from the stage map.
                        SingletonBase<ScreenManager>.Instance.CloseDialog(true);

                        // A result of -1 is the cancel case and only fades the UI back in.
                        if (click == -1)
                        {
                            ShowUI();
                        }
                        else if (click == 1)
                        {
                            // A result of 1 is single play at the full stamina cost.
                            StaminaCheck(tile.Info.StageData.sd.use_stamina)
                                  .Where(x => x)
                                  .SelectMany(_ =>
                                  {
                                      return SingletonBase<ScreenManager>.Instance.PushScreen((int)CONSTPARAM.ENUM_screen.BATTLE_READY, null, LoadSceneMode.Additive);
                                  })
                                  .Do(_ =>
                                  {
                                      DATAPOOL.ROOT.matchSetting.playStyle = Matching.PlayStyle.Style_Single;
                                  })
                                  .StartAsCoroutine();
                        }
                        else
                        {
                            // Any other result is matching at half the stamina cost, rounded down.
                            StaminaCheck(tile.Info.StageData.sd.use_stamina / 2)
                                .Where(x => x)
                                .SelectMany(_ =>
                                {
                                    return SingletonBase<ScreenManager>.Instance.PushScreen((int)CONSTPARAM.ENUM_screen.MATCHING, null, LoadSceneMode.Additive);
                                })
                                .Do(_ =>
                                {
                                    DATAPOOL.ROOT.matchSetting.playStyle = Matching.PlayStyle.Style_MultiReq;
                                })
                                .StartAsCoroutine();
                        }
                    }).AddTo(this);
                }).AddTo(this);
            }
        }

        /// <summary>
        /// クエストタイプならクエストシーンに遷移する
        /// </summary>
        private IEnumerator TypeQuest(StageTileInfo info)
        {
            //クエスト画面中はBackKeyを使用できない様にする
            base.setting.is_back_key = 0;

            // The tile value is the quest id; the back key stays off until one of the two exits
            // turns it on again.
            Datapool.Staticdata.Questlist quest = DatapoolFinderEx.findById<Datapool.Staticdata.Questlist, int>(DATAPOOL.ROOT.Questlist, info.Value);

            // Writes the quest name to the debug log.
            CodexUtil.DLog("クエスト" + quest.name);
            // The player's received quests; a match decides whether the story resumes or starts
            // fresh.
            List<QuestReceiveInfo> receiveQuests = DATAPOOL.ROOT.questReceives.quests;
            // A null match means the player has not yet received this quest.
            QuestReceiveInfo qInfo = receiveQuests.Find(x => x.Quest.ID == quest.ID);

            // With no clear information loaded, the quest counts as not cleared.
            var isClear = DATAPOOL.ROOT.questClearInfo != null ? DATAPOOL.ROOT.questClearInfo
                .ClearQuestList()
                .Any(x => x.ID == quest.ID)
                : false;

            // クリア判定がすでにいる場合はリターン
            if (isClear){ base.setting.is_back_key = 1; yield break;}

            //クエスト受注状況判定
            bool isRecieved = qInfo != null;
            //テーブルからクエスト情報を取得
            List<Datapool.Staticdata.Otukailist> OtukaiList = quest.otukai_id
                .Select(id => DatapoolFinderEx.findById<Datapool.Staticdata.Otukailist, int>(DATAPOOL.ROOT.Otukailist, id))
                .ToList();

            // Holds the id of the letter whose story is played, for the server calls in
            // OnEndAdventure.
            int otukaiId = 0;//開けるお便りのids
            // Overwritten by either branch below with the played letter's progress type.
            QuestIconType iconType = QuestIconType.Start;//イベント判定


            // 扉を開ける前に画面のUIを非表示にする
            yield return HideUI().StartAsCoroutine();

            // A received quest resumes from the last letter it has opened; a new quest starts from
            // the first id in quest.otukai_id.
            if (isRecieved)
            {
                // Takes the last letter this quest has already opened.
                QuestOtukaiInfo otukai = qInfo.OpenOtukaiList().LastOrDefault();
                // The progress type decides which notices OnEndAdventure sends.
                iconType = otukai.sdata.ProgressType();
                // Kept so the server calls name the letter just played.
                otukaiId = otukai.sdata.ID;

                // ADVリソースのロード開始
                SingletonBase<ADVController>.Instance.ADVStart(otukai.sdata.adv_id);
            }
            else
            {
                // 新規のクエスト 
                var otukai = OtukaiList.First();
                // Uses the first letter's progress type and id for the new quest.
                iconType = otukai.ProgressType();
                // Kept so the server calls name the first letter.
                otukaiId = otukai.ID;
                // ADVリソースのロード開始
                SingletonBase<ADVController>.Instance.ADVStart(otukai.adv_id);
            }

            // 画面に戻ったらメニュー表示
            // ADV終了
            int scenarioId = 0;
            // Receives the choice made in the story scene; OnEndAdventure skips all server work
            // when it is -1.
            int selectId = 0;
            // Waits for the first story end event; ShowUI in Do runs before the result values are
            // copied out.
            yield return SingletonBase<ADVController>.Instance.ADVEndEventAsObservable().FirstOrDefault().Do(result =>
            {
                // クエストロゴからベースに戻ると、RectMaskでクマが見切れるのでシーン移動終了するため再表示する
                ShowUI();

            }).StartAsCoroutine(result =>
           {
               // Element 0 of the result is the scenario id and element 1 the selection id.
               scenarioId = result[0];
               // The selection id read here is the one OnEndAdventure checks for -1.
               selectId = result[1];
           });

            // サーバー更新通知
            yield return StartCoroutine(OnEndAdventure(quest.ID, otukaiId, scenarioId, selectId, iconType));

            // タイル表示更新
            yield return StartCoroutine(UpdateTile(info.Id));

            // 開放演出
            yield return NewOpenSequence().StartAsCoroutine();

            // タイル全体更新
            UpdateTiles();

            //ステージ画面中戻るタップが有効に戻す
            base.setting.is_back_key = 1;
        }

        /// <summary>
        /// 階段タイプなら階段を利用し、別階に移動する
        /// </summary>
        private IEnumerator TypeStairs(StageTileInfo info)
        {
            //画面を隠す
            ScreenMask.enabled = true;
            // The mask fades to opaque over 0.5 s before the floor switch, so the rebuild is
            // hidden.
            yield return ScreenMask.DOFade(1.0f, 0.5f).onCompleteAsObservable().StartAsCoroutine();

            // 地下に潜るかどうか
            var addFloor = (isDownStage) ? 1 : -1;
            // When isDownStage is true, a stair on floor 2 goes to 3 if IsDownFloor and to 1
            // otherwise; when it is false both directions flip. The next line raises any result
            // below 1 to floor 1.
            var moveFloor = (info.IsDownFloor) ? info.Floor + addFloor : info.Floor - addFloor;

            // ステージを上げ下げする
            yield return SetUpLines(Mathf.Max(moveFloor, 1));
            // Fades the mask out over 0.5 s once the new floor is shown.
            yield return ScreenMask.DOFade(0.0f, 0.5f).onCompleteAsObservable().StartAsCoroutine();

            //画面を見える様にする
            ScreenMask.enabled = false;
        }

        /// <summary>
        /// 宝箱タイプなら宝箱の処理を行う
        /// </summary>
        private IEnumerator TypeTreasure(StageTileInfo info)
        {
            // タッチイベントを止める
            TouchEventKill(true);

            // Stays null if the RPC emits nothing, which the data check below covers.
            GameObject effectObj = null;
            // Holds the first reward from the RPC result; null means nothing was received.
            Datapool.Staticdata.CodexRewardData data = null;

            // On the server result the treasure sound plays and the effect is added to the
            // ScreenManager canvas; only the first reward in the result is kept.
            yield return ObservableJRpc.OpenStageTreasure(info.TreasureData.ID).Do(result =>
            {
                SingletonBase<SePlayer>.Instance.Play(SE_ID_TREASURE);
                effectObj = SingletonBase<ScreenManager>.Instance.canvasObject.Add(treasureOpenEffect, TransformCloneType.KeepOriginal);
            }).Do(result =>
            {
                data = result.FirstOrDefault();
            }).StartAsCoroutine();


            // With no reward the effect is removed and touch is restored before leaving, so the
            // screen does not stay locked.
            if (data == null)
            {
                // The error log names the treasure id that returned no reward.
                CodexUtil.ELog(string.Format("TreasureData is Null [ID] {0}", info.TreasureData.ID));
                if (effectObj != null) effectObj.Destroy();
                TouchEventKill(false);
                yield break;
            }

            // アイテムに使う画像imgのロード
            yield return SpriteLoader.LoadSpriteSheet(data.Tpsheet(), this).StartAsCoroutine();

            // The reward's sprite sheet is loaded just before this, so the effect can show the
            // item image.
            yield return effectObj.GetComponent<StageTreasureOpenEffect>().PlayEffect(data).StartAsCoroutine();

            // The effect object is destroyed as soon as its animation finishes.
            effectObj.Destroy();

            // 経験値などのステータス演出用
            CountUpCoin(data);


            // Plays every queued count-up and then empties setting so nothing plays twice.
            yield return SingletonBase<ScreenManager>
                .Instance
                .UpdateStatusEffect(setting.ToArray())
                .Do(_ => { setting.Clear(); })
                .StartAsCoroutine();

            // タイル変更
            yield return StartCoroutine(UpdateTile(info.Id, 0.5f, true));

            // スポットライトをSEありで強調表示
            yield return NewOpenSequence().StartAsCoroutine();

            // タッチイベントを再び有効にする
            TouchEventKill(false);
        }

        /// <summary>
        /// Sends the server calls for a finished story in a fixed order: a Start letter plays its
        /// start effect and order before ScenarioEnd, while InProgress and Complete notices follow
        /// ScenarioEnd.
        /// </summary>
        private IEnumerator OnEndAdventure(int questId, int otukaiId, int scenarioId, int selectId, QuestIconType iconType)
        {
            // スキップか戻るを2回通ったらタッチボタンを押せなく
            if (selectId == -1)
            {
                // A selection id of -1 sends nothing at all, including ScenarioEnd.
                yield break;
            }

            // A Start letter plays its start effect before the scenario end call.
            if (iconType == QuestIconType.Start)
            {
                // クエスト受注開始エフェクト
                yield return StartCoroutine(QuestStart(questId, otukaiId));
            }
            // adv終了
            yield return ObservableJRpc.ScenarioEnd(scenarioId, selectId).StartAsCoroutine();

            // クエスト進行通知
            if (iconType == QuestIconType.InProgress)
            {
                // Plays the progress notice after the scenario end call.
                yield return StartCoroutine(QuestUpdate(questId, otukaiId));
            }
            if (iconType == QuestIconType.Complete)
            {
                // Plays the completion effect after the scenario end call.
                yield return StartCoroutine(QuestComplete(questId, otukaiId));
            }
            // Pairs with SetScreenTouchEnable(true) in QuestStart, which runs only for Start
            // letters.
            SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(false);

        }

        private IEnumerator QuestStart(int questId, int otukaiId)
        {

            // Reads the letter row from static data.
            Datapool.Staticdata.Otukailist otukai =
                DatapoolFinderEx.findById<Datapool.Staticdata.Otukailist, int>(DATAPOOL.ROOT.Otukailist, otukaiId);

            //クエスト受注
            GameObject parent = SingletonBase<ScreenManager>.Instance.gameObject;
            var quest = DatapoolFinderEx.findById<Datapool.Staticdata.Questlist, int>(DATAPOOL.ROOT.Questlist, questId);

            // Set before the start effect and switched back at the end of OnEndAdventure.
            SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(true);

            GameObject goStart = null;

            // The start prefab is loaded each time a quest starts.
            yield return AssetLoader.loadPrefab("QuestStart").StartAsCoroutine(go => goStart = go);

            // Added under the ScreenManager object, not under this screen.
            QuestStartProduction start = parent.Add(goStart, TransformCloneType.KeepOriginal).GetComponent<QuestStartProduction>();

            // Waits for the start production to finish before any order is sent.
            yield return start.StartProduction(quest, otukaiId).StartAsCoroutine();

            
            // Looks for this quest among the received quests by id.
            QuestReceiveInfo errorQuest = DATAPOOL.ROOT.questReceives.quests.FirstOrDefault(x => x.ID == quest.ID);

            // クエストクリア通知の場合にクエスト受注の要求がいかないようにする
            if (errorQuest != null && errorQuest.ClearOtukaiList().NullOrEmpty()) { yield break; }

            // The quest order is sent unless the quest was found among received quests with an
            // empty or null cleared-letter list.
            yield return ObservableJRpc.QuestOrder(quest.ID).StartAsCoroutine();
        }


        //クエスト進行状況をサーバーに通達
        private IEnumerator QuestUpdate(int questId, int otukaiId)
        {

            // The letter row handed to the progress production.
            Datapool.Staticdata.Otukailist otukai =
                DatapoolFinderEx.findById<Datapool.Staticdata.Otukailist, int>(DATAPOOL.ROOT.Otukailist, otukaiId);

            // Parent of the progress production object.
            GameObject parent = SingletonBase<ScreenManager>.Instance.gameObject;
            // Quest row for the given id.
            var quest = DatapoolFinderEx.findById<Datapool.Staticdata.Questlist, int>(DATAPOOL.ROOT.Questlist, questId);

            GameObject update = null;
            // Loads the progress prefab each time.
            yield return AssetLoader.loadPrefab("QuestUpdate").StartAsCoroutine(go => update = go);

            // Like the start effect, the progress production sits under the ScreenManager object.
            var goprogress = SingletonBase<ScreenManager>
                .Instance
                .gameObject
                .Add(update, TransformCloneType.KeepOriginal);

            // The production component inside the added prefab.
            QuestUpdate progress = goprogress.GetComponent<QuestUpdate>();
            // Waits for the production to finish; no server call is made in this method.
            yield return progress.StartProduction(quest, otukai).StartAsCoroutine();
        }

        //クエスト達成状況をサーバーに通達
        private IEnumerator QuestComplete(int questId, int otukaiId)
        {
            // Parent of the completion production object.
            GameObject parent = SingletonBase<ScreenManager>.Instance.gameObject;
            // Quest row for the given id.
            var quest = DatapoolFinderEx.findById<Datapool.Staticdata.Questlist, int>(DATAPOOL.ROOT.Questlist, questId);

            // Once the prefab loads, a count-up is queued for the first REWARD_POINT reward with
            // item id 1001 in DATAPOOL.ROOT.reward; with none, CountUpCoin counts only battle
            // coins, if any.
            yield return AssetLoader.loadPrefab("Complete")
                .SelectMany(go =>
                {
                    var filter = DATAPOOL.ROOT.reward
                    .ToRewardData()
                     .Where(x => x.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_POINT && x.rewardData.ItemId() == 1001);

                    CountUpCoin(filter.FirstOrDefault());

                    // The completion production sits under the ScreenManager object and is given
                    // the quest and its rewards.
                    Complete complete = parent.Add(go, TransformCloneType.KeepOriginal).GetComponent<Complete>();
                    return complete.StartProduction(quest, DATAPOOL.ROOT.reward);
                })
                .StartAsCoroutine();

            // Queued after the completion effect, so the coin count-up comes before experience in
            // setting.
            CountUpFame();

            // クエストの達成状況アニメーション選択
            if (!setting.NullOrEmpty())
            {
                //ステータス上昇開始
                // クエスト終了後にゲームセンターログインメニューが重なるのを防ぐ
                yield return ShowUI()
                    .SelectMany(_ => SingletonBase<ScreenManager>
                    .Instance
                    .UpdateStatusEffect(setting.ToArray()))
                    .Do(_ => { setting.Clear(); })
                    .StartAsCoroutine();
            }
            // ランクアップ演出
            yield return this.RankUpEffect().StartAsCoroutine();
        }

        /// <summary>
        /// Runs the checks in order and stops at the first that fails: event ended, ticket, clear
        /// limit, guardian count, gear count, then item limits. Dialog checks emit false, the three
        /// ownership checks emit whatever their dialog buttons return, and passing every check
        /// emits true.
        /// </summary>
        private IObservable<bool> StageStartCheck(Datapool.Staticdata.Stagelist sdStage)
        {
            // Current server time from user data.
            var nowTime = DATAPOOL.ROOT.userdata.ap.nowtime;
            // Remaining time until the event end set in DrawEventContants.
            var timeSpan = TimeUtils.GetRemainingTime(nowTime, eventEndDate);

            // Blocks only event areas with a time id whose end has passed, for example 0 seconds
            // left.
            if(areaData.tm_id != 0 && isEvent && timeSpan.TotalSeconds <= 0)
            {
                // Loads the common dialog text for an ended event.
                var dialoglist = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, (int)CONSTPARAM.Dialog_text.ENUM_ID.BATTLE_ERROR_4);
                // Emits false once the player dismisses the dialog, after closing it.
                return  ObservableDialog.Create(dialoglist)
                    .Do(_ => SingletonBase<ScreenManager>.Instance.CloseDialog(false))
                    .Select(_ => false);
            }

            // A ticket value of 0 means the stage needs no ticket.
            if (sdStage.ticket != 0)
            {
                // Ticket master data for the stage's ticket.
                Datapool.Staticdata.Ticket  sdTicket = DatapoolFinderEx.findById<Datapool.Staticdata.Ticket, int>(DATAPOOL.ROOT.Ticket, sdStage.ticket);
                // A ticket id with no master row fails with only an error log and no dialog.
                if (sdTicket == null)
                {
                    // The error log names the stage id.
                    CodexUtil.ELog("チケット指定が間違っています StageId:" + sdStage.ID);
                    // Emits false without showing any dialog.
                    return Observable.Return(false);
                }
                // The player's ticket row for that id, if any.
                item_ticket_t ticket = DATAPOOL.ROOT.item_ticket.Where(x => x.id == sdTicket.ID).FirstOrDefault();
                // Owning no row and owning zero tickets are treated the same.
                if (ticket == null || ticket.num == 0)
                {
                    // Loads the common dialog text for a missing ticket.
                    var dialoglist = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, (int)CONSTPARAM.Dialog_text.ENUM_ID.BATTLE_ERROR_3);
                    // Emits false once the dialog is dismissed.
                    return ObservableDialog.Create(dialoglist)
                              .Do(_ =>SingletonBase<ScreenManager>.Instance.CloseDialog(false))
                              .Select(_ => false);
                }
            }

            // The player's record for this stage.
            var stage = StageUtil.GetStage_t(sdStage);
            // A limit of 0 means unlimited; with limit 3 and 3 clears the stage is blocked.
            if (stage != null && sdStage.clear_limit_num != 0 && sdStage.clear_limit_num <= stage.clr_num)
            {
                // Loads the common dialog text for a reached clear limit.
                var dialoglist = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, (int)CONSTPARAM.Dialog_text.ENUM_ID.BATTLE_ERROR_2);
                // Emits false once the dialog is dismissed.
                return ObservableDialog.Create(dialoglist)
                          .Do(_ => SingletonBase<ScreenManager>.Instance.CloseDialog(false))
                          .Select(_ => false);
            }

            //守護獣の所持上限判定
            if (UserData.GuardianMax() < DatapoolExtensionForPlayerGuardian.HaveGuardians(DATAPOOL.ROOT).Count)
            {
                // The comparison is strict, so owning exactly the maximum passes; the dialog's
                // button result becomes the check result.
                return SingletonBase<ScreenManager>.Instance.ShowDialog("NewLayoutDialog")
                    .Select(go => go.GetComponent<NewLayoutDialog>())
                    .SelectMany(dialog =>
                {
                    // The type is set on the dialog before its buttons are read.
                    dialog.type = NewLayoutDialog.NL_DIALOG_TYPE.GUARDIAN_SHORTAGE;
                    return dialog.OnClickButtons();
                });
            }

            //装備保有数判定
            if (UserData.GearMax() < GearExtentions.HaveGears(DATAPOOL.ROOT).Count)
            {
                // Same flow as the guardian check for gear: only owning more than the maximum
                // shows the dialog.
                return SingletonBase<ScreenManager>.Instance.ShowDialog("NewLayoutDialog").Select(go => go.GetComponent<NewLayoutDialog>())
                    .SelectMany(dialog =>
                {
                    // Marks the dialog as the gear case.
                    dialog.type = NewLayoutDialog.NL_DIALOG_TYPE.GEAR_SHORTAGE;
                    return dialog.OnClickButtons();
                });
            }

            // アイテム所持数が上限を超える場合、フロー中断
            if (!ItemExcessCheck())
            {
                // The item-limit dialog result is returned the same way.
                return SingletonBase<ScreenManager>.Instance.ShowDialog("NewLayoutDialog").Select(go => go.GetComponent<NewLayoutDialog>())
                    .SelectMany(dialog =>
                {
                    // Marks the dialog as the item case.
                    dialog.type = NewLayoutDialog.NL_DIALOG_TYPE.ITEM_SHORTAGE;
                    return dialog.OnClickButtons();
                });
            }

            // Every check passed.
            return Observable.Return(true);
        }

        /// <summary>
        /// Fails with a dialog in two cases. Overflow stamina above the maximum counts toward
        /// capacity, so max 100 and current 120 give 120; a cost over that capacity can never be
        /// paid, while a cost within it but over current stamina shows the shortage dialog.
        /// </summary>
        private IObservable<bool> StaminaCheck(int stamina)
        {
            // Logs the checked cost.
            CodexUtil.DLog(string.Format("StaminaCheck::[stamina]{0}", stamina));

            // 現在の所持のスタミナ + オーバーしたスタミナの合計がステージ開始のスタミナを下回っていないか
            var overStamina = SingletonBase<StaminaManager>.Instance.CurrentStamina.Value - SingletonBase<StaminaManager>.Instance.MaxStamina.Value;
            // Below the maximum the overflow is 0, so capacity is just the maximum.
            overStamina = (overStamina >= 0) ? overStamina : 0;

            // 上限をオーバーしてるとスタミナ回復
            if (SingletonBase<StaminaManager>.Instance.MaxStamina.Value + overStamina < stamina)
            {
                // Logs the maximum, overflow, capacity and cost.
                CodexUtil.DLog(string.Format("StaminaCheck::[Maxstamina]{0}, [overStamina]{1}, [sumStamina]{2}, [useStamina]{3}",
                    SingletonBase<StaminaManager>.Instance.MaxStamina.Value, overStamina,
                    SingletonBase<StaminaManager>.Instance.MaxStamina.Value + overStamina, stamina));
                // With max 100 and current 80, a cost of 110 lands here.
                var dialoglist = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, (int)CONSTPARAM.Dialog_text.ENUM_ID.BATTLE_ERROR_0);
                // Emits false after the dialog closes and the UI is shown again.
                return ObservableDialog.Create(dialoglist)
                        .Do(_ => SingletonBase<ScreenManager>.Instance.CloseDialog(false))
                        .Do(_ => ShowUI())
                        .Select(_ => false);
            }
            else if (SingletonBase<StaminaManager>.Instance.CurrentStamina.Value < stamina) //スタミナが足りず消費できない場合
            {
                // With max 100 and current 80, a cost of 90 lands here; false is emitted when the
                // dialog is shown, not when it is closed.
                return SingletonBase<ScreenManager>.Instance.ShowDialog(resStaminaResDialog)
                        .Do(_ => ShowUI())
                        .Select(_ => false);
            }

            // Enough stamina for the cost.
            return Observable.Return(true);
        }

        /// <summary>
        /// ステージ開始時のアイテム上限値チェック
        /// 魔玉、守護獣オーブ、チケット、フレンドポイントが上限に近い場合、falseを返す
        /// </summary>
        /// <returns>The excess check.</returns>
        private bool ItemExcessCheck()
        {
            //魔玉判定
            List<bool> isOverItemStone = DATAPOOL.ROOT.item_stone
                    .Where(s => s.num > 0)
                    .Select(s => new ItemStoneInfo(s))
                    .Select(item => item.Num > FP_EXCESS_NUM - ITEM_EXCESS_NUM - 1)
                    .ToList();

            //守護獣判定
            List<bool> isOverItemGuardinOrb = DATAPOOL.ROOT.item_guardian
                    .Where(t => t.num > 0)
                    .Select(t => new GuardianOrbInfo(t))
                    .Select(gd => gd.num > FP_EXCESS_NUM - ITEM_EXCESS_NUM - 1)
                    .ToList();

            //クエストチケット判定
            List<bool> isOverItemTicket = DATAPOOL.ROOT.item_ticket
                   .Select(t => t.num > FP_EXCESS_NUM - ITEM_EXCESS_NUM - 1)
                   .ToList();

            // Friend points block the start only when above 998999.
            bool isOverFriendPoint = UserData.FriendPoint() > 998999;

            // An empty list yields false, so a category with no entries never blocks; stones and
            // guardian orbs count only entries with num above 0, while every ticket entry is
            // checked.
            bool stoneResult = !isOverItemStone.NullOrEmpty() ? isOverItemStone.Any(b => b) : false;

            // The same test applies to guardian orbs.
            bool guardianResult = !isOverItemGuardinOrb.NullOrEmpty() ? isOverItemGuardinOrb.Any(b => b) : false;

            // The same test applies to tickets.
            bool ticketResult = !isOverItemTicket.NullOrEmpty() ? isOverItemTicket.Any(b => b) : false;

            // True means no category is at its limit and the stage may start.
            return !stoneResult && !guardianResult && !ticketResult && !isOverFriendPoint;
        }

        /// <summary>
        /// イベントデータの描画
        /// </summary>
        private void DrawEventContants()
        {//生成時にイベントによるステージだった場合はタイトルにイベントマークをつける

            // Current server time from user data.
            var nowTime = DATAPOOL.ROOT.userdata.ap.nowtime;
            var tmid = areaData.tm_id;
            var cnt = 0;
            Datapool.Staticdata.Timemanagement beginTM = null;

            // Any nonzero is_event marks the area as an event area.
            isEvent = (areaData.is_event == 0) ? false : true;

            //通常ステージは挑戦可能時間の文字列を出さない
            if (isEvent && tmid != 0)
            {
                // CheckEvent returns an index into tm_end for the current window, or -1 when none
                // is active, and then eventEndDate is not changed.
                beginTM = DatapoolFinderEx.findById<Datapool.Staticdata.Timemanagement, int>(DATAPOOL.ROOT.Timemanagement, tmid);
                cnt = TimeUtils.CheckEvent(beginTM);

                if (cnt != -1)
                {
                    // The end of the active event window.
                    eventEndDate = beginTM.tm_end[cnt];
                }
            }
            else//通常ステージ
            {
                // Areas without an event time id, including event areas whose tm_id is 0, hide the
                // countdown row and skip the event text in UpdateEventTime.
                At.transform.parent.gameObject.SetActive(false);
                isEndlessEvent = true;
            }

            // Starts at 0 and is filled from the area's rates below.
            int drop_rate = 0;//ボーナス倍率

            //優先度判定処理

            //ドロップアイテム時間(今の仕様)がなく、経験値ドロップ時間が存在したら、
            //開催期間文字列は経験値時間を参照する
            tmid = (areaData.sta_tm_id == 0) ? tmid : areaData.sta_tm_id;
            // Priority for the boost window: drop time over stamina time over the event time. With
            // event 5, stamina 7 and drop 9 it uses 9; with drop 0 it uses 7; with both 0 it stays
            // 5.
            drop_rate = areaData.sta_rate;

            //アイテムドロップ時間があったら、開催期間文字列はアイテム時間を参照する
            if (areaData.drop_tm_id != 0)
            {
                // A drop window takes over both the time id and the rate.
                tmid = areaData.drop_tm_id;
                drop_rate = areaData.drop_rate;
            }

            if (tmid != 0)
            {
                // Time management row for the chosen window.
                beginTM = DatapoolFinderEx.findById<Datapool.Staticdata.Timemanagement, int>(DATAPOOL.ROOT.Timemanagement, tmid);
            }

            // Stays null when no time id was chosen, and boostEndDate then stays unchanged.
            if (beginTM != null)
            {
                cnt = TimeUtils.CheckEvent(beginTM);

                if (cnt != -1)
                {
                    // The end of the active boost window.
                    boostEndDate = beginTM.tm_end[cnt];
                }
            }


            // Writes the countdown text once; nothing in this screen repeats it.
            UpdateEventTime();
        }


        private void UpdateEventTime()
        {
            // Current server time from user data.
            var nowTime = DATAPOOL.ROOT.userdata.ap.nowtime;
            // Time left until the event end.
            var timeSpan = TimeUtils.GetRemainingTime(nowTime, eventEndDate);

            // The event countdown is drawn only for areas with an event window.
            if (!isEndlessEvent) ConvertText(timeSpan, true);

            // Time left until the boost end.
            timeSpan = TimeUtils.GetRemainingTime(nowTime, boostEndDate);
            // The boost countdown is passed without the event flag.
            ConvertText(timeSpan);
        }

        /// <summary>
        /// Changes TimeLeft only when isEventText is true. One day or more uses the day text; 5 h 7
        /// m gives "05:07"; 0 h 30 m gives MAP_AREA_A_10; an ended time such as -10 m has Hours 0
        /// and Minutes -10, which gives MAP_AREA_A_11.
        /// </summary>
        private void ConvertText(TimeSpan remainingTime, bool isEventText = false)
        {
            if (isEventText)
            {
                if (remainingTime.Days > 0)
                {
                    // Remaining days in localized text.
                    TimeLeft.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_18, remainingTime.Days);
                }
                else if (remainingTime.Hours < 24 && remainingTime.Hours > 0)
                {
                    // Hours and minutes, two digits each.
                    TimeLeft.text = string.Format("{0:D2}:{1:D2}", remainingTime.Hours, remainingTime.Minutes);
                }
                // 0時の場合
                else if (remainingTime.Hours <= 0 && remainingTime.Minutes >= 0)
                {
                    // Under an hour left.
                    TimeLeft.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_10);
                }
                // 0分の場合
                else if (remainingTime.Hours <= 0 && remainingTime.Minutes <= 0)
                {
                    // The time has run out.
                    TimeLeft.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_11);
                }
            }
        }

        /// <summary>
        /// The fade tween starts as soon as ShowUI is called, and input is on at once; the returned
        /// observable completes when both the fade and the ScreenManager show animation finish.
        /// </summary>
        public IObservable<Unit> ShowUI()
        {
            // Tween to full opacity over the shared screen animation time.
            IObservable<Unit> unit = cGroup.DOFade(1f, ScreenManager.ScreenShowAnimationTime).onCompleteAsObservable().AsUnitObservable();
            // Input returns at once, before the fade ends.
            cGroup.interactable = true;

            // Waits for both the ScreenManager animation and the fade.
            return Observable.WhenAll(
                    SingletonBase<ScreenManager>.Instance.ADVShowUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type.FADE),  unit);
        }

        /// <summary>
        /// Input is blocked at once, so taps are ignored while the UI fades out.
        /// </summary>
        public IObservable<Unit> HideUI()
        {
            // Tween to zero opacity over the same time.
            IObservable<Unit> unit = cGroup.DOFade(0f, ScreenManager.ScreenShowAnimationTime).onCompleteAsObservable().AsUnitObservable();
            // Input stops before the fade starts.
            cGroup.interactable = false;

            // Waits for both the hide animation and the fade.
            return Observable.WhenAll(
                    SingletonBase<ScreenManager>.Instance.ADVHideUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type.FADE), unit);
        }

        /// <summary>
        /// 全てのステージの更新
        /// </summary>
        private void UpdateTiles()
        {
            // Refreshes only the visible floor; other floors keep their state until they are
            // rebuilt.
            var activeLayer = ContainerList.Find(go => go.activeSelf);
            if (activeLayer == null) return;

            // The StageMap on the visible floor.
            var map = activeLayer.GetComponent<StageMap>();
            if (map == null) return;

            // Every button tile from every line on that floor.
            var tiles = map.childrenButton.SelectMany(line => line.TileInstances).ToArray();
            if (tiles == null) return;

            // Tiles with no area data are skipped; the rest are set up again with the current
            // stair direction.
            tiles.Where(tile => tile.Info.areaData != null)
                  .ForEach(tile => tile.SetUpTile(tile.Info, isDownStage));
        }

        /// <summary>
        /// 指定のステージのクリア状況を更新する
        /// </summary>
        private IEnumerator UpdateTile(int tileId, float duration = 0.5f, bool getReward = false)
        {
            // Logs the tile id.
            CodexUtil.DLog("UpdateTile Start [tileId]" + tileId);

            // The tile is searched only on the visible floor.
            var activeLayer = ContainerList.Find(go => go.activeSelf);
            if (activeLayer == null)
            {
                // Leaves quietly when no floor is active.
                CodexUtil.DLog("activeLayer is Null" + "[tileId]" + tileId);
                yield break;
            }

            // The StageMap on that floor.
            var stagemap = activeLayer.GetComponent<StageMap>();
            if (stagemap == null)
            {
                // Leaves quietly when the floor has no StageMap.
                CodexUtil.DLog("stagemap is Null" + "[tileId]" + tileId);
                yield break;
            }

            // Button tiles are searched before road tiles; a road match skips the scroll.
            var buttonTiles = stagemap.childrenButton.SelectMany(line => line.TileInstances).ToArray();
            // Road tiles are searched when no button tile has the id.
            var roadTiles = stagemap.childrenRoad.SelectMany(line => line.TileInstances).ToArray();
            if (buttonTiles == null)
            {
                // Leaves with a debug log.
                CodexUtil.DLog("tiles is Null" + "[tileId]" + tileId);
                yield break;
            }

            // Matches by tile id.
            var target = buttonTiles.FirstOrDefault(x => x.Info.Id == tileId);
            // Set to true below only when the id matches a road tile.
            var isRoad = false;

            if (target == null)
            {
                // Road tiles are the second place searched.
                target = roadTiles.FirstOrDefault(x => x.Info.Id == tileId);
                // A road target skips the map scroll.
                isRoad = true;
                if (target == null)
                {
                    // An unknown id ends the update with a debug log.
                    CodexUtil.DLog("target is Null" + "[tileId]" + tileId);
                    yield break;
                }
            }

            if (!isRoad)
            {
                // The map scrolls to a button tile over duration seconds before its state changes.
                yield return StartCoroutine(stagemap.PositionUpdate(target, duration));
            }

            // 同じ階層のステージの状態を更新する
            yield return StartCoroutine(target.UpdateTile(getReward));
        }

        //プレイしたステージが見えるようにマップをスクロールさせる処理
        private IEnumerator SetCamera()
        {
            // Scrolls the visible floor at once to the type 1 tile whose stage id is the last
            // played stage.
            var activeLayer = ContainerList.Find(go => go.activeSelf);
            // The StageMap on the active floor.
            var stagemap = activeLayer.GetComponent<StageMap>();

            if (activeLayer == null) yield break;
            // Every button tile on the floor.
            var buttonTiles = stagemap.childrenButton.SelectMany(line => line.TileInstances).ToArray();
            if (buttonTiles == null) yield break;

            // Only tiles with type 1 are matched against the last played stage id.
            var target = buttonTiles.Where(x => x.Info.Type == 1).FirstOrDefault(x => x.Info.StageData.id == UserData.LastPlayedStageId);

            if (target == null)
            {
                // The last played stage is not on this floor, so the map stays where it is.
                CodexUtil.DLog(string.Format("最後にプレイしたステージはこのエリアには存在しません"));
                yield break;
            }

            // A duration of 0 jumps to the target with no tween.
            yield return StartCoroutine(stagemap.PositionUpdate(target, 0.0f));
        }

        /// <summary>
        /// レベルアップドラマ
        /// </summary>
        private IObservable<Unit> RankUpEffect()
        {
            // No change record means there is nothing to show.
            if (DATAPOOL.ROOT.userdata_changes == null) { return Observable.ReturnUnit(); }

            //遷移前のランク取得
            var newRank = DATAPOOL.ROOT.userdata_changes[1].rank - DATAPOOL.ROOT.userdata_changes[0].rank;

            // rankUPしてなかったら処理を返す
            if (newRank > 0) {
                // Rank gain is element 1 minus element 0; only a gain above 0 loads the effect,
                // and the record is cleared only when the observable is subscribed.
                return AssetLoader.loadPrefab("RankUpEffect")
                .SelectMany(prefab =>
                {
                    if (prefab == null)
                    {
                        // Without the prefab the effect is skipped, but the Do below still turns
                        // touch back on.
                        CodexUtil.ELog(string.Format("RankUpEffect LoadError"));
                        return Observable.ReturnUnit();
                    }

                    // タッチイベントを止める
                    TouchEventKill(true);

                    // Added under this screen.
                    RankUpEffect rUpEffect = gameObject.Add(prefab, TransformCloneType.KeepOriginal).GetComponent<RankUpEffect>();
                    // The effect is given the new rank and the old one.
                    rUpEffect.SetNewRank(DATAPOOL.ROOT.userdata_changes[1].rank, DATAPOOL.ROOT.userdata_changes[0].rank);

					// ランクアップ演出終わったらNULLにする（アイテムガチャ画面の演出最初に再度、演出だすことになる為）
					DATAPOOL.ROOT.userdata_changes = null;
                    // Clearing both here means CountUpFame and this method find nothing to replay.
                    beforeUser_t = null;

                    // Completes when the rank-up animation ends.
                    return rUpEffect.animationEndAsync();
                }
                ).Do(_ =>
                {
                    // タッチイベントを再び有効にする
                    TouchEventKill(false);

                });
            }

            // With no rank gain the record is consumed at once.
            DATAPOOL.ROOT.userdata_changes = null;
            // The before state is cleared with it.
            beforeUser_t = null;
            // Completes at once.
            return Observable.ReturnUnit();
        }

        /// <summary>
        /// 背景のImageをセットする
        /// </summary>
        public void SetBgImage(Image img)
        {
            //ステータス設定テーブルから取ってくる。
            var bgSprite = (DATAPOOL.ROOT.userdata.period_time != 0) ? areaData.bg_night : areaData.background;

            // Logs which background name was chosen.
            CodexUtil.DLog(bgSprite);

            // A nonzero period_time picks the night image; the image turns on only once the sprite
            // has loaded.
            AssetLoader.loadSprite(bgSprite)
                .Subscribe(result =>
                {
                    // Sets the loaded sprite on the image.
                    img.sprite = result;
                    // The image is shown only after a sprite is set.
                    img.enabled = true;
                }).AddTo(gameObject);
        }

        /// <summary>
        /// 最後にプレイしたステージのフロアを返す
        /// </summary>
        private int LastPlayFloor()
        {
            //「最後にプレイしたフロアからスタート」仕様の為、歯抜け部分は元座標の次階を参照しています
            var data = divideTileList
                .SelectMany(d => d.Value.Select(info => info))
                .Where(x => x.Type == (int)STAGE_BOARD_TYPE.STAGE)
                .Where(x => x.StageData.id == UserData.LastPlayedStageId)
                .FirstOrDefault();

            // 取得できなかったら1F
            if (data == null) return 1;

            // The first STAGE tile on any floor that matches the last played stage gives the
            // floor; if none matches, 1 is returned.
            return data.Floor;

        }

        /// <summary>
        /// エリア情報取得
        /// </summary>
        private void GetArea_t()
        {
            // No area data means no lookup and areaT is left as it is.
            if (areaData == null)
            {
                // Logs an error.
                CodexUtil.ELog("areaData is Null");
                return;
            }

            // The player's map entry for this area's map id.
            var map_t = DATAPOOL.ROOT.map.FirstOrDefault(x => x.map_id == areaData.map_id);
            if (map_t == null)
            {
                // Leaves with a debug log.
                CodexUtil.DLog("map_t is Null");
                return;
            }

            // This area's entry inside that map.
            areaT = map_t.area.FirstOrDefault(x => x.id == areaData.ID);
            if (areaT == null)
            {
                // Leaves with a debug log.
                CodexUtil.DLog("area_t is Null");
                return;
            }

            // Logs the area id with its new and open tile results.
            CodexUtil.DLog(areaT.id + " new:" + areaT.tid_new.ToResult() + " open:" + areaT.tid_open.ToResult());
        }

        /// <summary>
        /// SrPlayer.Preloadによるエフェクト音の事前ロード処理
        /// </summary>
        private IObservable<Unit> PreloadEffectSE()
        {
            // Both sound effects this screen plays.
            int[] seIds = {
                SE_ID_TREASURE,
                SE_ID_NEW_STAGE
            };

            // One load request per id.
            IEnumerable<IObservable<Unit>> observableList = seIds
                .Select(seId => SingletonBase<SePlayer>.Instance.LoadAsync(seId));

            // Completes when every load has finished.
            return Observable.WhenAll(observableList);
        }

        /// <summary>
        /// 開始演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckEvent()
        {
            // The review prompt, if pending, is shown before touch is locked.
            yield return StartCoroutine(OpenPromoDialog());

            TouchEventKill(true);

            //そこでstage_updateid＝クエスト設計者側で自由に設定できるイベントフラグ
            //ここで定義した値によって、処理を分岐するのが目的。
            var otukai = DatapoolFinderEx.findById<Datapool.Staticdata.Otukailist, int>(DATAPOOL.ROOT.Otukailist, TemporarilySaved.stage_updateid);

            //stage_updateidにお便りのid、queststageにtableのクエストidが入っている場合にif文を通り、
            //QuestUpdate()を呼び出し、クエスト進行状況が更新されるタイミングを作る処理
            if (otukai != null)
            {
                // A letter with no story plays only the progress notice; one with a story runs the
                // full story and server flow.
                if (otukai.adv_id == 0)
                {
                    // Only the progress production runs.
                    yield return StartCoroutine(QuestUpdate(TemporarilySaved.stage_updatequestid, TemporarilySaved.stage_updateid));
                }
                else
                {
                    // 扉を開ける前に画面のUIを非表示にする
                    yield return HideUI().StartAsCoroutine();

                    // Id of the letter's story.
                    int advId = otukai.adv_id;

                    // In the tutorial the clear mask is set before the story starts.
                    if(SingletonBase<TutorialController>.Instance.isTutorial())
                    {
                        SingletonBase<TutorialController>.Instance.SetClearMask();
                    }

                    // Starts the letter's story.
                    SingletonBase<ADVController>.Instance.ADVStart(advId);

                    // Both stay -1 if the end event gives no values, and OnEndAdventure then sends
                    // nothing.
                    int scenarioId = -1;
                    int selectId = -1;

                    // ADV終了
                    yield return SingletonBase<ADVController>.Instance
                        .ADVEndEventAsObservable()
                        .FirstOrDefault()
                        .StartAsCoroutine(result =>
                        {
                            // Element 0 of the result is the scenario id and element 1 the
                            // selection id.
                            scenarioId = result[0];
                            selectId = result[1];
                        });

                    // サーバー更新通知
                    yield return Observable.FromCoroutine(() =>
                        OnEndAdventure(TemporarilySaved.stage_updatequestid, TemporarilySaved.stage_updateid, scenarioId, selectId, otukai.ProgressType()))
                        .StartAsCoroutine();
                }

                // Both ids reset to -1, so the pending step runs only once.
                TemporarilySaved.stage_updatequestid = -1;
                // The letter id is reset the same way.
                TemporarilySaved.stage_updateid = -1;

                // タイルを更新
                UpdateTiles();
            }

            //経験値が上昇したのをアニメーションで表現
            CountUpFame();
            //コインが上昇したのをアニメーションで表現
            CountUpCoin();
            // ステータスアップ演出
            yield return ShowUI()
                .SelectMany(_ => SingletonBase<ScreenManager>
                .Instance
                .UpdateStatusEffect(setting.ToArray()))
                .Do(_ => { setting.Clear();})
                .StartAsCoroutine();

            // スポットライトをSEありで強調表示
            yield return NewOpenSequence().StartAsCoroutine();

            // Plays after the status count-ups, so the rank-up appears last.
            yield return this.RankUpEffect().StartAsCoroutine();

            // タッチイベントを再び有効にする
            TouchEventKill(false);

            //必要かわかりませんが、一応クリアマスクのhideUIがあるのでここ以外では使用しないようにしておく
            yield return ShowUI().StartAsCoroutine();
        }

        /// <summary>
        /// クエストの戻るボタン処理
        /// backを通った後にhomeに遷移できる選択肢、挑戦を選んだ場合にenableをtrueにしています
        /// </summary>
        public override void onBackPressed()
        {
            // Leaving an event area sets home_option_id to 1 before the base back handling.
            if (isEvent)
            {
                // Same flag as in OnBackKeyPressed.
                TemporarilySaved.home_option_id = 1;
            }
            // The base screen then handles the back action.
            base.onBackPressed();
        }



        /// <summary>
        /// The hardware back key follows the same rule as the back button.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            // Only event areas set the flag.
            if (isEvent)
            {
                // Same value as in onBackPressed.
                TemporarilySaved.home_option_id = 1;
            }
            // The base screen then handles the back key.
            base.OnBackKeyPressed();
        }

        /// <summary>
        /// コインを増減させる
        /// </summary>
        /// <param name="data">Reward data.</param>
        private void CountUpCoin(Datapool.Staticdata.CodexRewardData data = null)
        {
            // Becomes true if any coin source below adds an amount.
            var isGet      = false;

            // Sum of the coin gains from both sources.
            var total = 0;

            // バトル中に取ったコイン
            if (TemporarilySaved.battleResultGetCoin != 0)
            {
                // Battle coins are being counted.
                isGet = true;
                // Battle coins are added to the total.
                total += TemporarilySaved.battleResultGetCoin;

                // 前に取った値を除去
                TemporarilySaved.battleResultGetCoin = 0;

            }
            
            // 箱で取ったコイン
            if(data != null && data.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_POINT && data.rewardData.ItemId() == 1001)
            {
                // The box reward is being counted.
                isGet = true;
                // With 50 battle coins, a box reward of 30 and a coin total of 1000, total is 80
                // and the count-up runs from 920 to 1000.
                total += data.Num;
            }
            
            // 取得していたら加算
            if (isGet)
            {
                // The start value assumes UserData.Coin() already includes the gains.
                setting.Add(new CountUpSetting(UserData.Coin() - total, UserData.Coin(), STATUS_UPDATE_EFFECT.COIN, 0, 0));    
            }
            
        }

        /// <summary>
        /// stage終了後アニメーション用に値を取っておく
        /// </summary>
        private void CountUpFame()
        {
            // Needs both the change record and the before state; RankUpEffect clears them, so this
            // adds nothing after a rank-up has played.
            if (DATAPOOL.ROOT.userdata_changes != null && beforeUser_t != null)
            {
                //経験値が上昇しているかどうか
                var rate = (DATAPOOL.ROOT.userdata_changes[1].exp != beforeUser_t.exp) ? STATUS_UPDATE_EFFECT.EXP : STATUS_UPDATE_EFFECT.NONE;

                // Added even when experience is unchanged, then with effect NONE, and it carries
                // the old and new ranks.
                var updateSetting = new CountUpSetting(beforeUser_t.exp, DATAPOOL.ROOT.userdata_changes[1].exp,
                    rate, beforeUser_t.rank, DATAPOOL.ROOT.userdata_changes[1].rank);
                // Queued for the next UpdateStatusEffect call.
                setting.Add(updateSetting);
            }
        }

        IEnumerator OpenPromoDialog()
        {
            // The flag is cleared before the dialog opens, so the prompt appears at most once per
            // setting of the flag.
            if(!TemporarilySaved.isPlayPromo) yield break;
            TemporarilySaved.isPlayPromo = false;

            // The current app version name.
            var appVersionName = ApplicationVersion.GetAppVersionName();

            // Set by the show callback.
            GameObject reviewPromoDialog = null;
            // Stays false unless the dialog returns true.
            bool buttonResult = false;

            // Waits until the dialog object exists.
            yield return SingletonBase<ScreenManager>.Instance.ShowDialog("ReviewPromoDialog", "review_0001").StartAsCoroutine(result => reviewPromoDialog = result);

            // The review dialog component.
            var dialog = reviewPromoDialog.GetComponent<ReviewPromoDialog>();

            // Waits for the player's choice.
            yield return dialog.OnClickButtonsAsObservable().StartAsCoroutine(result => buttonResult = result);

            // The version is saved whatever the player chooses.
            PlayerPrefsData.AppReviewVersion = appVersionName;

            if (buttonResult){
                // Only a true button result opens the review URL.
                Application.OpenURL(DatapoolApi.GOOGLE_PLAY_REVIEW_URL);
            }
        }

        /// <summary>
        /// Drops the sprite and prefab references and destroys every floor clone before the base
        /// cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            // Drops the background sprite.
            BG.sprite = null;

            // Drops the dialog and effect prefabs.
            resPlayStyleDialog = null;
            resStaminaResDialog = null;
            treasureOpenEffect = null;
            stageOpenEffect = null;
            // Drops the tile map prefab.
            resTileMap = null;

            foreach (GameObject go in ContainerList)
            {
                // Destroys each floor clone made in CreateMap.
                UnityEngine.GameObject.Destroy(go);
            }
            // Empties the list so it holds no destroyed objects.
            ContainerList.Clear();

            // The base screen cleanup runs last.
            base.OnDestroy();
        }
    }
}
