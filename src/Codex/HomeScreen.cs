/*
 * Builds and runs the home screen. BeforeInitializeScreen loads sprite sheets and server data,
 * prepares the view, syncs the push token, prepares the login bonus and runs achievement checks.
 * InitializeScreen then wires every button and menu key to a screen change or dialog.
 * ViewDidAppear either jumps straight to another screen, as chosen by
 * TemporarilySaved.home_option_id, or fades the UI in and runs CheckEvent. CheckEvent chains the
 * promo dialog, the login bonus and the notice dialog. Two fields carry state between these
 * phases: loginprefab, which is loaded once and used once, and isInitialize, which is set at load
 * and cleared after the notice is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.ScreenManagement;
using System.Collections;
using UniRx;
using Unity.Linq;
using DG.Tweening;
using Datapool;
using Datapool.Staticdata;
using System.Linq;
using System;
using Codex;
using Codex.JRpc;
using daltalor;

namespace Codex
{
    public class HomeScreen : ScreenBase
    {

        //ログインボーナス更新時間
        public const long NEXT_LOGINBONUS_TIME = 300L;

        #region SerializeField
        [SerializeField] private Text PlayerName;
        /// <summary>
        /// Turned on while the login bonus object is alive and off once it is gone.
        /// </summary>
        [SerializeField] private GameObject screenmask;        // スクリーンを無効化するマスク

        [SerializeField] private Button InfoButton;
        [SerializeField] private Button PresentButton;
        [SerializeField] private Button TrophyButton;
        [SerializeField] private Button FriendButton;
        [SerializeField] private Button OtherButton;
        [SerializeField] private Button RankingButton;
        /// <summary>
        /// Shown only when IsEnableNoticeImage finds a maintenance notice.
        /// </summary>
        [SerializeField] private GameObject TopicText;

        [SerializeField] private BannerScroller BannerContents;

        /// <summary>
        /// Initialized during BeforeInitializeScreen. IsTalkOK is true only between ViewDidAppear
        /// and ViewDidDisappear, and a tap on TapButton calls UpdateView(true).
        /// </summary>
        [SerializeField] private HomeCharacterController HC_Controller;     // 背景
        [SerializeField] private Button TapButton;                          // タップボタン

        [SerializeField] private Button StoryButton;
        [SerializeField] private Button EventButton;
        [SerializeField] private Button MultiButton;

        [SerializeField] private Image BG;
        /// <summary>
        /// Badge templates: BadgeOriginal is the event quest marker, BadgeNumOriginal is the
        /// counted badge on trophy, friend and present, and BadgeNewOriginal is the event marker.
        /// </summary>
        [SerializeField] private GameObject BadgeOriginal;              //バッジ
        [SerializeField] private GameObject BadgeNumOriginal;           //バッジ(数字付き)
        [SerializeField] private GameObject BadgeNewOriginal;           //バッジ（new付き
        /// <summary>
        /// Faded by HideUI, which also toggles its raycast blocking.
        /// </summary>
        [SerializeField] private CanvasGroup cGroup;
        #endregion // SerializeField メンバ

        /// <summary>
        /// Assigned only outside the tutorial and only when login bonus data exists. LoginBonusPlay
        /// instantiates it and sets it back to null, so the bonus plays at most once per load.
        /// </summary>
        GameObject loginprefab;

        /// <summary>
        /// Set when the screen Argument is a bool. CheckEvent reads it to decide whether to show
        /// the notice dialog, then clears it.
        /// </summary>
        private bool isInitialize;

        #region ScreenBase 継承メンバ
        // 初期化処理
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {

            // For values 1 and 2, ViewDidAppear pushes another screen and turns touch back on when
            // that push completes.
            if (TemporarilySaved.home_option_id != 0)
            {
                TouchEventKill(true);
            }

            // Both sheets load in parallel, and WhenAll waits until each has finished.
            var sheet1 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.HOME, this);
            var sheet2 = SpriteLoader.LoadSpriteSheet("LoginBonus", this);

            // リソース取得
            yield return this.StartCoroutineAsObservable(
                Observable.WhenAll(sheet1, sheet2)
                );

            // The present, notice and trophy requests run one after another, each awaited before
            // the next starts.
            yield return this.StartCoroutineAsObservable( //手持ち送信アイテム
                ObservableJRpc.GetPresentList().AsUnitObservable());

            yield return this.StartCoroutineAsObservable( //お知らせ
                ObservableJRpc.GetInfoData());

            yield return this.StartCoroutineAsObservable( //称号リスト
                ObservableJRpc.GetTrophyList()
                );

            // The character controller is fully initialized before SetUpView runs.
            yield return this.StartCoroutineAsObservable(
                Observable.FromCoroutine(()=>HC_Controller.Initialize()));

            yield return this.StartCoroutineAsObservable(
                Observable.FromCoroutine(() => SetUpView()));


            // The `is bool` test already excludes null. Any bool value, true or false, sets the
            // flag.
            if (Argument != null && Argument is bool)
            {
                //ログイン画面から立ち上がったか立ち上がらないか
                isInitialize = true;
            }

            if (isInitialize)
            {
                yield return this.StartCoroutineAsObservable(ObservableJRpc.GetBridgeUserInfo()); //ブリッジ連携情報
            }


            long currenttime = TimeUtils.GetUnixTime(TimeUtils.GetLocalDate());

            // The token is sent only when it differs from the stored one. The stored copy is
            // updated after the send returns, so a visit that never reaches that line sends the
            // token again next time.
            TemporarilySaved.pushToken = daltalor.PushNotification.GetPushToken();
            CodexUtil.DLog("pushToken:"+TemporarilySaved.pushToken);
            if (!TemporarilySaved.pushToken.Equals(PlayerPrefsData.PushToken))
            {
                yield return this.StartCoroutineAsObservable(ObservableJRpc.SendPushToken());
                PlayerPrefsData.PushToken = TemporarilySaved.pushToken;
            }


            // Login bonus handling is skipped during the tutorial. Data is requested only when
            // none is cached, and the prefab is loaded only if data exists after that request.
            if (!SingletonBase<TutorialController>.Instance.isTutorial())
            {
                if (DATAPOOL.ROOT.loginbonus_get.NullOrEmpty())
                {
                    yield return this.StartCoroutineAsObservable(
                        ObservableJRpc.GetLoginData()
                        );
                }

                if (!DATAPOOL.ROOT.loginbonus_get.NullOrEmpty())
                {
                    yield return this.StartCoroutineAsObservable(
                        AssetLoader.fromAB<GameObject>("Screen/Home/LoginBonus.prefab")
                        .Do((GameObject go) => { loginprefab = go; })
                        );
                }
            }

            // Achievement checks run before the badge refresh so the refresh sees their effects.
            HomeAchievement();

            SingletonBase<ScreenManager>.Instance.UpdateBadge();
        }

        // 初回通信要求内容
        public override IEnumerator InitialRequestData()
        {
            // Nothing is requested here; all loading happens in BeforeInitializeScreen.
            yield break;
        }

        // 初期化処理
        protected override void InitializeScreen()
        {
            SingletonBase<ScreenManager>.Instance.SetTipsView(false, true);

            //お知らせ
            InfoButton.OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog("NoticeBase", null, false))
                .Subscribe()
                .AddTo(gameObject);

            //プレゼントボタン
            PresentButton.OnClickAsObservable().Subscribe(_ =>
            {

                // Each menu button follows the same pattern. It shows the black tips view, calls
                // SetNextScreen with a screen id, and hides the black view in Do once the new
                // screen's GameObject arrives.
                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(true);

                this.StartCoroutineAsObservable(
                    SingletonBase<ScreenManager>.Instance.SetNextScreen(58).Do((GameObject __) =>
                        {
                            SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                        })
                );


            }).AddTo(this);

            //称号
            TrophyButton.OnClickAsObservable().Subscribe(_ =>
            {

                // Same pattern as the present button, using screen id 86.
                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(true);

                this.StartCoroutineAsObservable(
                    SingletonBase<ScreenManager>.Instance.SetNextScreen(86).Do((GameObject __) =>
                    {
                        SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                    })
                );

            }).AddTo(this);


            //フレンド
            FriendButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Same pattern, using screen id 55.
                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(true);

                this.StartCoroutineAsObservable(
                        SingletonBase<ScreenManager>.Instance.SetNextScreen(55).Do((GameObject __) =>
                        {
                            SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                        })
                ); 
            }).AddTo(this);

            //ランキング
            RankingButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Same pattern, using screen id 87.
                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(true);

                this.StartCoroutineAsObservable(
                    SingletonBase<ScreenManager>.Instance.SetNextScreen(87).Do((GameObject __) => 
                        {
                            SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                        })
                );

            }).AddTo(this);

            //設定
            OtherButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Same pattern, using screen id 65.
                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(true);

                this.StartCoroutineAsObservable(
                    SingletonBase<ScreenManager>.Instance.SetNextScreen(65).Do((GameObject __) =>
                    {
                        SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                    })
                );

            }).AddTo(this);

            //冒険ボタン
            StoryButton.OnClickAsObservable().Subscribe(_ =>
            {

                // Unlike the other buttons, the black tips view is cleared only in the tutorial,
                // where the tutorial also advances to its next step. Outside the tutorial this
                // handler never clears it.
                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(true);

                this.StartCoroutineAsObservable(
                    SingletonBase<ScreenManager>.Instance.SetNextScreen(15).Do((GameObject __) =>
                        {
                            if (SingletonBase<TutorialController>.Instance.isTutorial())
                            {
                                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                                SingletonBase<TutorialController>.Instance.NextShow(false);
                            }
                        })
                );

            }).AddTo(gameObject);

            //イベントボタン
            EventButton.OnClickAsObservable().SelectMany(_ =>
                SingletonBase<ScreenManager>.Instance.PushScreen(41)
            ).Subscribe().AddTo(gameObject);

            //マルチボタン
            MultiButton.OnClickAsObservable().SelectMany(_ =>
            {
                // These buttons push screens on top of home instead of replacing it. Event uses 41
                // and Multi uses 40, the same ids reached through the menu keys and
                // home_option_id.
                return SingletonBase<ScreenManager>.Instance.PushScreen(40);
            }).Subscribe().AddTo(gameObject);
            //ホームをタップしたとき
            TapButton.OnClickAsObservable().Subscribe(_ =>
            {

                // Every tap on the background asks the character view to update.
                HC_Controller.UpdateView(true);

            }).AddTo(gameObject);

            // Each menu key is logged. EVENT_SELECT pushes screen 41 and MATCHING_SEARCH_SETTING
            // pushes screen 40; other keys are ignored here.
            OnClickMenuSubject()
                .Do(key => Debug.Log("/***************************[" + name + "]" + key))
                .Subscribe(key =>
                {
                    if (key == CONSTPARAM.Screensetting.ENUM_screen_key.EVENT_SELECT)
                    {
                        this.StartCoroutineAsObservable(
                            SingletonBase<ScreenManager>.Instance.PushScreen(41)
                        );
                    }
                    else if (key == CONSTPARAM.Screensetting.ENUM_screen_key.MATCHING_SEARCH_SETTING)
                    {
                        this.StartCoroutineAsObservable(
                            SingletonBase<ScreenManager>.Instance.PushScreen(40)
                        );
                    }
                })
                .AddTo(gameObject);

        }

        // 表示処理
        public override void ViewDidAppear()
        {

            // Character talk is allowed only while the screen is visible.
            HC_Controller.IsTalkOK = true;

            // A value of 1 pushes screen 41 and a value of 2 pushes screen 40, and touch is
            // re-enabled once the push finishes. These branches skip the UI fade-in and
            // CheckEvent.
            if (TemporarilySaved.home_option_id == 1)
            {
                this.StartCoroutineAsObservable(SingletonBase<ScreenManager>.Instance.PushScreen(41),
                   (obj) =>
                   {
                       TouchEventKill(false);
                   });
            }
            else if (TemporarilySaved.home_option_id == 2)
            {
                this.StartCoroutineAsObservable(SingletonBase<ScreenManager>.Instance.PushScreen(40),
                   (obj) =>
                   {
                       TouchEventKill(false);
                   });
            }
            else
            {
                // Default path: fade the UI in and make it clickable, then retry any incomplete
                // purchase.
                this.StartCoroutineAsObservable(HideUI(true));
                if (PurchaseManager.Instance.CheckInCompleteTransaction())
                {
                    CodexUtil.DLog("MapScreen.PurchaseManager.Instance.RetryInCompleteTransaction");

                    // The commit subscription is made before the retry starts, so a completed
                    // retry refreshes the header coin count.
                    PurchaseManager.Instance.OnCommitPurchaseObservable().Subscribe(_ =>
                        {
                            CodexUtil.WLog("Update Coin");
                            SingletonBase<ScreenManager>.Instance.UpdateHeaderStatusCointNum();
                        }).AddTo(this);

                    StartCoroutine(PurchaseManager.Instance.RetryInCompleteTransaction());
                }
                // Runs the promo dialog, login bonus and notice dialog in sequence.
                StartCoroutine(CheckEvent());
            }
            // Reset on every appear, so a requested jump happens only once.
            TemporarilySaved.home_option_id = 0;

            // Badges are refreshed on every appear, not only at load.
            UpdateBadgeEnable();
            base.ViewDidAppear();
        }

        // スクリーンが非表示になる前に呼ばれる
        public override void ViewDidDisappear()
        {
            // Stops character talk while the screen is hidden.
            HC_Controller.IsTalkOK = false;
            base.ViewDidDisappear();
        }

        public override IEnumerator ScreenPushAwake()
        {
            // When another screen is pushed over home, the UI fades out and stops taking raycasts.
            // ViewDidAppear's default path fades it back in.
            yield return this.StartCoroutineAsObservable(HideUI(false));

            yield return base.ScreenPushAwake();
        }
        public override IEnumerator ScreenSetAwake()
        {
            // Sets the background image to black before the base behaviour runs.
            BG.color = Color.black;
            return base.ScreenSetAwake();
        }
        #endregion // ScreenBase 継承メンバ

        #region UIイベントハンドラ

        private IEnumerator SetUpView()
        {
            // Fills the player name and badges, then the maintenance topic, banners and background
            // music.
            PlayerName.text = DATAPOOL.ROOT.userdata.name;

            UpdateBadgeEnable();

            TopicText.SetActive(IsEnableNoticeImage());

            #region NoticeButton
            // Keeps banners whose tm_id passes CheckDisplay and orders them by priority, highest
            // first, then by ID, highest first. Example: banners with priority 5 and IDs 3 and 7
            // come out as ID 7, then ID 3, then any priority 4 banner.
            BannerInfo[] bannerList = DATAPOOL.ROOT
                                              .Homebanner
                                              .Select(x => x.Value)
                                              .Where(x => x.tm_id.CheckDisplay())
                                              .OrderByDescending(x => x.priority)
                                              .ThenByDescending(x => x.ID)
                                              .Select(value => new BannerInfo(value))
                                              .ToArray();

            yield return this.StartCoroutineAsObservable(
               Observable.FromCoroutine(() => BannerContents.SetUp(bannerList))
            );
            #endregion
            // Loop playback starts only after the track for Bgm record 6 has finished loading.
            Bgm bgmData = DatapoolFinderEx.findById(DATAPOOL.ROOT.Bgm, 6);

            yield return this.StartCoroutineAsObservable(
                SingletonBase<BGMPlayer>.Instance.LoadLoop(bgmData.name).ToObservable()
            );
            SingletonBase<BGMPlayer>.Instance.LoopPlayStart();

        }

        //ログインボーナス演出を流す。
        private IEnumerator LoginBonusPlay(IObserver<bool> observer)
        {
            // Reports false when the bonus was played and true when there was nothing to play.
            // CheckEvent treats true as permission to show the notice dialog.
            if (loginprefab != null)
            {
                // インスタンス化してシーンに登録
                GameObject temp = SingletonBase<ScreenManager>.Instance.gameObject.Add(loginprefab);
                // Cleared right after instantiation, so a second call takes the else branch.
                loginprefab = null;
                temp.GetComponent<LoginManager>().Initialize(null);

                // Fades the overlay to half-transparent black over 0.5 seconds. The wait below
                // matches that duration before the screen mask goes up.
                temp.GetComponent<Image>().DOColor(new Color(0, 0, 0, 0.5f), 0.5f);

                yield return new WaitForSeconds(0.5f);

                this.screenmask.SetActive(true);

                // Polls once per frame. Unity's overloaded null check turns true once the bonus
                // object has been destroyed.
                while (temp != null)
                {
                    yield return null;
                }
                this.screenmask.SetActive(false);

                observer.OnNext(false);
                observer.OnCompleted();

            }
            else
            {
                observer.OnNext(true);
                observer.OnCompleted();
            }

        }

        //お知らせが表示できるかどうか。
        private bool IsEnableNoticeImage()
        {
            // Each level is null-checked. The result is true only if at least one entry is a
            // maintenance notice, and an empty entry list gives false.
            if (DATAPOOL.ROOT.information_get != null &&
               DATAPOOL.ROOT.information_get.responseBody != null &&
               DATAPOOL.ROOT.information_get.responseBody.entry != null
            )
            {
                return DATAPOOL.ROOT.information_get.responseBody.entry.Any(e => e.GetNoticeType() == PrefData.noticeType.MAINTENANCE);
            }
            return false;
        }

        //バッジの表示が可能であれば表示する。
        private void UpdateBadgeEnable()
        {
            // Each badge type is set when its count is nonzero and removed when it is zero. The
            // event button carries two badges with different keys and offsets, so both can show at
            // once.
            if (CodexUtil.GetBadgeNum(BADGE_TYPE.EVENT) != 0)
            {
                EventButton.gameObject.SetBagde(BadgeNewOriginal, new Vector2(-35f, 70f), 0, "Badge");
            }
            else
            {
                EventButton.gameObject.DeleteBagde("Badge");
            }

            if (CodexUtil.GetBadgeNum(BADGE_TYPE.EVENT_QUEST) != 0)
            {
                EventButton.gameObject.SetBagde(BadgeOriginal, new Vector2(85f, 70f), 0, "EVENT_QUEST");
            }
            else
            {
                EventButton.gameObject.DeleteBagde("EVENT_QUEST");
            }

            // Count badges pass the number itself, for example 3 unclaimed trophies shows 3.
            int num = CodexUtil.GetBadgeNum(BADGE_TYPE.TROPHY);
            if (num != 0)
            {
                TrophyButton.gameObject
                            .SetBagde(BadgeNumOriginal, new Vector2(12.2f, -6.1f), num, "Badge");
            }
            else
            {
                TrophyButton.gameObject.DeleteBagde("Badge");
            }

            int friendNum = CodexUtil.GetBadgeNum(BADGE_TYPE.FRIEND);
            if (friendNum != 0)
            {
                FriendButton.gameObject
                            .SetBagde(BadgeNumOriginal, new Vector2(12.2f, -6.1f), friendNum, "Badge");
            }
            else
            {
                FriendButton.gameObject.DeleteBagde("Badge");
            }

            int presentNum = CodexUtil.GetBadgeNum(BADGE_TYPE.PRESENT);
            if (presentNum != 0)
            {
                PresentButton.gameObject
                             .SetBagde(BadgeNumOriginal, new Vector2(12.2f, -6.1f), presentNum, "Badge");
            }
            else
            {
                PresentButton.gameObject.DeleteBagde("Badge");
            }
        }

        //実績処理
        private void HomeAchievement()
        {
            // Runs each achievement check in turn, and none of them take arguments.
            AchievementManager.CheckAchievementSerialLogin();

            AchievementManager.CheckAchievementTotalLogin();

            AchievementManager.CheckAchievementFriendPoint();

            AchievementManager.CheckAchievementQuestClear();

            AchievementManager.CheckAchievementMining();

            AchievementManager.CheckAchievementEvolve();

            AchievementManager.CheckAchievementTransmigrate();

            AchievementManager.CheckAchievementCreate();

            AchievementManager.CheckAchievementLuckyMan();

            AchievementManager.CheckAchievementRegistBook();

            AchievementManager.CheckAchievementSuppression100();
        }

        private IObservable<Unit> HideUI(bool isActive)
        {
            // true shows the UI, false hides it. Raycast blocking changes at once, and the
            // returned observable completes when the 0.5-second fade ends.
            if (isActive)
            {
                cGroup.blocksRaycasts = true;
                return cGroup.DOFade(1.0f, 0.5f).onCompleteAsObservable().AsUnitObservable();
            }
            cGroup.blocksRaycasts = false;
            return cGroup.DOFade(0.0f, 0.5f).onCompleteAsObservable().AsUnitObservable();
        }

        //App更新Promo
        private IEnumerator OpenPromoDialog()
        {
            // Shown at most once per setting of the flag, since the flag is cleared before the
            // dialog opens.
            if (!TemporarilySaved.isPlayPromo)
            {
                yield break;
            }
            TemporarilySaved.isPlayPromo = false;

            string appVersionName = ApplicationVersion.GetAppVersionName();

            GameObject reviewPromoDialog = null;
            bool buttonResult = false;
            yield return this.StartCoroutineAsObservable(SingletonBase<ScreenManager>.Instance.ShowDialog("ReviewPromoDialog", "review_0001")
                , (result) => reviewPromoDialog = result);

            // The app version is recorded whatever the user answers. The review page opens only
            // when the dialog reports true.
            ReviewPromoDialog dialog = reviewPromoDialog.GetComponent<ReviewPromoDialog>();
            yield return this.StartCoroutineAsObservable(dialog.OnClickButtonsAsObservable()
                , (result) => { buttonResult = result; });

            PlayerPrefsData.AppReviewVersion = appVersionName;
            if (buttonResult)
            {
                Application.OpenURL(DatapoolApi.GOOGLE_PLAY_REVIEW_URL);
            }
        }

        // イベントチェック
        IEnumerator CheckEvent()
        {

            // Order matters: the promo dialog, then the login bonus, then the notice dialog, so no
            // two of them overlap.
            yield return StartCoroutine(OpenPromoDialog());

            bool isPlayNotice = false;
            yield return this.StartCoroutineAsObservable(
                Observable.FromCoroutine<bool>(observer => LoginBonusPlay(observer))
                , (result) => isPlayNotice = result);

            //Received is done at login.
            if (isPlayNotice && isInitialize)
            {
                this.StartCoroutineAsObservable(SingletonBase<ScreenManager>.Instance.ShowDialog("NoticeBase", null, false));
                isInitialize = false;
            }
        }

        protected override void OnDestroy()
        {
            // Drops the prefab reference if the bonus never played.
            loginprefab = null;
            base.OnDestroy();
        }
        #endregion // UIイベントハンドラ
    }
}
