/*
 * Runs the gacha (draw) screen. Before the screen opens, it loads sprite sheets, asks the server
 * for ticket items and for the daily free-draw flag, and turns each listed draw group into a
 * GachaData. It then builds one tab view per entry, plus 3D guardian models that render into a
 * shared texture. GachaList, GachaViewDic and IGachaCellList are all addressed by the same tab
 * index, so they must be filled in the same order. A draw runs as one reactive chain: a cell click
 * stores the chosen data, capacity and period checks run, a confirm dialog opens, then the
 * discharge request and the production animation start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;
using TMPro;
using DG.Tweening;
using static Codex.SpriteLoader;
using Unity.Linq;
using Codex;


namespace Codex {
    public partial class GachaScreen : ScreenBase
    {


        #region Private Constant Variables

        /// <summary>
        /// ガチャ お試し用回数
        /// </summary>
        private const int GACHA_LIMIT_NUM = 5;

        /// <summary>
        /// 守護神 最大人数
        /// </summary>
        private const int GUARDIAN_LIMIT_NUM = 10;

        private const int SE_ID_TAP = 207;
        private const int SE_ID_FLASH = 208;

        /// <summary>
        /// ガチャカメラの位置
        /// </summary>
        private const float GGCAMERA_DIFF_X = 140;

        /// <summary>
        /// タブごとの基準点
        /// </summary>
        private const float GGCAMERA_DIFF_Y = 30;

        /// <summary>
        /// ギアの判定枠
        /// </summary>
        private const float TARGET_COLIDER_SIZE = 4;
        #endregion

        #region UnityInspecterParams
        [SerializeField]
        private Text HaveCoin;

        [SerializeField]
        private Text HaveFriendP;

        [SerializeField]
        private Button GachaHistoryButton;

        [SerializeField]
        private GameObject NormalGachaView;

        [SerializeField]
        private GameObject MiniGachaView;

        [SerializeField]
        private GameObject TabContents;

        [SerializeField]
        private GameObject historyDialog;

        [SerializeField]
        private GameObject gachaComfirmDialog;

        [SerializeField]
        private Toggle[] Tabs;

        [SerializeField]
        private Text[] TabNames;

        [SerializeField]
        private GameObject gachaCameraRes;

        [SerializeField]
        private RenderTexture gTexture;

        [SerializeField]
        private Camera bgTex;

        [SerializeField]
        private GameObject guardianLight1;

        [SerializeField]
        private GameObject guardianLight2;

        [SerializeField]
        private UnityAnimationBase AnimBase;

        [SerializeField]
        private GachaProductionScreen GachaProduction;

        [SerializeField]
        private GachaResultScreen GachaResult;
        #endregion


        /// <summary>
        /// One entry per tab, in list order. A ticket-only group with no tickets is never added, so
        /// this list can be shorter than the group list it was built from.
        /// </summary>
        private List<GachaData> GachaList = new List<GachaData>();
        /// <summary>
        /// Maps a tab index to its instantiated view. It is filled in LoadGachaView with the same
        /// index as GachaList.
        /// </summary>
        private Dictionary<int, GameObject> GachaViewDic = new Dictionary<int, GameObject>();
        /// <summary>
        /// The views as click sources, appended in tab order. CreateGachaView reads it by tab
        /// index, so it relies on that order.
        /// </summary>
        private List<IGachaCell> IGachaCellList = new List<IGachaCell>();
        /// <summary>
        /// One entry per normal view. Each entry holds its guardian models, indexed by the
        /// guardian's position in the group's featured list.
        /// </summary>
        private List<GachaGCamera> GGCameraList = new List<GachaGCamera>();

        /// <summary>
        /// The current draw-click subscription. ClickStream disposes it before it subscribes again.
        /// </summary>
        private IDisposable gachaDisposable;
        /// <summary>
        /// The GachaList index of the tab shown first. It stays 0 unless a saved group id matches
        /// an entry.
        /// </summary>
        private int FirstOpenPage = 0;

        /// <summary>
        /// The data of the last clicked draw. The confirm dialog and the discharge request both
        /// read it.
        /// </summary>
        private GachaData playedGachaData;
        /// <summary>
        /// Must be set before FormatData runs, because a group with a daily title becomes DAILY
        /// only when this equals 1.
        /// </summary>
        private int DailyGachaCheck = 0;

        /// <summary>
        /// Set to false once the production starts. The back key moves to another screen only while
        /// this is true.
        /// </summary>
        private bool IsGachaTopState = true;

        /// <summary>
        /// マウス座標取得
        /// </summary>
        private Vector2 dragStartPos;

        /// <summary>
        /// Loading and setup run in a fixed order. Sprites and tickets load first, then the daily
        /// flag, then per-group formatting (which reads that flag), then view creation (which reads
        /// GachaList). The first tab is chosen and the other views are hidden before the tab-change
        /// subscription is made.
        /// </summary>
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // 前処理
            yield return Observable.WhenAll
            (
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GACHA, this),
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this),
                SpriteLoader.LoadSpriteSheet("ScreenMenu", this),
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MAGIC_STONE, this),
                SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.BATTLE_RESULT, this),
                SpriteLoader.LoadSpriteSheet("EvolutionSet", this)
            ).StartAsCoroutine();
            // Requested before the per-group formatting, which looks up ticket counts in
            // DATAPOOL.ROOT.item_ticket.
            yield return ObservableJRpc.ItemRequest(ObservableJRpc.RequestItemType.Ticket).StartAsCoroutine();

            var ItemName = string.Empty;
            var FPName = string.Empty;

            // ここでやる0805
            SingletonBase<ScreenManager>.Instance.SetBGRawImage(bgTex.targetTexture, true);

            //アイテムIDはDataSkeltonより取得
            if (DATAPOOL.ROOT.Normalitem != null)
            {
                ItemName = DATAPOOL.ROOT.Normalitem
                    .findById(1001)
                    .name;
                FPName = DATAPOOL.ROOT.Normalitem
                    .findById(1002)
                    .name;
            }

            // The groups that may be shown: trial-first during the tutorial, otherwise up to five
            // ordered by priority.
            var gachaList = GetViewGachaList();

            // Reset to 0 so that a failed or empty reply leaves every group without the DAILY
            // state.
            DailyGachaCheck = 0;
            //最初に無料引けるかチェックを行う。
            yield return ObservableJRpc.DailyGachaTheck()
                .StartAsCoroutine(param => DailyGachaCheck = param);

            // One formatting task per group. Groups dropped in FormatData add nothing, so
            // GachaList may end up shorter.
            var task = new List<IObservable<Unit>>();
            gachaList.ForEach(
                group => task.Add(FormatDataAsObservable(group))
            );

            // ガチャリストフォーマット
            yield return task.WhenAll().StartAsCoroutine();

            HaveCoin.text = UserData.Coin().ToString();
            HaveFriendP.text = UserData.data.friend_point.ToString();

            // This needs the final GachaList, so it waits until all the formatting tasks have
            // completed.
            yield return CreateGachaViews().StartAsCoroutine();

            //初期表示はガチャリスト ->  共通ダイアログからのセットを優先
            if (TemporarilySaved.selectedGachaId != 0)
            {
                // Matches the saved group id against the formatted list, not the raw group list. A
                // group dropped during formatting therefore falls back to tab 0.
                var gl = GachaList.Indexed().FirstOrDefault(d => d.Element.group.ID == TemporarilySaved.selectedGachaId);
                if (gl != null)
                {
                    FirstOpenPage = gl.Index;
                }

                //表示済みはリセットしておく
                TemporarilySaved.selectedGachaId = 0;
            }

            // 表示初期化をfalse->trueにしないと正常に反映しない為、こういうようにします
            if (!Tabs[FirstOpenPage].isOn)
            {
                Tabs[FirstOpenPage].isOn = true;
            }

            // Turning the first toggle on happens before the tab subscription exists, so
            // ChangeView does not run for it. Every other view is hidden here by hand.
            GachaViewDic
                .Where(d => d.Key != FirstOpenPage)
                .Select(d => d.Value)
                .ForEach(view =>
                {
                    view.SetActive(false);
                });

            // ガチャ台が追加されたらクリックの購読を張り直す
            IGachaCellList
                .ObserveEveryValueChanged(x => x.Count)
                .Subscribe(_ => ClickStream())
                .AddTo(gameObject);

            // Each click opens the history dialog. The subscription ends when this GameObject is
            // destroyed.
            GachaHistoryButton
                .OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog(historyDialog))
                .Subscribe()
                .AddTo(gameObject);

            // Skip(1) drops the value each toggle reports when it is subscribed. Every later
            // change, on or off, sends that toggle's index. DistinctUntilChanged ignores the same
            // index twice in a row, so ChangeView runs only when the index differs from the last
            // one.
            SetUpTab()
                .Select(t => t.Element.OnValueChangedAsObservable().Skip(1).Select(b => t.Index))
                .Merge()
                .DistinctUntilChanged()
                .SelectMany(i => ChangeView(i))
                .Subscribe()
                .AddTo(gameObject);

            GachaStateManage();

            // ガチャバッジ状態を保存
            GachaBadgeFileSave(gachaList);

            // バッジ表示更新
            SingletonBase<ScreenManager>.Instance.UpdateBadge();
        }

        /// <summary>
        /// Keeps a comma-separated list of badge-target group ids in a cache file. Only ids that
        /// are badge type 1 and currently listed count. For example, a file holding "3,5" with
        /// listed badge ids 5 and 7 becomes "3,5,7". When nothing new is listed, the file is not
        /// written.
        /// </summary>
        private void GachaBadgeFileSave(List<Gacha_group> gachaList)
        {
            //ファイルパス
            var badgeFilePath = Application.temporaryCachePath + "/gachaBadge";

            //ガチャバッジを取得
            var gBadge = DATAPOOL.ROOT.Homebadgemanager
                .Select(d => d.Value)
                .Where(x => x.type == 1)
                .Select(x => x.value);

            //バッジ対象になっている表示中のガチャボタンを取得
            var viewedGachaButtonIds = gachaList
                .Select(x => x.ID)
                .Where(id => gBadge.Contains(id));

            // With an existing file, only ids missing from its comma-split contents are appended.
            // This keeps ids already stored from being duplicated.
            if (File.Exists(badgeFilePath))
            {
                //ファイルがあったら、今ファイルを取得
                var currentBadge = File.ReadAllText(badgeFilePath);

                if (!viewedGachaButtonIds.NullOrEmpty())
                {
                    //デバイスにまだ保存されていないバッジのリストを取得
                    var saveGachaBadgesIds = viewedGachaButtonIds
                        .Where(id => !currentBadge
                            .Split(',')
                            .Contains(id.ToString()))
                        .Select(x => x.ToString());

                    if (!saveGachaBadgesIds.NullOrEmpty())
                    {
                        //ファイルを上書きする
                        currentBadge = currentBadge + "," + saveGachaBadgesIds.Aggregate((arg1, arg2) => { return arg1 + "," + arg2; });
                        // The whole file is rewritten, with the new ids joined after the old text.
                        File.WriteAllText(badgeFilePath, currentBadge);
                    }
                }
            }
            else
            {
                //ファイルがなかったら、今見ているガチャボタンをファイル保存
                if (!viewedGachaButtonIds.NullOrEmpty())
                {
                    // The ids are joined with commas, for example 4, 9 and 12 become "4,9,12".
                    var ids = viewedGachaButtonIds.Select(x => x.ToString()).Aggregate((arg1, arg2) => { return arg1 + "," + arg2; });

                    // まだ、ファイルがないのでid一個あれば中身なので、空白チェックは不要
                    if (!viewedGachaButtonIds.NullOrEmpty())
                    {
                        File.WriteAllText(badgeFilePath, ids);
                    }
                }
            }
        }

        /// <summary>
        /// 表示するガチャ一覧
        /// </summary>
        /// <returns></returns>
        private List<Gacha_group> GetViewGachaList()
        {
            // Only groups whose time window passes GachaDrawChack are listed. They are sorted by
            // priority, highest first, with ties broken by lower ID. During the tutorial, the
            // trial group takes the first slot and at most four others follow. Otherwise up to
            // five groups are taken.
            var gachaList = new List<Gacha_group>();
            //お試しのガチャを取得する
            if (SingletonBase<TutorialController>.Instance.isTutorial())
            {
                var tmp = DATAPOOL.ROOT.Sd_define
                    .findById(1);

                // Only titles with consume type 5 that spend the ticket set as the tutorial ticket
                // qualify as trial draws.
                var ticketGachaIds = DATAPOOL.ROOT.Gacha_title
                    .Select(x => x.Value)
                    .Where(x => x.consume_type == 5) // 無料か
                    .Where(x => x.consume_item_id == tmp.tutorial_gacha_ticket_id) // お試しチケット
                    .Select(x => x.gacha_group_id);

                // The trial group is the first type-5 title that uses the tutorial ticket and
                // whose period is open. If there is none, tutorialGacha is null and only the
                // other draws are listed.
                var tutorialGacha = ticketGachaIds
                    .Select(id => DATAPOOL.ROOT.Gacha_group.findById(id))
                    .Where(ggroup => GachaDrawChack(ggroup.tm_id))
                    .FirstOrDefault();

                CodexUtil.DLog(string.Format("[ticketGachaIds] {0}, [tutorialGacha] {1}", ticketGachaIds.ToResult(), tutorialGacha != null ? tutorialGacha.ID.ToString() : "none").Color(Color.blue));

                // お試しガチャ以外を優先順位順に残りの枠数だけ取得する
                var list = DATAPOOL.ROOT.Gacha_group
                    .Select(x => x.Value)
                    .Where(group => GachaDrawChack(group.tm_id))
                    .Where(x => tutorialGacha == null || x.ID != tutorialGacha.ID)
                    .OrderByDescending(x => x.priority)
                    .ThenBy(x => x.ID)
                    .Take(GACHA_LIMIT_NUM - 1)
                    .ToList();

                // The trial group is put in front, so it becomes tab 0. It was already kept out of
                // the priority list, so it cannot appear twice.
                if (tutorialGacha != null)
                {
                    gachaList.Add(tutorialGacha);
                }
                gachaList.AddRange(list);
            }
            else
            {
                // With priorities 10, 10 and 5 and IDs 8, 3 and 1, the order is ID 3, ID 8, then
                // ID 1.
                gachaList = DATAPOOL.ROOT.Gacha_group
                    .Select(x => x.Value)
                    .Where(group => GachaDrawChack(group.tm_id))
                    .OrderByDescending(x => x.priority)
                    .ThenBy(x => x.ID)
                    .Take(GACHA_LIMIT_NUM)
                    .ToList();
            }

            // ガチャリストをログに出力
            CodexUtil.DLog(string.Format("[ガチャリスト]::{0}", gachaList.Select(x => string.Empty + x.ID + ":" + x.gacha_group_title).ToResult()).Color(Color.yellow));

            return gachaList;
        }

        /// <summary>
        /// Opens the confirm dialog, passes it playedGachaData, and emits whatever the dialog's
        /// button stream emits. The click chain starts the draw only when that value is true.
        /// </summary>
        private IObservable<bool> GachaStartSequence()
        {
            return SingletonBase<ScreenManager>.Instance
                .ShowDialog(gachaComfirmDialog)
                .Select(go => go.GetComponent<GachaComfirmDialog>())
                .Do(dialog =>
                {
                    dialog.SetData(playedGachaData);
                })
                .SelectMany(dialog => dialog.OnClickButton());
        }

        protected override void ScreenAnimated()
        {
            base.ScreenAnimated();
            // Moves the tutorial on once the screen's open animation has finished.
            SingletonBase<TutorialController>.Instance.NextShow(false);
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        /// <summary>
        /// Wraps the coroutine so that the caller can wait on every group with WhenAll.
        /// </summary>
        private IObservable<Unit> FormatDataAsObservable(Gacha_group group)
        {
            return Observable.FromCoroutine(() => FormatData(group));
        }

        /// <summary>
        /// Runs after BeforeInitializeScreen, so FirstOpenPage and the guardian models already
        /// exist when the first camera is chosen.
        /// </summary>
        protected override void InitializeScreen()
        {
            //ガチャガチャ音だけ追加でロードしておく必要がある
            SingletonBase<SePlayer>.Instance.LoadAsync(210).StartAsCoroutine();

            // 最初に守護神を生成しておく
            Add3DObject(guardianLight1);
            Add3DObject(guardianLight2);

            // Shows the first guardian of the opening tab. If that tab is a mini view, it has no
            // entry and every guardian stays hidden.
            GGCameraChange(0, FirstOpenPage);

            // Publish with RefCount lets several subscribers share one subscription to the
            // animation-end stream.
            var onEndAnimationResult = AnimBase.onEndAnimation()
                .Publish()
                .RefCount();

            // When the "Result2Top" clip ends, the screen UI slides back in after a result.
            onEndAnimationResult
                .Where(clip => clip.name == "Result2Top")
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ADVShowUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE, true))
                .Subscribe()
                .AddTo(this);

            base.InitializeScreen();
        }

        public void GGCameraMoveX(int val)
        {
        }

        public void GGCameraMoveY(int val)
        {
        }

        /// <summary>
        /// Hides every guardian model in every entry, then shows only guardian number val for the
        /// tab with this index and plays motion 4 on it. Nothing is shown when the tab has no
        /// entry, or when that slot is empty or out of range. For example, GGCameraChange(1, 2)
        /// shows the second featured guardian of tab 2.
        /// </summary>
        public void GGCameraChange(int val, int index)
        {
            GGCameraList.ForEach(list =>
            {
                list.gcamera
                    .ForEach(go =>
                    {
                        if (go != null)
                        {
                            go.SetActive(false);
                        }
                    });
            });

            var data = GGCameraList.FirstOrDefault(x => x.index == index);
            if (data == null)
            {
                return;
            }

            // ElementAtOrDefault returns null when val is past the array's end, so an out-of-range
            // val shows nothing instead of throwing.
            var target = data.gcamera.ElementAtOrDefault(val);
            if (target == null)
            {
                return;
            }

            target.SetActive(true);

            // The component is read from the shown model. LoadGachaView adds it to every model it
            // creates.
            var gd = target.transform.GetComponent<PlayerGuardianController>();
            gd.SetVisibility(true);
            gd.PlayMotion(4);
        }

        /// <summary>
        /// Picks one state per group. DAILY wins when the group has a daily title and the daily
        /// flag is 1. Next comes TICKET, when the group has a ticket title and the user holds at
        /// least one of that ticket. Anything else becomes NORMAL. If the group has only ticket
        /// titles and no usable ticket, it is dropped: for example, a group whose titles are all
        /// type 5 with a ticket count of 0 returns before it is added.
        /// </summary>
        private IEnumerator FormatData(Gacha_group group)
        {
            var gachaTitleList = DATAPOOL.ROOT.Gacha_title.Select(x => x.Value)
                .ToArray();

            var gachaContent = gachaTitleList
                .Where(x => x.gacha_group_id == group.ID)
                .ToArray();

            // チケット
            var ticket = gachaContent.Where(x => x.consume_type == 5)
                .FirstOrDefault();

            // デイリー
            var daily = gachaContent.Where(x => x.consume_type == 2)
                .FirstOrDefault();

            // With no titles at all, All returns true. But ticket is then null, so the drop branch
            // is not reached and the group becomes NORMAL.
            var isTicketOnly = gachaTitleList
                .Where(x => x.gacha_group_id == group.ID)
                .All(x => x.consume_type == 5);

            var data = new GachaData();
            data.state = GACHA_STATE.EMPTY;
            data.group = group;
            data.titles = gachaContent;

            if (daily != null && DailyGachaCheck == 1)
            {
                data.state = GACHA_STATE.DAILY;
            }

            // This is checked only when the state is still EMPTY, so a daily draw that is
            // available hides the ticket state.
            if (ticket != null && data.state == GACHA_STATE.EMPTY)
            {
                item_ticket_t ticketData = GetTicketData(ticket);
                if (ticketData != null && ticketData.num > 0)
                {
                    data.state = GACHA_STATE.TICKET;
                    data.ticket = ticketData;
                }
                // 引けない場合、チケットチケット限定ガチャならスキップ
                else if (isTicketOnly)
                {
                    // Leaving here skips the GachaList.Add below, so the group gets no tab.
                    yield break;
                }
            }

            // どれにもあてはまらないとき
            if (data.state == GACHA_STATE.EMPTY)
            {
                data.state = GACHA_STATE.NORMAL;
            }

            // Groups are added to the list in the order this method completes for each one.
            GachaList.Add(data);
        }

        /// <summary>
        /// Hides whichever view is active, switches the guardian display, then shows the view for
        /// this index. A normal view keeps its own current guardian index. Any other view passes 0,
        /// which shows nothing because only normal views have guardian entries.
        /// </summary>
        private IObservable<Unit> ChangeView(int index)
        {
            IndexedItem<GachaData> data = GachaList.Indexed().FirstOrDefault(x => x.Index == index);

            // 今アクティブなやつだけ非アクティブにする
            var activeView = GachaViewDic
                .Select(x => x.Value.gameObject)
                .FirstOrDefault(go => go.activeSelf);

            // Only the first active view found is hidden. This assumes exactly one tab view is
            // visible at a time.
            activeView.SetActive(false);

            // 表示するビューに合わせてカメラを切り替える
            if (GachaViewDic[index].GetComponent<NormalGachaView>() != null)
            {
                // The normal view's current index picks which featured guardian becomes visible
                // after the switch.
                GGCameraChange(GachaViewDic[index].GetComponent<NormalGachaView>().GetCurrentIndex(), index);
            }
            else
            {
                GGCameraChange(0, index);
            }

            if (GachaViewDic.ContainsKey(index))
            {
                GachaViewDic[index].gameObject.SetActive(true);
                return Observable.Return(Unit.Default);
            }

            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Two phases. First every view is instantiated and its guardian models are loaded. Only
        /// after all of those loads complete does each view build its contents through CreateView.
        /// </summary>
        private IObservable<Unit> CreateGachaViews()
        {
            return GachaList
                .Indexed()
                .Select(data => LoadGachaView(data))
                .WhenAll()
                .SelectMany(_ => GachaList
                    .Indexed()
                    .Select(data => CreateGachaView(data))
                    .WhenAll())
                ;
        }

        /// <summary>
        /// Gacha type 3 (ticket) and type 2 (daily) both get a mini view with no guardians and
        /// return an empty stream. Every other type gets a normal view, and one 3D guardian is
        /// loaded for each positive id in featured_guardian. The view is added to the list and
        /// dictionary right away, while the camera entry is added only when all of its models have
        /// loaded.
        /// </summary>
        private IObservable<Unit> LoadGachaView(IndexedItem<GachaData> data)
        {
            CodexUtil.WLog(data.Element.group.gacha_group_title);
            // The view type comes from the group's gacha_type, not from the state chosen in
            // FormatData.
            var tickettype = data.Element.group.gacha_type == 3;
            var dailytype = data.Element.group.gacha_type == 2;

            if (tickettype)
            {
                var instant = this.TabContents.Add(MiniGachaView);
                var mgv = instant.GetComponent<MiniGachaView>();

                IGachaCellList.Add(mgv);
                GachaViewDic.Add(data.Index, mgv.gameObject);
            }
            else
            {
                if (dailytype)
                {
                    var instant = this.TabContents.Add(MiniGachaView);
                    var mgv = instant.GetComponent<MiniGachaView>();

                    IGachaCellList.Add(mgv);
                    GachaViewDic.Add(data.Index, mgv.gameObject);
                }
                else
                {
                    var instant = this.TabContents.Add(NormalGachaView);
                    var ngv = instant.GetComponent<NormalGachaView>();

                    ngv.ParentScreen = this;
                    ngv.ViewIndex = data.Index;

                    IGachaCellList.Add(ngv);
                    GachaViewDic.Add(data.Index, ngv.gameObject);

                    // The array has GUARDIAN_LIMIT_NUM slots. Each guardian is stored at its
                    // position among the positive ids.
                    var ggcdata = new GachaGCamera();
                    ggcdata.gcamera = new GameObject[GUARDIAN_LIMIT_NUM];

                    //守護神カメラ追加
                    var guardianCameraLoad = data.Element.group.featured_guardian
                        .Where(id => id > 0)
                        .Indexed()
                        .ToObservable()
                        .SelectMany(id =>
                        {
                            var gdid = id.Element;
                            // Ids of 0 or below are filtered out before indexing. So for [0, 12,
                            // 15], id 12 sits at x = 0 and id 15 at x = 140, side by side along x.
                            var posX = id.Index * GGCAMERA_DIFF_X;
                            var posY = data.Index * GGCAMERA_DIFF_Y;
                            ggcdata.index = data.Index;
                            var gg = new PlayerGuardianInfo(new GachaGd_t(gdid));

                            return AssetLoader.fromAB<GameObject>(gg.prefab3d)
                                .ForEachAsync(res =>
                                {
                                    var gdcam = Add3DObject(res);
                                    gdcam.SafeAddComponent<PlayerGuardianController>().SetVisibility(false);
                                    gdcam.transform.position = new Vector3(posX, 0, 0);
                                    // Each model starts hidden. Only GGCameraChange makes one
                                    // visible.
                                    ggcdata.gcamera[id.Index] = gdcam;

                                    // A camera is attached to each model, turned 180 degrees to
                                    // face it, and set to render into the shared texture.
                                    var cam = gdcam.Add(gachaCameraRes, TransformCloneType.Origin);
                                    cam.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                                    cam.GetComponent<ScreenGuardianCamera>().SetTargetGuardianModel(gdcam, gg.sd, setting.screen_key);
                                    cam.GetComponent<Camera>().targetTexture = gTexture;
                                });
                        });

                    // The entry is added only after every model load has finished. GGCameraChange
                    // called before that finds no entry for this tab.
                    return Observable.WhenAll(guardianCameraLoad)
                        .ForEachAsync(_ =>
                        {
                            GGCameraList.Add(ggcdata);
                        });
                }
            }

            // Mini views have nothing to load, so an empty stream lets WhenAll finish at once.
            return Observable.Empty<Unit>();
        }

        /// <summary>
        /// Looks up the cell by tab index. This works because LoadGachaView appends cells in the
        /// same index order.
        /// </summary>
        private IObservable<Unit> CreateGachaView(IndexedItem<GachaData> data)
        {
            var lastObj = IGachaCellList[data.Index];

            if (lastObj == null)
            {
                return Observable.Return(Unit.Default);
            }

            return Observable.FromCoroutine(() => lastObj.CreateView(data.Element));
        }

        /// <summary>
        /// Colliders taller than 4 get a scale of 1 plus a tenth of their height; all others get
        /// 1.7. For example, a height of 6 gives 1.6, and a height of 3 gives 1.7.
        /// </summary>
        private void ColiderToScale(GameObject guardian)
        {
            var box = guardian.GetComponent<BoxCollider>();

            if (box.size.y > TARGET_COLIDER_SIZE)
            {
                var offset = box.size.y * 0.1f;
                guardian.transform.localScale = new Vector3(1 + offset, 1 + offset, 1 + offset);
            }
            else
            {
                guardian.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
            }
        }

        /// <summary>
        /// Turns on one tab per GachaList entry, up to five, and labels each tab with its group's
        /// first title. The index returned is the position among the active tabs. It matches the
        /// GachaList index because tabs are turned on from 0 upward, as long as the unused tabs
        /// start out inactive.
        /// </summary>
        private IndexedItem<Toggle>[] SetUpTab()
        {
            foreach (var x in GachaList.Indexed())
            {
                if (x.Index + 1 > GACHA_LIMIT_NUM){
                    continue;
                }

                Tabs[x.Index].gameObject.SetActive(true);
                TabNames[x.Index].text = GachaList[x.Index].titles.FirstOrDefault().title;
            }

            // The active tabs are collected after the loop, so any tab already active in the scene
            // would shift these indices.
            return Tabs
                .Where(t => t.gameObject.activeSelf)
                .Indexed()
                .ToArray();
        }

        public IObservable<Unit> UpdateView()
        {
            // Emits a single value and does nothing else.
            return Observable.Return(Unit.Default);
        }

        private item_ticket_t GetTicketData(Gacha_title title)
        {
            // Returns the first ticket whose id matches the title's consume item, or null when the
            // user holds none.
            return DATAPOOL.ROOT.item_ticket.FirstOrDefault(x => x.id == title.consume_item_id);
        }

        /// <summary>
        /// A time id of 0 means no time window, so the draw is allowed. Otherwise the draw is
        /// allowed unless CheckEvent returns -1.
        /// </summary>
        private bool GachaDrawChack(int tmID)
        {
            int check = 0;
            if (tmID != 0)
            {
                check = TimeUtils.CheckEvent(DATAPOOL.ROOT.Timemanagement.findById(tmID));
            }

            return check != -1;
        }

        private IObservable<GachaData> OnClickGachaButtonAsObservable()
        {
            // Merges the click streams of the cells present now. Cells added later are picked up
            // because the Count watcher in BeforeInitializeScreen calls ClickStream again.
            return IGachaCellList.Select(cell => cell.OnClickGachaButtonAsObservable()).Merge()
                ;
        }

        /// <summary>
        /// Subscribes the whole draw flow and is called again each time the cell count changes. A
        /// click stores its data and saved group id. The draw checks run next, then the confirm
        /// dialog. If that returns true, buttons are locked and the discharge request is sent. When
        /// the request succeeds, the tutorial step, production setup, UI hide and start animation
        /// follow.
        /// </summary>
        private void ClickStream()
        {
            // Used when the discharge request fails. Besides the error dialog, it turns the
            // buttons and the history button back on, because they were turned off before the
            // request.
            Action<Exception> onError = (ex) =>
            {
                var errorPopup = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
                SingletonBase<ScreenManager>.Instance.HideConnecting();
                SingletonBase<ScreenManager>.Instance.ShowDialog(errorPopup, new ConnectionErrorDialogParams(ex.Message))
                   .SelectMany((error) =>
                   {
                       return error
                       .GetComponent<ConnectionErrorDialog>()
                       .SetDialogObservable(null);
                   })
                   .StartAsCoroutine();
                IGachaCellList.ForEach(gt => gt.SetActiveGachaButtons(true));
                GachaHistoryButton.enabled = true;
            };

            // Disposes the earlier subscription, so clicks are not handled twice after a
            // resubscribe.
            Dispose();

            gachaDisposable = OnClickGachaButtonAsObservable()
                .Do(gData =>
                {
                    playedGachaData = gData;
                    // GachaGrabCheck reads this saved id, so it must be set before the check step
                    // runs.
                    TemporarilySaved.selectedGachaId = gData == null ? 0 : gData.group.ID;
                    CodexUtil.DLog(string.Format("[TemporarilySaved.selectedGachaId]  :{0}", TemporarilySaved.selectedGachaId));
                })
                .SelectMany(_ => GachaGrabCheck())
                .CatchIgnore<bool, Exception>(ex =>
                {
                    // An error in the check shows the dialog and ends the stream. Repeat then
                    // subscribes again, so clicks keep working after a failure.
                    var errorPopup = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
                    SingletonBase<ScreenManager>.Instance.HideConnecting();
                    SingletonBase<ScreenManager>.Instance.ShowDialog(errorPopup, new ConnectionErrorDialogParams(ex.Message))
                       .SelectMany((error) =>
                       {
                           return error
                           .GetComponent<ConnectionErrorDialog>()
                           .SetDialogObservable(null);
                       })
                       .StartAsCoroutine();
                })
                .Repeat()
                .Where(result => result)
                .SelectMany(_ => GachaStartSequence())
                .Subscribe(result =>
                {
                    if (result)
                    {
                        // Buttons are locked before the request so that a second tap cannot send a
                        // second draw.
                        IGachaCellList.ForEach(gt => gt.SetActiveGachaButtons(false));
                        GachaHistoryButton.enabled = false;

                        // ガチャのAPIをたたく
                        ObservableJRpc.GetDischarge(playedGachaData.title.ID)
                        .CatchIgnore<DATAPOOL, Exception>(ex =>
                            {
                                onError(ex);
                            })
                        .SelectMany(_ =>
                            {
                                if (SingletonBase<TutorialController>.Instance.isTutorial())
                                {
                                // お試しの場合
                                SingletonBase<TutorialController>.Instance.ReportTutorialGachaStep();
                                    SingletonBase<TutorialController>.Instance.NextShow(false);
                                }
                                return Observable.ReturnUnit();
                            })
                       .SelectMany(_ => GachaProduction.SetUp())
                       .Do(_ =>
                       {
                           // After this point, the back key no longer leaves the screen.
                           IsGachaTopState = false;
                       })
                       .Do(_ => SingletonBase<ScreenManager>.Instance.ADVHideUIAnimation(CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE))
                       .Do(_ => SingletonBase<ScreenManager>.Instance.DrawChangeHeader(false))
                       .Do(_ => AnimBase.animator.SetTrigger("GachaStart"))
                       .Subscribe()
                       .AddTo(gameObject);
                    }
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// ガチャを回せるかチェックする
        /// </summary>
        /// <returns></returns>
        private IObservable<bool> GachaGrabCheck()
        {
            //守護神とギアの所持数
            var HaveGuardian = DATAPOOL.ROOT.HaveGuardians() != null ? DATAPOOL.ROOT.HaveGuardians().Count : 0;
            // The checks run in order: total guardians, then total gears for gacha type 3, then
            // the group's time window. The first one that fails replaces the result with its
            // dialog.
            var HaveGear = DATAPOOL.ROOT.HaveGears() != null ? DATAPOOL.ROOT.HaveGears().Count : 0;

            //所持守護神数が総数を超えているとき
            if (UserData.GuardianMax() < HaveGuardian)
            {
                // Blocks only when the guardian count is strictly over the maximum. For example, a
                // maximum of 100 with 100 owned passes, while 101 owned opens the shortage dialog.
                return SingletonBase<ScreenManager>.Instance
                    .ShowDialog("NewLayoutDialog")
                    .Select(go => go.GetComponent<NewLayoutDialog>())
                    .SelectMany(dialog =>
                    {
                        // ダイアログ表示
                        dialog.type = NewLayoutDialog.NL_DIALOG_TYPE.GUARDIAN_SHORTAGE;
                        return dialog.OnClickButtons();
                    });
            }

            //ギア用の所持チェック
            var gashda = DATAPOOL.ROOT.Gacha_group.findById(TemporarilySaved.selectedGachaId);
            // The group is found by the id saved at click time. An unknown id skips the gear and
            // period checks and allows the draw.
            if (gashda != null)
            {
                if (gashda.gacha_type == 3)
                {
                    //所持ギア数が総数を超えているとき
                    if (UserData.GearMax() < HaveGear)
                    {
                        return SingletonBase<ScreenManager>.Instance
                            .ShowDialog("NewLayoutDialog")
                            .Select(go => go.GetComponent<NewLayoutDialog>())
                            .SelectMany(dialog =>
                            {
                                // ダイアログ表示
                                dialog.type = NewLayoutDialog.NL_DIALOG_TYPE.GEAR_SHORTAGE;
                                return dialog.OnClickButtons();
                            });
                    }
                }

                // お試しガチャ限定判定
                if (!GachaDrawChack(gashda.tm_id))
                {
                    // The draw's period has closed. A common dialog is shown, its result becomes
                    // false so the draw does not start, and the dialog is closed.
                    var dialogcommon = DATAPOOL.ROOT.Dialogcommon.findById(39);

                    return ObservableDialog.Create(dialogcommon)
                        .Select(_ => false)
                        .Do(_ => SingletonBase<ScreenManager>.Instance.CloseDialog(false));
                }
            }

            // Every check passed, so the draw may go ahead.
            return Observable.Return(true);
        }

        /// <summary>
        /// Disposes only the draw-click subscription. The others end through AddTo when the
        /// GameObject is destroyed.
        /// </summary>
        private void Dispose()
        {
            if (gachaDisposable != null)
            {
                gachaDisposable.Dispose();
            }
        }

        protected override void OnDestroy()
        {
            gTexture = null;
            // Drops the camera entries so that no guardian model stays referenced after the screen
            // is destroyed.
            GGCameraList.Clear();
            base.OnDestroy();
        }

        public override void OnBackKeyPressed()
        {
            base.OnBackKeyPressed();

            // While a production or result is showing, the back key leaves the screen in place.
            if (IsGachaTopState)
            {
                SetNextScreen(49).StartAsCoroutine();
            }
        }
    }
}
