/*
 * Runs the map screen. Before the screen is shown it fetches map clear and quest data from the
 * server and loads sprite sheets, BGM and banners. It then has the image loader draw the map with
 * its areas and treasures, places the camera and works out the smallest zoom. Once initialized it
 * wires the buttons to other screens and, after the discovery effect, runs CheckEvent, which waits
 * until HideUi has shown the UI and then plays any pending kick dialog, adventure, quest effect
 * and rank-up in turn. HideUi fades the UI canvas groups and toggles the buttons, while the flags
 * isDiscovery, caneventcheck and isAdventurePlay coordinate these coroutines. Each frame, Update
 * reads touches to pinch-zoom the map between MAP_SCALE_MIN and 1.0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Codex.CountUp;
using DG.Tweening;
using Codex.Quest;
using System;
using Codex;
using UnityEngine.UI;
using Datapool.Staticdata;
using Datapool;
using UniRx;
using UnityEngine.ScreenManagement;
using Pelravo.AsyncAwaitUtil;
using Unity.Linq;

namespace Codex
{
    /// <summary>
    /// BeforeInitializeScreen hands this instance to imgResourceLoader as its MapScreenInterface,
    /// so the loader can call back into this screen.
    /// </summary>
    public class MapScreen : ScreenBase, IMapScreen
    {
        /// <summary>
        /// Starting zoom, and the zoom floor until BeforeInitializeScreen replaces MAP_SCALE_MIN
        /// with the fit-to-viewport value.
        /// </summary>
        const float MAP_SCALE_DEFAULT = 1.0f;
        const float MAP_SCALE_SPEED = 0.01f;
        /// <summary>
        /// Seconds that must pass with no touch at all after a pinch before mapScroll is enabled
        /// again; PinchGesture counts it down.
        /// </summary>
        const float PINCH_WAIT_TIME = 0.1f;

        /// <summary>
        /// Map id that GetCurrentTreasures skips when it picks a clear record from
        /// DATAPOOL.ROOT.map.
        /// </summary>
        const int TUTORIAL_MAP = 9999;

        #region serialize
        /// <summary>
        /// Draws the map, areas, treasures and icons and owns the camera position and scale; its
        /// IconBaseCanvas and TrackingGroup canvas groups are faded by HideUi.
        /// </summary>
        [SerializeField]
        MapImageResourceLoader imgResourceLoader;

        [SerializeField]
        Button swtichDayAndNightBtn;

        [SerializeField]
        QuestInfoViewManager questInfoView;
        /// <summary>
        /// Canvas group of this screen's own UI; HideUi fades it and SlideShowAnimationAsync slides
        /// and fades it in.
        /// </summary>
        [SerializeField]
        CanvasGroup canvasGroopUis;
        [SerializeField]
        UnityEngine.UI.Text MapNameText;

        /// <summary>
        /// Stays active from InitializeScreen until CheckEvent finishes, except while an adventure
        /// scenario plays.
        /// </summary>
        [SerializeField]
        GameObject screenmask;

        /// <summary>
        /// ShowBgMask dims it to half-transparent black when another screen is pushed on top;
        /// HideBgMask fades it out and HideUi deactivates it once showing the UI completes.
        /// </summary>
        [SerializeField]
        GameObject bgmask;

        [SerializeField]
        BannerScroller BannerContents;

        /// <summary>
        /// All four badges are switched off in BeforeInitializeScreen; only WorldMapButtonBadge is
        /// turned on again, by UpdateWorldMapEventBadgeVisible.
        /// </summary>
        [SerializeField]
        Button WorldMapButton;
        [SerializeField]
        Image WorldMapButtonBadge;
        [SerializeField]
        Button EventButton;
        [SerializeField]
        Image EventButtonBadge;
        [SerializeField]
        Button JoinMultiButton;
        [SerializeField]
        Image JoinMultiButtonBadge;
        [SerializeField]
        Button QuestButton;
        [SerializeField]
        Image QuestButtonBadge;

        /// <summary>
        /// Disabled while pinching and in the tutorial; PinchGesture re-enables it after the wait,
        /// and OnEndAdventure re-enables it too.
        /// </summary>
        [SerializeField]
        ScrollRect mapScroll;

        #endregion


        #region declare members
        /// <summary>
        /// Map shown; BeforeInitializeScreen replaces this value with the saved id, or with an int
        /// screen argument when one is given.
        /// </summary>
        int mapId = 101;
        /// <summary>
        /// Set from the user data's period_time and passed to the image loader when images are
        /// loaded.
        /// </summary>
        bool isNight = false;
        /// <summary>
        /// HideUi keeps this in 0..1; ViewDidAppear resets a negative value to 0.
        /// </summary>
        int uicounter = 0;
        /// <summary>
        /// Becomes true only when a HideUi(true) call finishes; CheckEvent spins until then, so its
        /// effects start with the UI visible.
        /// </summary>
        bool caneventcheck = false;

        bool viewdidappear = false;

        #region Adventure
        /// <summary>
        /// True from AdventureStart until the end of OnEndAdventure; CheckEvent polls it every
        /// frame to wait for the scenario.
        /// </summary>
        bool isAdventurePlay = false;
        #endregion

        #region map scale
        /// <summary>
        /// Finger distance in pixels at the previous pinch frame; each frame's scale change comes
        /// from the difference to the current distance.
        /// </summary>
        float backDist = 0.0f;
        /// <summary>
        /// Lower zoom bound; BeforeInitializeScreen computes it so the scaled map never becomes
        /// smaller than the scroll viewport.
        /// </summary>
        float MAP_SCALE_MIN = MAP_SCALE_DEFAULT;
        float nowMapScale = MAP_SCALE_DEFAULT;
        /// <summary>
        /// isPinch is held true while two or more fingers touch, and until timerPinchWait has run
        /// out after the last finger lifts.
        /// </summary>
        bool isPinch = false;
        float timerPinchWait = 0.0f;
        #endregion

        /// <summary>
        /// True while the image loader's discovery effect plays; during that time HideUi leaves
        /// IconBaseCanvas alpha to the effect.
        /// </summary>
        bool isDiscovery = false;

        bool hideUiLock = false;

        #endregion

        #region override
        /// <summary>
        /// Each yield waits for the previous step, so server data arrives before sprite sheets,
        /// BGM, banners and map images load; the camera and zoom limit come last because they need
        /// the map data and the sized scroll rect.
        /// </summary>
        protected override System.Collections.IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            WorldMapButtonBadge.enabled = false;
            EventButtonBadge.enabled = false;
            JoinMultiButtonBadge.enabled = false;
            QuestButtonBadge.enabled = false;

            // Clear info and the quest list are fetched first; later steps such as
            // GetCurrentTreasures and CheckEvent read the data pool these requests fill.
            yield return ObservableJRpc.MapClearInfoRequest().StartAsCoroutine();
            yield return ObservableJRpc.QuestEnumerate().StartAsCoroutine();
            #region センドプッシュトークンチェック
            // The push token is sent only when the one held for this session differs from the
            // stored one, and it is stored only after the request has been yielded.
            if (!TemporarilySaved.pushToken.Equals(PlayerPrefsData.PushToken))
            {
                yield return ObservableJRpc.SendPushToken().StartAsCoroutine();
                PlayerPrefsData.PushToken = TemporarilySaved.pushToken;
            }
            #endregion
            //シートロード開始
            var loadSheetList = new List<IObservable<Unit>>();
            loadSheetList.Add(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MAP, this));
            loadSheetList.Add(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.QUEST_ICON, this));

            loadSheetList.Add(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.HOME, this));
            loadSheetList.Add(SpriteLoader.LoadSpriteSheet("LoginBonus", this));
            loadSheetList.Add(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this));

            loadSheetList.Add(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MATCHING, this));

            // All sheet loads run at once; WhenAll waits for every one before the map images that
            // use them are loaded.
            yield return Observable.WhenAll(loadSheetList).StartAsCoroutine();

            // The loader gets its callback interface and a scroll rect of screen size before any
            // image or camera call is made.
            imgResourceLoader.MapScreenInterface = this;
            imgResourceLoader.ScrollRect.sizeDelta = this.ScreenSize;
            mapId = TemporarilySaved.mapId;

            if (this.Argument != null)
            {
                // The cast gives null for anything but a boxed int, so only an int argument
                // overrides the saved map id.
                var arg = this.Argument as int?;
                if (arg.HasValue)
                {
                    mapId = arg.Value;
                }
            }           

            ///MapScreenを開いた際にBGMを再生する。
            var bgmData = DatapoolFinderEx.findById<Bgm, int>(DATAPOOL.ROOT.Bgm, 6);
            // The loop has to finish loading before LoopPlayStart is called.
            yield return Observable.ToObservable(SingletonBase<BGMPlayer>.Instance.LoadLoop( bgmData.name, false), false).StartAsCoroutine();
            SingletonBase<BGMPlayer>.Instance.LoopPlayStart();

            // Banners whose tm_id passes CheckDisplay are ordered by priority, highest first, with
            // ties broken by higher ID; priorities 5, 5, 3 with IDs 10, 12, 7 come out as 12, 10,
            // 7.
            var bannerList = DATAPOOL.ROOT.Homebanner
                .Select(x => x.Value)
                .Where(x => x.tm_id.CheckDisplay())
                .OrderByDescending(x => x.priority)
                .ThenByDescending(x => x.ID)
                .Select(value=> new BannerInfo(value))
                .ToArray();

            yield return Observable.FromCoroutine(() => BannerContents.SetUp(bannerList), false).StartAsCoroutine();

            if (DATAPOOL.ROOT.userdata != null)
            {
                // Any nonzero period_time selects night; with no user data the current isNight is
                // kept.
                isNight = DATAPOOL.ROOT.userdata.period_time != 0;
            }            

            Maplist mapdata = GetMapSd();           

            // An appearance time of zero is passed through to the image loader for this first
            // load.
            yield return Observable.FromCoroutine(() => LoadImages(mapdata, GetCurrentTreasures(), 0.0f), false).StartAsCoroutine();
            UpdateWorldMapEventBadgeVisible();

            // In the tutorial the camera is placed on quest 102's grid position and scrolling is
            // turned off; OnEndAdventure enables scrolling again.
            if (SingletonBase<TutorialController>.Instance.isTutorial())
            {
                Questlist tquest = DatapoolFinderEx.findById<Questlist, int>(DATAPOOL.ROOT.Questlist, 102);
                imgResourceLoader.SetCameraPos(tquest.x_grid, tquest.y_grid, 0.3f);
                mapScroll.enabled = false;
            }
            else
            {
                //フォーカスエリアが指定されている場合はそのエリアへ移動
                Arealist areaData = this.GetForcusArea();
                // GetForcusArea gives the last area visited on this map; when it is null the
                // loader chooses its own starting position from the map data.
                if (areaData != null)
                {
                    imgResourceLoader.SetCameraPos(areaData.pos_x, areaData.pos_y, 0f);
                }
                else
                {
                    imgResourceLoader.SetInitializeCameraPos(mapdata);
                }
            }
            

            // Example: a 1280×720 viewport on a 2560×2048 map gives 0.5 and about 0.35; the
            // larger, 0.5, is kept, so the map at 1280×1024 fills both directions, while 0.35
            // would leave it only 896 wide.
            float minScaleW = (float)(imgResourceLoader.ScrollRect.rect.width / mapdata.map_width);
            float minScaleH = (float)(imgResourceLoader.ScrollRect.rect.height / mapdata.map_height);
            MAP_SCALE_MIN = (minScaleW < minScaleH) ? minScaleH : minScaleW;
            isPinch = false;
        }

        /// <summary>
        /// Resolves the map's area and treasure ids into static data rows and hands them, with the
        /// player's treasure records and the night flag, to the image loader; it does nothing when
        /// mapInfo is null.
        /// </summary>
        System.Collections.IEnumerator LoadImages(Maplist mapInfo, treasure_t[] treasures, float mapIconAppearanceTime)
        {
            if (mapInfo == null)
            {
                yield break;
            }

            MapNameText.text = mapInfo.name;

            #region list作成
            var areaList = new List<Arealist>();
            foreach (int area in mapInfo.area_id)
            {
                // Zero ids are skipped, and ids with no Arealist row are dropped without a log, so
                // the list can be shorter than area_id.
                if (area == 0) continue;

                var areakey = area.ToString();
                if (DATAPOOL.ROOT.Arealist.ContainsKey(areakey))
                {
                    areaList.Add(DATAPOOL.ROOT.Arealist[areakey]);
                }
            }

            var treasureList = new List<Treasurelist>();
            // Treasure ids follow the same rule: zeros are skipped and ids with no Treasurelist
            // row are dropped.
            foreach (int treasure in mapInfo.treasure_id)
            {
                if (treasure == 0) continue;

                var treasurekey = treasure.ToString();
                if (DATAPOOL.ROOT.Treasurelist.ContainsKey(treasurekey))
                {
                    treasureList.Add(DATAPOOL.ROOT.Treasurelist[treasurekey]);
                }
            }
            #endregion

            yield return Observable.FromCoroutine(() =>
                imgResourceLoader.LoadImages(mapInfo, areaList, treasureList, treasures, this.isNight, mapIconAppearanceTime),false)
                .StartAsCoroutine();

            CodexUtil.DLog("MapScreen.LoadImages.END");
        }



        /// <summary>
        /// Returns null both when no area is saved for mapId (id 0) and when the saved id has no
        /// Arealist row.
        /// </summary>
        Datapool.Staticdata.Arealist GetForcusArea()
        {
            int areaId = TemporarilySaved.GetLastAreaId(mapId);
            if (areaId == 0)
            {
                return null;
            }
            if (DATAPOOL.ROOT.Arealist.ContainsKey(areaId.ToString()))
            {
                return DatapoolFinderEx.findById<Datapool.Staticdata.Arealist, string>(DATAPOOL.ROOT.Arealist, areaId.ToString());
            }
            return null;
        }

        /// <summary>
        /// No request is made here; the server calls happen in BeforeInitializeScreen.
        /// </summary>
        public override System.Collections.IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            // When a new map has been unlocked, the screen goes straight to map selection and
            // returns before any button is wired or any event is checked.
            if (UnlockConditionChecker.CheckNewMap())
            {
                SetNextScreen(CONSTPARAM.ENUM_SCREEN_ID.SCR81WORLDMAP_MAPSELECT).StartAsCoroutine();
                return;
            }

            // SelectMany starts one screen change per click; the subscription lives as long as
            // this game object.
            this.WorldMapButton.OnClickAsObservable()
                .SelectMany(_ =>
                SetNextScreen(CONSTPARAM.ENUM_SCREEN_ID.SCR81WORLDMAP_MAPSELECT)
            ).Subscribe().AddTo(this.gameObject);

            // The background is dimmed before the screen is pushed additively, so the map stays
            // loaded beneath it.
            this.EventButton.OnClickAsObservable()
                .Do(_ => this.ShowBgMask())
                .SelectMany(_ =>
                    SingletonBase<ScreenManager>.Instance.PushScreen(CONSTPARAM.ENUM_SCREEN_ID.SCR73EVENTREPORT, null, LoadSceneMode.Additive)
                ).Subscribe().AddTo(this.gameObject);

            this.JoinMultiButton.OnClickAsObservable()
                .Do(_ => this.ShowBgMask())
                .SelectMany(_ =>
                    SingletonBase<ScreenManager>.Instance.PushScreen(CONSTPARAM.ENUM_SCREEN_ID.SCR72MULTI_LOBBY, null, LoadSceneMode.Additive)
                ).Subscribe().AddTo(this.gameObject);

            // Quest selection receives this MapScreen as its screen argument.
            this.QuestButton.OnClickAsObservable()
                .Do(_ => this.ShowBgMask())
                .SelectMany(_ =>
                    SingletonBase<ScreenManager>.Instance.PushScreen(CONSTPARAM.ENUM_SCREEN_ID.SCR15QUEST_QUESTSELECT, this.gameObject.GetComponent<MapScreen>(), LoadSceneMode.Additive)
                ).Subscribe().AddTo(this.gameObject);

            SingletonBase<ScreenManager>.Instance.SetTipsView(false, false);

            //操作体系確定までスクリーンマスクを有効にしておく
            screenmask.SetActive(true);

            // Set before the effect starts, so HideUi calls made during it leave the icon alpha
            // alone.
            this.isDiscovery = true;

            // CheckEvent runs only after the discovery effect completes; isDiscovery is cleared
            // only when the whole chain, events included, has finished.
            this.imgResourceLoader.PlayDiscoveryEffect().SelectMany(this.CheckEvent(), false)
                .StartAsCoroutine(obj => {
                    this.isDiscovery = false;
                });

            CodexUtil.DLog("MapScreen.InitializeScreen.END");

            // Raycasts on the ScreenManager canvas group stay blocked until ViewDidAppear turns
            // them back on.
            SingletonBase<ScreenManager>.Instance.CachedCanvasGroup.blocksRaycasts = false;
        }

        #endregion

        #region common
        /// <summary>
        /// Blocks touch and the back button, waits for the UI to be shown, then plays pending
        /// events in a fixed order: kick dialog, adventure, quest update, status count-up, rank-up;
        /// it finally restores the UI and releases touch and the mask.
        /// </summary>
        IEnumerator CheckEvent()
        {
            this.TouchEventKill(true);

            SingletonBase<ScreenManager>.Instance.SetVisibleBackButton(false);
            
            var setting = new List<CountUpSetting>();

            //操作固まり防止で時間をかける
            while (!caneventcheck)
            {
                // Polls once per frame; caneventcheck is set only when a HideUi(true) call
                // completes, as the one made by ViewDidAppear does.
                yield return null;
            }

            #region 遅延エラー
            // The kick flag is cleared before the dialog opens, so the dialog is shown once; the
            // coroutine waits for the dialog's first result and then closes it.
            if (DATAPOOL.ROOT.matchSetting.isKickFromRoom)
            {
                DATAPOOL.ROOT.matchSetting.isKickFromRoom = false;

                yield return Observable.ReturnUnit()
                    .SelectMany(_ =>
                        ObservableDialog.Create(
                            CONSTPARAM.Dialogcommon.ENUM_ID.ROOM_LEAVED)
                            .FirstOrDefault()
                    ).SelectMany(_ => {
                        SingletonBase<ScreenManager>.Instance.CloseDialog(false);
                        return Observable.ReturnUnit();
                    })
                    .StartAsCoroutine();
            }
            #endregion

            // Flags and ids are collected from three sources before any effect plays.
            bool ceadventure = false;
            bool cequestupdate = false;
            bool cerankup = false;

            int ceadventureqid = -1;
            int ceadventureid = -1;
            int ceupdatequestid = -1;
            int ceupdateid = -1;
            int rankupNewRank = 0;
            int rankupOldRank = 0;
            #region 受領物があるか
            if (DATAPOOL.ROOT.questReceives != null)
            {
                var receiveQuests = DATAPOOL.ROOT.questReceives.quests;                
                // Each received quest is searched for its first open, uncleared entry of
                // clear_type 6; when several quests have one, each later quest overwrites the
                // earlier, so only the last match is played.
                receiveQuests.ForEach(quest =>
                {
                    var adv = quest.OpenOtukaiList().Where(x=> !x.isClear).Where(x=> x.sdata.clear_type == 6).FirstOrDefault();
                    if (adv != null)
                    {
                        ceadventure = true;
                        ceadventureqid = adv.sdata.quest_id;
                        ceadventureid = adv.sdata.ID;
                    }
                });         
            }
            #endregion

            #region クエスト更新情報
            // A -1 in either saved id means no update; both are reset after reading, so the effect
            // plays once.
            if (TemporarilySaved.map_updatequestid != -1 && TemporarilySaved.map_updateid != -1)
            {
                cequestupdate = true;
                ceupdatequestid = TemporarilySaved.map_updatequestid;
                ceupdateid = TemporarilySaved.map_updateid;
                TemporarilySaved.map_updatequestid = -1;
                TemporarilySaved.map_updateid = -1;
            }
            #endregion

            #region User変更
            if (DATAPOOL.ROOT.userdata_changes != null)
            {
                // Index 0 holds the values before and index 1 the values after; only a rank
                // increase queues a count-up, and exp is animated only if it changed, e.g. rank
                // 4→5 with exp 900→1050 counts exp from 900 to 1050 across ranks 4 to 5.
                if (DATAPOOL.ROOT.userdata_changes[1].rank - DATAPOOL.ROOT.userdata_changes[0].rank > 0)
                {
                    cerankup = true;
                    rankupNewRank = DATAPOOL.ROOT.userdata_changes[1].rank;
                    rankupOldRank = DATAPOOL.ROOT.userdata_changes[0].rank;
                    var type = DATAPOOL.ROOT.userdata_changes[1].exp != DATAPOOL.ROOT.userdata_changes[0].exp ? STATUS_UPDATE_EFFECT.EXP : STATUS_UPDATE_EFFECT.NONE;
                    var cSetting = new CountUpSetting(DATAPOOL.ROOT.userdata_changes[0].exp, DATAPOOL.ROOT.userdata_changes[1].exp, type, DATAPOOL.ROOT.userdata_changes[0].rank, DATAPOOL.ROOT.userdata_changes[1].rank);
                    setting.Add(cSetting);
                }
            }
            #endregion

            bool hideui = false;
            // The UI is hidden once for all pending events, and it is shown again at the end only
            // if it was hidden here.
            if (ceadventure || cequestupdate || cerankup)
            {
                hideui = true;
                SingletonBase<ScreenManager>.Instance.ADVHideUIAnimation().Subscribe().AddTo(this.gameObject);
                HideUi(false).Subscribe().AddTo(this.gameObject);
            }

            #region Adventure Play
            // The screen mask is lifted so the scenario can be touched; once OnEndAdventure clears
            // isAdventurePlay, the mask and the touch block are restored for the remaining steps.
            if (ceadventure)
            {
                isAdventurePlay = true;
                AdventureStart(ceadventureqid, ceadventureid);
                SingletonBase<ScreenManager>.Instance.ADVHideUIAnimation().Subscribe().AddTo(this.gameObject);
                screenmask.SetActive(false);
                while (isAdventurePlay)
                {
                    yield return null;
                }
                screenmask.SetActive(true);
                this.TouchEventKill(true);
            }
            #endregion

            #region Quest Update & Quest Complete
            if (cequestupdate)
            {
                // The update effect is awaited, then screen touch is disabled before the next
                // step.
                yield return Observable.FromCoroutine(()=> PlayEffect(ceupdatequestid, ceupdateid), false).StartAsCoroutine();
         
                SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(false);
            }
            #endregion

            // Cleared after reading so the rank change is not queued again, here or in
            // OnEndAdventure.
            DATAPOOL.ROOT.userdata_changes = null;

            if (!setting.NullOrEmpty())
            {
                // Started without waiting, so the count-up runs alongside the rank-up effect
                // below.
                SingletonBase<ScreenManager>.Instance.UpdateStatusEffect(setting.ToArray()).StartAsCoroutine();
            }

            #region Player Rank
            if (cerankup)
            {
                // The rank-up prefab is loaded, added as a child of this game object and awaited
                // until its animation ends.
                yield return AssetLoader.loadPrefab("RankUpEffect").SelectMany(prefab =>
                {
                    var effect = gameObject.Add(prefab).GetComponent<RankUpEffect>();
                    effect.SetNewRank(rankupNewRank, rankupOldRank);
                    return effect.animationEndAsync();
                }).StartAsCoroutine();
            }
            #endregion

            if (hideui)
            {
                HideUi(true).Subscribe().AddTo(this.gameObject);
                SingletonBase<ScreenManager>.Instance.ADVShowUIAnimation().Subscribe().AddTo(this.gameObject);
            }

            TouchEventKill(false);
            screenmask.SetActive(false);
        }

        /// <summary>
        /// Looks up the Maplist row for the current mapId.
        /// </summary>
        Datapool.Staticdata.Maplist GetMapSd()
        {
            return DatapoolFinderEx.findById<Datapool.Staticdata.Maplist, int>(DATAPOOL.ROOT.Maplist, mapId);
        }

        /// <summary>
        /// Returns the treasure record of the last DATAPOOL.ROOT.map entry whose map_id is not
        /// TUTORIAL_MAP, without matching it against mapId; returns null with no records, with only
        /// tutorial records, or when that map_id has no Maplist row (logged).
        /// </summary>
        treasure_t[] GetCurrentTreasures()
        {
            treasure_t[] result = null;
            #region マップから該当マップのクエスト達成記録情報を取得
            if (DATAPOOL.ROOT.map != null && DATAPOOL.ROOT.map.Count > 0)
            {
                var tempmap = DATAPOOL.ROOT.map.Where(x => x.map_id != TUTORIAL_MAP).LastOrDefault();
                if (tempmap == null)
                {
                    return null;
                }

                if (DATAPOOL.ROOT.Maplist.ContainsKey(tempmap.map_id.ToString()))
                {
                    result = tempmap.treasure;
                }
                else
                {
                    CodexUtil.ELog("MapIdNotFound " + tempmap.map_id);
                }
            }
            #endregion

            return result;
        }

        void UpdateWorldMapEventBadgeVisible()
        {
            // Only the world map badge is refreshed here, and its state depends on mapId.
            this.WorldMapButtonBadge.enabled = UnlockConditionChecker.IsQuestBadgeVisible(this.mapId, false);
        }


        /// <summary>
        /// Activates the mask and fades it to 50% black over 0.3 s.
        /// </summary>
        void ShowBgMask()
        {
            bgmask.SetActive(true);
            bgmask.GetComponent<Image>().DOColor(new Color(0.0f, 0.0f, 0.0f, 0.5f), 0.3f);
        }
        /// <summary>
        /// Fades the mask to transparent but leaves it active; HideUi deactivates it when showing
        /// the UI completes.
        /// </summary>
        void HideBgMask()
        {
            if (bgmask.activeSelf)
            {
                bgmask.GetComponent<Image>().DOColor(new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.3f);
            }
        }

        /// <summary>
        /// Each disappearance hides the UI; ViewDidAppear shows it again.
        /// </summary>
        public override void ViewDidDisappear()
        {
            HideUi(false).Subscribe().AddTo(this.gameObject);
        }
        #endregion


        #region instance
        /// <summary>
        /// Restores the raycasts blocked in InitializeScreen and shows the UI, which also sets
        /// caneventcheck and so releases CheckEvent.
        /// </summary>
        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            SingletonBase<ScreenManager>.Instance.CachedCanvasGroup.blocksRaycasts = true;            
            uicounter = uicounter >= 0 ? uicounter : 0;
            HideUi(true).Subscribe().AddTo(this.gameObject);
        }


        /// <summary>
        /// Wraps UpdateMapView as an observable that completes when the coroutine ends.
        /// </summary>
        public IObservable<Unit> UpdateMapViewAsync()
        {
            return Observable.FromCoroutine(() => this.UpdateMapView(), false);
        }

        /// <summary>
        /// Reloads the map with fresh treasure records between a hide and a show; the discovery
        /// effect runs with isDiscovery set, so the show leaves icon alpha to the effect.
        /// </summary>
        public System.Collections.IEnumerator UpdateMapView()
        {            
            HideUi(false).Subscribe().AddTo(this.gameObject);

            yield return Observable.FromCoroutine(() => LoadImages(GetMapSd(), GetCurrentTreasures(), 0.0f), false).StartAsCoroutine();
            // new_lockがtrueの場合はここでnew_lockアニメーションを行う
            this.isDiscovery = true;
            yield return this.imgResourceLoader.PlayDiscoveryEffect().StartAsCoroutine(obj => {
                this.isDiscovery = false;
            });
            UpdateWorldMapEventBadgeVisible();

            HideUi(true).Subscribe().AddTo(this.gameObject);
        }

        /// <summary>
        /// Fades the UI groups to 1 (show) or 0 (hide) over 0.3 s, then sets the buttons and banner
        /// to match; the returned observable emits once when that is done.
        /// </summary>
        public IObservable<Unit> HideUi(bool isAppear)
        {
            AsyncSubject<Unit> subject = new AsyncSubject<Unit>();

            float toalpha = isAppear ? 1f : 0f;
         
            //カウンター変更以前にnullなど描画負荷変化無しのものへの対応
            if (this.canvasGroopUis == null || this.imgResourceLoader.IconBaseCanvas == null || this.imgResourceLoader.TrackingGroup == null)
            {
                CodexUtil.ELog(string.Format("canvasGroup is Null,{0},{1},{2}",this.canvasGroopUis == null, this.imgResourceLoader.IconBaseCanvas == null, this.imgResourceLoader.TrackingGroup == null));

                if (this.canvasGroopUis != null)
                {
                    canvasGroopUis.alpha = toalpha;
                }
                if (!this.isDiscovery && imgResourceLoader.IconBaseCanvas != null)
                {
                    imgResourceLoader.IconBaseCanvas.alpha = toalpha;
                }
                if (imgResourceLoader.TrackingGroup != null)
                {
                    imgResourceLoader.TrackingGroup.alpha = toalpha;
                }
                WorldMapButton.enabled = isAppear;
                EventButton.enabled = isAppear;
                JoinMultiButton.enabled = isAppear;
                QuestButton.enabled = isAppear;
                BannerContents.enabled = isAppear;
                BannerContents.PauseAutoScroll(!isAppear);
                if (isAppear)
                {
                    caneventcheck = true;
                    bgmask.SetActive(false);
                }
                subject.OnNext(Unit.Default);
                subject.OnCompleted();
                return subject.AsObservable();
            }
            float nowalpha = canvasGroopUis.alpha;
            CanvasGroup iconBase = imgResourceLoader.IconBaseCanvas;
            CanvasGroup trackingBase = imgResourceLoader.TrackingGroup;

            // With the counter held in 0..1, a show always leaves it at 1 and a hide at 0, so
            // doaction is true for both unless the counter started below zero, which ViewDidAppear
            // resets.
            uicounter = isAppear ? Mathf.Min(1, uicounter + 1) : Mathf.Max(0, uicounter - 1);

            var doaction = false;
            if (uicounter == 1)
            {
                if (isAppear)
                {
                    doaction = true;
                }
            }

            if (uicounter == 0)
            {
                if (!isAppear)
                {
                    doaction = true;
                }
            }

            CodexUtil.DLog("MapScreen.HideUi.START:" + isAppear + " UICOUNTER:" + uicounter + " DOACTION:" + doaction);
            // When no action is taken the subject is returned without completing, so subscribers
            // receive no value.
            if (!doaction)
            {
                return subject.AsObservable();
            }

            if (isAppear)
            {
                // The mask fade starts together with the UI fade.
                HideBgMask();
            }

            // All groups follow one tween that starts from the UI group's current alpha; a group
            // already at the target is left unchanged.
            LeanTween.value(this.gameObject, nowalpha, toalpha, 0.3f)
                .setOnUpdate((value) =>
                {
                    if (canvasGroopUis.alpha != toalpha)
                    {
                        canvasGroopUis.alpha = value;
                    }
                    // During the discovery effect the icon canvas is not touched, here or on
                    // completion.
                    if (!this.isDiscovery)
                    {
                        if (iconBase.alpha != toalpha)
                        {
                            iconBase.alpha = value;
                        }
                    }
                    if (trackingBase.alpha != toalpha)
                    {
                        trackingBase.alpha = value;
                    }
                })
                .setOnComplete(() =>
                {                    
                    // Exact final values are set, then buttons and banner auto-scroll follow
                    // isAppear; a show also sets caneventcheck and deactivates bgmask before the
                    // subject completes.
                    canvasGroopUis.alpha = toalpha;
                    if (!this.isDiscovery)
                    {
                        iconBase.alpha = toalpha;
                    }
                    trackingBase.alpha = toalpha;
                    WorldMapButton.enabled = isAppear;
                    EventButton.enabled = isAppear;
                    JoinMultiButton.enabled = isAppear;
                    QuestButton.enabled = isAppear;
                    BannerContents.enabled = isAppear;
                    BannerContents.PauseAutoScroll(!isAppear);
                    if (isAppear)
                    {
                        caneventcheck = true;
                        bgmask.SetActive(false);
                    }
                    subject.OnNext(Unit.Default);
                    subject.OnCompleted();
                });

            CodexUtil.DLog("MapScreen.HideUi.END:" + isAppear);

            return subject.AsObservable();
        }
        #endregion

        #region Adventure & Quest
        /// <summary>
        /// Hides the UI, starts the scenario named by the otukai row's adv_id and returns at once;
        /// the ending is handled when ADVController reports its first end event.
        /// </summary>
        public void AdventureStart(int questId, int otukaiId)
        {
            isAdventurePlay = true;
            // is_back_key stays 0 for the length of the scenario; the end handler sets it back to
            // 1.
            setting.is_back_key = 0;
            HideUi(false).Subscribe().AddTo(this.gameObject);
            SingletonBase<ScreenManager>.Instance.ADVHideUIAnimation().Subscribe().AddTo(this.gameObject);
            if (SingletonBase<TutorialController>.Instance.isTutorial())
            {
                SingletonBase<TutorialController>.Instance.SetClearMask();
            }

            Otukailist otukai = DatapoolFinderEx.findById<Otukailist, int>(DATAPOOL.ROOT.Otukailist, otukaiId);
            int ADVID = otukai.adv_id;
            SingletonBase<ADVController>.Instance.ADVStart(ADVID);

            SingletonBase<ADVController>.Instance.ADVEndEventAsObservable().FirstOrDefault()
                .Subscribe(result => {
                    setting.is_back_key = 1;
                    // result[0] is the scenario id and result[1] the selection; the otukai's
                    // ProgressType is read when the scenario ends and passed on.
                    int scenarioId = result[0];
                    int selectId = result[1];

                    Observable.FromCoroutine(() => OnEndAdventure(questId, otukaiId, scenarioId, selectId, otukai.ProgressType()),false).Subscribe().AddTo(this.gameObject);
                }).AddTo(this.gameObject);
        }

        IEnumerator OnEndAdventure(int questId, int otukaiId, int scenarioId, int selectId, QuestIconType iconType)
        {
            mapScroll.enabled = true;

            // A selection of -1 skips the server call, effects and map reload; only the UI, touch
            // and flags are restored.
            if (selectId != -1)
            {
                Otukailist otukai = DatapoolFinderEx.findById<Otukailist, int>(DATAPOOL.ROOT.Otukailist, otukaiId);
                Questlist quest = DatapoolFinderEx.findById<Questlist, int>(DATAPOOL.ROOT.Questlist, questId);
                // A Start effect and its QuestOrder run before ScenarioEnd is sent, while
                // InProgress and Complete effects run after it.
                if(iconType == QuestIconType.Start)
                {
                    yield return StartCoroutine(QuestStart(quest, otukaiId));
                }
                yield return ObservableJRpc.ScenarioEnd(scenarioId, selectId).StartAsCoroutine();
                if (iconType == QuestIconType.InProgress)
                {
                    yield return StartCoroutine(QuestUpdate(quest, otukai));
                }
                if (iconType == QuestIconType.Complete)
                {
                    yield return StartCoroutine(QuestComplete(questId));
                }
                yield return Observable.FromCoroutine(() => UpdateMapView(), false).StartAsCoroutine();
            }

            DATAPOOL.ROOT.userdata_changes = null;

            HideUi(true).Subscribe().AddTo(this.gameObject);
            SingletonBase<ScreenManager>.Instance.ADVShowUIAnimation().Subscribe().AddTo(this.gameObject);
            SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(false);
            // Clearing the flag releases CheckEvent's wait loop.
            isAdventurePlay = false;

            // The new-map check is repeated, since the finished quest may have unlocked one.
            if (UnlockConditionChecker.CheckNewMap())
            {
                SetNextScreen(CONSTPARAM.ENUM_SCREEN_ID.SCR81WORLDMAP_MAPSELECT).Subscribe().AddTo(this.gameObject);
            }
        }
        #endregion

        #region Quest Progress

        /// <summary>
        /// Only the Start and InProgress progress types play anything; any other type only logs.
        /// </summary>
        IEnumerator PlayEffect(int questId, int otukaiId)
        {
            Otukailist otukai = DatapoolFinderEx.findById<Otukailist, int>(DATAPOOL.ROOT.Otukailist, otukaiId);
            Questlist quest = DatapoolFinderEx.findById<Questlist, int>(DATAPOOL.ROOT.Questlist, questId);

            var iconType = otukai.ProgressType();

            switch (iconType)
            {
                case (QuestIconType.Start):
                    yield return StartCoroutine(QuestStart(quest, otukaiId));
                    break;
                case (QuestIconType.InProgress):
                    yield return StartCoroutine(QuestUpdate(quest, otukai));
                    break;
            }

            CodexUtil.DLog("MapScreen.PlayEffect.END");
            yield break;
        }

        /// <summary>
        /// When the quest is already received with no cleared otukai, it returns without effect or
        /// QuestOrder; otherwise the start production is added under ScreenManager, awaited, and
        /// then the order request is sent.
        /// </summary>
        IEnumerator QuestStart(Datapool.Staticdata.Questlist quest, int otukaiId)
        {
            var errorQuest = DATAPOOL.ROOT.questReceives.quests.FirstOrDefault(x => x.ID == quest.ID);
            if (errorQuest != null && errorQuest.ClearOtukaiList().NullOrEmpty())
            {
                CodexUtil.DLog(string.Format("既に受注しているクエストです。[ID]:{0}, [Name]:{1}", quest.ID, quest.name));
                yield break;
            }

            SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(true);
            GameObject go = null;
            // The callback stores the loaded prefab before the next line uses it.
            yield return AssetLoader.loadPrefab("QuestStart").StartAsCoroutine((obj) => go = obj);
            GameObject parent = SingletonBase<ScreenManager>.Instance.gameObject;

            var start = parent.Add(go).GetComponent<QuestStartProduction>();
            yield return start.StartProduction(quest, otukaiId).StartAsCoroutine();
            yield return ObservableJRpc.QuestOrder(quest.ID).StartAsCoroutine();
        }
        /// <summary>
        /// Same flow as QuestStart with the update production, but without a server request.
        /// </summary>
        IEnumerator QuestUpdate(Datapool.Staticdata.Questlist quest, Datapool.Staticdata.Otukailist otukai)
        {
            SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(true);
            GameObject go = null;
            yield return AssetLoader.loadPrefab("QuestUpdate").StartAsCoroutine((obj) => go = obj);
            GameObject parent = SingletonBase<ScreenManager>.Instance.gameObject;

            var progress = parent.Add(go).GetComponent<QuestUpdate>();
            yield return progress.StartProduction(quest, otukai).StartAsCoroutine();
        }
        /// <summary>
        /// Plays the completion production, then the status count-up and, if the rank rose, the
        /// rank-up effect; the header is re-enabled and the tutorial advanced afterwards.
        /// </summary>
        IEnumerator QuestComplete(int questId)
        {
            GameObject parent = SingletonBase<ScreenManager>.Instance.gameObject;
            Datapool.Staticdata.Questlist quest = DatapoolFinderEx.findById<Datapool.Staticdata.Questlist, int>(DATAPOOL.ROOT.Questlist, questId);

            var setting = new List<CountUpSetting>();

            yield return AssetLoader.loadPrefab("Complete")
                .SelectMany(go =>
                {         
                    // The coin count-up runs from current coins minus the item 1001 reward-point
                    // amount up to current coins, e.g. a 500 reward on 3000 coins counts from 2500
                    // to 3000.
                    var cData = DATAPOOL.ROOT.reward.ToRewardData().Where(x => x.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_POINT && x.rewardData.ItemId() == 1001).FirstOrDefault();
                    if (cData != null)
                    {
                        setting.Add(new CountUpSetting(UserData.Coin() - cData.Num, UserData.Coin(), STATUS_UPDATE_EFFECT.COIN));
                    }
                    
                    Complete c = parent.Add(go).GetComponent<Complete>();
                    return c.StartProduction(quest, DATAPOOL.ROOT.reward);
                })
                .Where(_ => {
                    if (DATAPOOL.ROOT.userdata_changes != null)
                    {
                        var dif = DATAPOOL.ROOT.userdata_changes[1].rank - DATAPOOL.ROOT.userdata_changes[0].rank;
                        var type = DATAPOOL.ROOT.userdata_changes[1].exp != DATAPOOL.ROOT.userdata_changes[0].exp ? STATUS_UPDATE_EFFECT.EXP : STATUS_UPDATE_EFFECT.NONE;
                        var cSetting = new CountUpSetting(DATAPOOL.ROOT.userdata_changes[0].exp, DATAPOOL.ROOT.userdata_changes[1].exp, type, DATAPOOL.ROOT.userdata_changes[0].rank, DATAPOOL.ROOT.userdata_changes[1].rank);
                        setting.Add(cSetting);

                        if (!setting.NullOrEmpty())
                        {
                            SingletonBase<ScreenManager>.Instance.ADVShowUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type.FADE, false)
                                .SelectMany(__ => SingletonBase<ScreenManager>.Instance.UpdateStatusEffect(setting.ToArray())).StartAsCoroutine();
                        }
                        return dif > 0;
                    }
                    return false;
                })
                .SelectMany(_ => AssetLoader.loadPrefab("RankUpEffect").Do(__ =>
                {
                    // The header stays non-interactive from this point until the chain has
                    // finished.
                    SingletonBase<ScreenManager>.Instance.HeaderInteractable(false);
                }))
                .SelectMany(prefab => {
                    TouchEventKill(false);

                    var effect = gameObject.Add(prefab).GetComponent<RankUpEffect>();
                    // The new rank comes from index 1 and the old rank from index 0.
                    effect.SetNewRank(DATAPOOL.ROOT.userdata_changes[1].rank, DATAPOOL.ROOT.userdata_changes[0].rank);
                    return effect.animationEndAsync();
                })
                .StartAsCoroutine();
            
            SingletonBase<ScreenManager>.Instance.HeaderInteractable(true);

            //チュートリアル最終
            if (SingletonBase<TutorialController>.Instance.isTutorial())
            {          
                // Tutorial step advanced after the completion production.
                SingletonBase<TutorialController>.Instance.NextTutorial();
            }
        }
        #endregion

        /// <summary>
        /// Makes SlideShowAnimationAsync animate only on its first call; later calls complete at
        /// once.
        /// </summary>
        bool played = false;
        protected override IObservable<Unit> SlideShowAnimationAsync(float time, CanvasGroup canvasGroup)
        {
            if (played)
            {
                return Observable.ReturnUnit();
            }
            played = true;

            canvasGroopUis.alpha = 0f;

            var rect = canvasGroopUis.GetComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = gameObject.Parent().GetComponent<RectTransform>().rect.size;
            // E.g. with a parent 1280 wide the UI starts 160 px to the right and slides to 0 while
            // fading in; the result waits for both this tween and ScreenManager's status slide.
            float widthOfShift = rect.sizeDelta.x / 8f;
            rect.SetAnchoredPosX(widthOfShift);

            var sequence = DOTween.Sequence();
            sequence.Append(canvasGroopUis.DOFade(1f, time).SetEase(Ease.OutQuad));
            sequence.Join(rect.DOAnchorPosX(0f,time,false).SetEase(Ease.OutQuad));
            return Observable.WhenAll(new []{
                 sequence.onCompleteAsObservable().AsUnitObservable(),
                 SingletonBase<ScreenManager>.Instance.SlideStatusAnimation(),
            });
        }

        #region CheatConsole
        /// <summary>
        /// Moves the camera to grid x, y with a time of zero.
        /// </summary>
        public void SetMapCamera(int x, int y)
        {
            imgResourceLoader.SetCameraPos(x, y, 0f);
        }

        #endregion

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // DestroyScreenEffect is called only while a ScreenManager instance still exists.
            if(SingletonBase<ScreenManager>.Instance != null)
            {
                SingletonBase<ScreenManager>.Instance.DestroyScreenEffect();
            }            
        }

        #region Pinch Zoom

        /// <summary>
        /// Pinch handling runs every frame.
        /// </summary>
        void Update()
        {
            PinchGesture();
        }

        void SetMapScale(float scale)
        {
            // The scale is applied before the camera correction for that same scale.
            imgResourceLoader.SetMapScale(scale);
            imgResourceLoader.SetCameraPosScaleRevise(scale);
        }

        /// <summary>
        /// Zooms the map from the change in distance between the first two touches, clamped to
        /// MAP_SCALE_MIN..1.0, and disables scrolling while a pinch is active.
        /// </summary>
        void PinchGesture()
        {
            Touch[] touches = Input.touches;
            if (SingletonBase<TutorialController>.Instance.isTutorial())
            {
                // In the tutorial there is no pinch, and the scroll flags are left as they are.
                return;
            }
            if (Input.touchCount >= 2)
            {
                // While two or more fingers are down, pinch mode is held and the wait timer
                // restarted; only touches 0 and 1 are read.
                this.isPinch = true;
                this.timerPinchWait = PINCH_WAIT_TIME;

                float changeMapScale = 0.0f;
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                //指を二本置いた初回
                if (touchOne.phase == TouchPhase.Began)
                {
                    //スクロールを止める
                    mapScroll.enabled = false;
                    //初回の指同士の距離を記録(ベクトルサイズ)
                    backDist = Vector2.Distance(touchZero.position, touchOne.position);


                }//指を動かしたとき
                else if (touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved)
                {
                    //後の2点の距離計算
                    float afterDist = Vector2.Distance(touchZero.position, touchOne.position);

                    //変化したと思われる数値を算出
                    changeMapScale = nowMapScale + ((afterDist - backDist) / 10000.0f);
                    // Storing the distance for the next frame makes each frame add only its own
                    // change: spreading from 400 to 600 px over several frames adds
                    // (600−400)/10000 = 0.02 in total.
                    backDist = afterDist;

                    //リミットで処理
                    if (1.0f < changeMapScale)
                    {
                        // The upper clamp comes first, so if MAP_SCALE_MIN were above 1.0 the
                        // lower clamp would win.
                        changeMapScale = 1.0f;
                    }
                    if (changeMapScale <  MAP_SCALE_MIN)
                    {
                        changeMapScale = MAP_SCALE_MIN;
                    }
                    //変化があったとき
                    if (changeMapScale != nowMapScale)
                    {
                        //変化してなければ計算しない
                        nowMapScale = changeMapScale;

                        // The loader is only called when the clamped scale actually changed.
                        SetMapScale(nowMapScale);
                    }
                }
            }

            if (isPinch)
            {
                if (Input.touchCount == 0)
                {
                    // The wait counts down only while no finger touches, so with one finger left
                    // it does not run, and scrolling resumes 0.1 s after the last finger lifts.
                    timerPinchWait -= Time.deltaTime;
                    if (timerPinchWait <= 0.0f)
                    {
                        timerPinchWait = 0.0f;
                        isPinch = false;
                        mapScroll.enabled = true;
                    }
                }
            }

            // Both scroll axes follow isPinch every frame outside the tutorial.
            mapScroll.vertical = mapScroll.horizontal = (!isPinch);
        }
        #endregion
    }
}
