/*
 * Drives the startup loading screen: static data is loaded and the player logged in, then either a
 * large asset bundle download runs or the flow goes straight to choosing the first real screen.
 * Start runs these steps in order and checks free storage before any download. AssetBundleDownLoad
 * wires the downloader's events to the progress bar and file counter, and its completion handler
 * calls NextScreen. NextScreen runs a shared chain of player data requests, then opens the
 * tutorial, a battle resume prompt or the team screen. The download counters are shared by
 * UpdateProgress and the download event handlers.
 */
namespace Codex
{
    using Ionic.Zip;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class TipsDownloadScreen : ScreenBase
    {
        /// <summary>
        /// Minimum free storage in megabytes; Start divides the free byte count by 1024 * 1024
        /// before comparing against it.
        /// </summary>
        private const long NEED_STORAGE_SIZE = 500L;
        /// <summary>
        /// Total bundle count from the downloader's start event, used both as the progress
        /// denominator and in the "done/total" file counter text.
        /// </summary>
        private int TotalDownloadContentsNum;
        /// <summary>
        /// Count of bundles that have finished loading, incremented once per bundle-loaded event.
        /// </summary>
        private int DownLoadedNum;
        private float perTo;
        /// <summary>
        /// Started right after StartLoading and stopped when every bundle has been counted.
        /// </summary>
        private Stopwatch swResourceDownload = new Stopwatch();

        [SerializeField]
        private Image _ProgressBar;
        [SerializeField]
        private Image _MapBG;
        [SerializeField]
        private Text _Percent;
        [SerializeField]
        private Text _FileCount;
        [SerializeField]
        private GameObject suiko;
        [SerializeField]
        private TipsScroller tipsScroller;

        /// <summary>
        /// Share of the whole bar that one bundle covers (1 / TotalDownloadContentsNum), scaled by
        /// the current file's progress in UpdateProgress.
        /// </summary>
        private float OneFilePercentage;

        [SerializeField]
        private Text downLoadURL;

        /// <summary>
        /// Resets the percentage label to "0.00%" and ensures the tips list is cached before the
        /// screen shows; the background sprite is assigned once its load finishes, without blocking
        /// this step.
        /// </summary>
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            this._Percent.text = 0f.ToString("f2") + "%";

            if(DATAPOOL.ROOT.Tipslist == null)
            {
                // Synchronous request, run only when no tips list is cached yet; TipsScroller uses
                // the same check, so the list is fetched at most once.
                DATAPOOL.ROOT.Tipslist = jsonrpc_client.requestJsonSync<Datapool.Staticdata.Tipslist>("Tipslist");
            }

            LoadingTips.LoadingBgSprite().StartAsCoroutine(img => this._MapBG.sprite = img);
            yield break;
        }
        /// <summary>
        /// Each step waits for the previous one, because later steps read data it fills in: login
        /// supplies people_get and userdata, and the Photon address comes from the maintenance data
        /// and server list.
        /// </summary>
        private IEnumerator Start()
        {
            daltalor.PushNotification.SetEnable(true);
            ScreenManager.Instance.SetTipsViewBlack(true);

            yield return StartCoroutine(LoadStaticData());
            yield return Observable.StartAsCoroutine(ObservableJRpc.Login());

            // The native tag name is saved only when login produced player data.
            if (DATAPOOL.ROOT.people_get != null)
            {
                string dpTagName = DATAPOOL.ROOT.people_get.nativeTagName;
                PlayerPrefsData.NativeTagName = dpTagName;
            }

            // Requests the registration reward only for a logged-in user (userId not 0) whose
            // reward stamp is still 0.
            if (DATAPOOL.ROOT.people_get != null && DATAPOOL.ROOT.people_get.userId != 0 &&
                DATAPOOL.ROOT.userdata.registreward_stamp == 0)
            {
                yield return Observable.StartAsCoroutine(ObservableJRpc.GetRegistReward());
            }

            this.SetPhotonServerAddress();

            long currenttime = TimeUtils.GetUnixTime(TimeUtils.GetLocalDate());
            // Schedules the next login bonus check 300 seconds from the current local time.
            TemporarilySaved.map_nextloginbonustime = currenttime + 300L;

            bool needDownloadAB = AssetBundleDownloader.GetDownLoader().NeedDownloadAssetBundle();

            if(needDownloadAB)
            {
                long spacefree = 0; 
                // External free space is checked first; a result of 0 or less falls back to
                // internal storage.
                spacefree = getFreeByteSize.GetFreeSize_AndroidExternal();
                if (spacefree <= 0)
                {
                    spacefree = getFreeByteSize.GetFreeSize_AndroidInternal();
                }

                // Converts bytes to megabytes, e.g. 629145600 bytes becomes 600, which passes the
                // 500 check.
                spacefree /= (1024 * 1024);

                if (spacefree < NEED_STORAGE_SIZE)
                {
                    ShowNotEnoughStorageDialog();
                    // Stops here, leaving the dialog to send the player back to the top screen.
                    yield break;
                }

                ScreenManager.Instance.SetTipsViewBlack(false);
                // -1 is Unity's never-sleep setting, so the device stays awake during the
                // download; OnDestroy restores the system setting (-2).
                Screen.sleepTimeout = -1;
                // Started without waiting: Start ends here, and the download's completion handler
                // calls NextScreen later.
                Observable.FromCoroutine(AssetBundleDownLoad).StartAsCoroutine();
            }
            else
            {
                yield return StartCoroutine(NextScreen());
            }
        }

        /// <summary>
        /// Reads the server id from maintenance data, falls back to a fixed id when it is empty,
        /// and sets the Photon server address from the server list.
        /// </summary>
        private void SetPhotonServerAddress()
        {
            String photonSvId = DATAPOOL.ROOT.maintenance.photon_server;

            if (string.IsNullOrEmpty(photonSvId))
            {
                UnityEngine.Debug.LogError("PhotonSvId Is Null");
                photonSvId = "aset"; // なければテスト用サーバーをセット
            }

            // Photonサーバーアドレスセット
            if (DATAPOOL.ROOT.Photonsvlist.ContainsKey(photonSvId))
            {
                string photonSvAddress = DATAPOOL.ROOT.Photonsvlist[photonSvId].photon_sv_address;
                PhotonNetwork.PhotonServerSettings.ServerAddress = photonSvAddress;
            }
            else
            {
                // An id that is not in the list only logs an error, and the server address keeps
                // its current value.
                UnityEngine.Debug.LogError("PhotonSvId Error " + photonSvId);
            }

            CodexUtil.DLogOnDebugClient("PhotonServerSettings.ServerAddress " + PhotonNetwork.PhotonServerSettings.ServerAddress);
        }

        /// <summary>
        /// Loads the cached zip first, runs the version check, then loads static data again while
        /// the loading view shows; a missing loader is only logged, and Start goes on to log in.
        /// </summary>
        private IEnumerator LoadStaticData()
        {
            StaticDataLoader loader = StaticDataLoader.Instance();
            if (loader != null)
            {
                yield return StartCoroutine(loader.LoadStaticDataFromCachedZip());

                yield return Observable.StartAsCoroutine(ObservableJRpc.StaticdataEnumerateVerCheck());

                ScreenManager.Instance.StartLoadingStaticDataView();
                yield return StartCoroutine(loader.LoadStaticData());
                ScreenManager.Instance.EndLoadingStaticDataView();
            }
            else
            {
                CodexUtil.ELog("StaticDataLoader load error.");
            }
        }
        
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        void OnDestroy()
        {
            Screen.sleepTimeout = -2;  // 解除
            this._MapBG = null;
        }

        /// <summary>
        /// Picks the first screen after loading. Every branch runs the shared request chain first,
        /// and its subscriptions are tied to this object's lifetime.
        /// </summary>
        private IEnumerator NextScreen()
        {
            CodexUtil.UpdateRenderSettings();
            ApplicationManager
                .SetTargetFrameRate(ApplicationManager.FrameRateState.Normal);

            // Each SelectMany starts the next request only after the previous one emits, so the
            // six player data requests run one after another.
            var commonRequestStream =
                ObservableJRpc.MapClearInfoRequest()
                .SelectMany(
                    dp => ObservableJRpc.QuestEnumerate()
                ).SelectMany(
                    dp => ObservableJRpc.GetGearList()
                ).SelectMany(
                    dp => ObservableJRpc.AllGuardianRequest()
                ).SelectMany(
                    dp => ObservableJRpc.ItemRequest(ObservableJRpc.RequestItemType.All)
                ).SelectMany(
                    dp => ObservableJRpc.PlayerSkillEnumerate()
                );

            // Waits for the commonly used assets to load before any branch below.
            yield return StartCoroutine(ScreenManager.Instance.LoadHighUseAssets());

            // A tutorial in progress takes over here, after the common requests: a tutorial resumed
            // past its battle (which requests them too) needs the player's lists.
            if(TutorialController.Instance.isTutorial())
            {
                yield return commonRequestStream.StartAsCoroutine();
                TutorialController.Instance.StartTutorial();
                yield break;
            }

            // Reached only when no tutorial is in progress.
            TutorialController.Instance.SetTutorialState();

            int battleResumeState = DATAPOOL.ROOT.battle_resume.state;

            CodexUtil.DLog("DATAPOOL.ROOP.battle_resume.state = " + battleResumeState);

            // Clears screen history so the next screen becomes the start of navigation.
            ScreenManager.Instance.RemoveAllHistory();

            if (battleResumeState == (int)EnumDefine.BattlePauseState.MULTI_RESUME || 
                battleResumeState == (int)EnumDefine.BattlePauseState.SINGLE_RESUME)
            {
                // Both resume states first need the saved battle data to pass its check; otherwise
                // the invalid-data branch retires the stage.
                if (BattleResumeData.CheckBattleData())
                {
                    switch (battleResumeState)
                    {
                        case (int)EnumDefine.BattlePauseState.MULTI_RESUME:
                            // マルチバトル復帰確認
                            commonRequestStream
                                .SelectMany(dp => ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.RESUME_BATTLE))
                                .SelectMany(btn =>
                                {
                                    // BUTTON_R resumes the battle; any other button closes the
                                    // dialog, retires the stage and opens the team screen.
                                    if (btn == DialogButton.BUTTON_R)
                                        return SetNextScreen((int)EnumDefine.ScreenID.BATTLE);
                                    else
                                    {
                                        ScreenManager.Instance.CloseDialog();
                                        return ObservableJRpc.StageRetire()
                                            .SelectMany(_ => SetNextScreen((int)EnumDefine.ScreenID.MY_TEAMS, true));
                                    }
                                })
                                .Subscribe()
                                .AddTo(this.gameObject);
                            break;
                        case (int)EnumDefine.BattlePauseState.SINGLE_RESUME:
                            // シングル復帰確認
                            commonRequestStream
                                .SelectMany(dp => ObservableJRpc.SingleResume())
                                .SelectMany(dp => ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.RESUME_BATTLE))
                                .SelectMany(btn =>
                                {
                                    if (btn == DialogButton.BUTTON_R)
                                        return SetNextScreen((int)EnumDefine.ScreenID.BATTLE);
                                    else
                                    {
                                        ScreenManager.Instance.CloseDialog();
                                        return ObservableJRpc.StageRetire()
                                            .SelectMany(_ => SetNextScreen((int)EnumDefine.ScreenID.MY_TEAMS, true));
                                    }
                                })
                                .Subscribe()
                                .AddTo(this.gameObject);
                            break;
                    }
                }
                else
                {
                    // 復帰情報不正
                    commonRequestStream
                        .SelectMany(dp => ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.RESERVED_DATA_INVALID))
                        .SelectMany(btn =>
                        {
                            // Whatever button is pressed, the stage is retired and the team screen
                            // opens.
                            ScreenManager.Instance.CloseDialog();
                            return ObservableJRpc.StageRetire()
                                .SelectMany(_ => SetNextScreen((int)EnumDefine.ScreenID.MY_TEAMS, true));
                        })
                        .Subscribe()
                        .AddTo(this.gameObject);
                }
            }
            else
            {
                // No resume pending: after the common requests, go straight to the team screen.
                commonRequestStream
                    .SelectMany(dp => SetNextScreen((int)EnumDefine.ScreenID.MY_TEAMS, true))
                    .Subscribe()
                    .AddTo(this.gameObject);
            }
            // Returns at once; the subscribed chains above go on after this coroutine ends.
            yield break;
        }

        /// <summary>
        /// Saves the non-empty prefab names of all battlefield settings as a JSON string array in
        /// sorted id order; two settings that share a prefab add it twice.
        /// </summary>
        private void SaveDownloadedBattleFieldAssetBundleInfo()
        {
            List<String> bfBundleNames = new List<String>();
            List<string> battlefieldids = DATAPOOL.ROOT.Battlefieldsetting.Keys.OrderBy(x=>x).ToList();
            foreach (string battlefieldid in battlefieldids)
            {
                Datapool.Staticdata.Battlefieldsetting syugoSetting = DATAPOOL.ROOT.Battlefieldsetting[battlefieldid];
                if (!String.IsNullOrEmpty(syugoSetting.prefab))
                {
                    bfBundleNames.Add(syugoSetting.prefab);
                }
            }

            PlayerPrefsData.DownLoadedBattleFieldNameJson = JsonConvert.SerializeObject(bfBundleNames);
        }

        /// <summary>
        /// Computes the overall fraction from finished bundles plus the current file's share,
        /// clamped to 0..1, and only ever moves the bar forward. Example: 4 bundles, 1 finished,
        /// current file at 0.5 gives 0.25 + 0.25 * 0.5 = 0.375, shown as "37.50%".
        /// </summary>
        private void UpdateProgress(float currentDLFileProgressPer)
        {
            float toProgress = (float)DownLoadedNum / TotalDownloadContentsNum + OneFilePercentage * currentDLFileProgressPer;
            toProgress = Mathf.Max(0f, Mathf.Min(1f, toProgress));
            
            // A running tween on the bar is cancelled when the new value is not behind it, so the
            // tween cannot overwrite the download value.
            if (LeanTween.isTweening(this._ProgressBar.gameObject) && toProgress >= this._ProgressBar.fillAmount)
            {
                LeanTween.cancel(this._ProgressBar.gameObject);
                this._ProgressBar.fillAmount = toProgress;
                this._Percent.text = (toProgress * 100).ToString("f2") + "%";
                this.suiko.transform.localPosition = new Vector3(this._ProgressBar.rectTransform.localPosition.x +
                this._ProgressBar.rectTransform.sizeDelta.x * toProgress, this.suiko.transform.localPosition.y, 0);
            }
            
            // A value lower than the current fill is ignored, so the bar never moves back.
            if(toProgress > this._ProgressBar.fillAmount)
            {
                this._ProgressBar.fillAmount = toProgress;
                this._Percent.text = (toProgress * 100).ToString("f2") + "%";
                this.suiko.transform.localPosition = new Vector3(this._ProgressBar.rectTransform.localPosition.x +
                    this._ProgressBar.rectTransform.sizeDelta.x * toProgress, this.suiko.transform.localPosition.y, 0);
            }
        }

        /// <summary>
        /// Registers the download event handlers, then starts loading all bundles; the handlers are
        /// tied to this object and update the counters, the bar and the file text.
        /// </summary>
        private IEnumerator AssetBundleDownLoad()
        {
            // Unloads the dependent bundles already loaded before a full load starts.
            AssetBundleDownloader.GetDownLoader()
                                 .UnloadAllDependedAB();

            ApplicationManager.SetTargetFrameRate(ApplicationManager.FrameRateState.InitialDownloading);

            // ファイル総数
            AssetBundleDownloader.GetDownLoader()
                                 .OnStartLoadAssetBundlesTimingObservable()
                                 .Subscribe(assetBundleNum =>
                                            {
                                                TotalDownloadContentsNum = assetBundleNum;
                                                OneFilePercentage = 1.0f / TotalDownloadContentsNum;
                                            })
                                 .AddTo(gameObject);

            // ファイルロード中
            AssetBundleDownloader.GetDownLoader()
                                 .OnProgressDownloadAssetBundleObservable()
                                 .Subscribe(progressInfo =>
                                            {
                                                UpdateProgress(progressInfo.Progress);
                                            })
                                 .AddTo(gameObject);

            // こまめなAssetBundleロード完了
            AssetBundleDownloader.GetDownLoader()
                                 .OnLoadAssetBundleTimingObservable()
                                 .Subscribe(bundleName =>
                                            {
                                                // The last bundle forces the bar to 100%: with 4
                                                // bundles and 3 done, 3/4 + 1/4 * 1 = 1.
                                                if(DownLoadedNum+1 >= TotalDownloadContentsNum)
                                                {
                                                    UpdateProgress(1);
                                                }
                                                DownLoadedNum++;
                                                this._FileCount.text = DownLoadedNum.ToString() + "/" + TotalDownloadContentsNum;
                                            })
                                 .AddTo(gameObject);

            // 最後のAssetBundleロード完了
            AssetBundleDownloader.GetDownLoader()
                                 .OnLoadAllAssetBundleTimingObservable()
                                 .FirstOrDefault()
                                 .Subscribe(_ =>
                                            {
                                                // Moves on only when every bundle was counted;
                                                // otherwise it logs how many are missing and stays
                                                // on this screen.
                                                if (DownLoadedNum >= TotalDownloadContentsNum)
                                                {
                                                    swResourceDownload.Stop();

                                                    CodexUtil.DLog(string.Format("AssetBundle Loading Complete").BI());
                                                    SaveDownloadedBattleFieldAssetBundleInfo();

                                                    // NextScreen starts after a 0.1 second delay.
                                                    Observable.Timer(TimeSpan.FromSeconds(0.1f))
                                                              .Subscribe(xx =>
                                                                         {
                                                                             StartCoroutine(NextScreen());
                                                                         })
                                                              .AddTo(gameObject);
                                                }
                                                else
                                                {
                                                    CodexUtil.ELog("AssetBundleLoadError " + (TotalDownloadContentsNum - DownLoadedNum));
                                                }
                                            })
                                 .AddTo(gameObject);

            // The handlers above are registered before this call, so they are in place when
            // loading begins.
            AssetBundleDownloader.GetDownLoader().StartLoading(AssemblyCSharp.LoadAssetType.All);
            swResourceDownload.Start();

            // Only debug clients show the download base URL; other clients hide the label.
            if (ApplicationManager.IsDebugClient)
            {
                downLoadURL.text = "Download " + AssetBundleDownloader.GetAssetBundleUrl(string.Empty);
            }
            else
            {
                downLoadURL.gameObject.SetActive(false);
            }
            yield break;
        }

        /// <summary>
        /// Shows the connection error dialog with the not-enough-storage message; its cancel action
        /// clears the black tips view and returns to the top screen.
        /// </summary>
        public void ShowNotEnoughStorageDialog()
        {
            var errorDialogPrefab = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");

            Action cancelAction =
                () =>
                {
                    ScreenManager.Instance.SetTipsViewBlack(false);
                    ScreenManager.Instance.SetNextScreen((int)EnumDefine.ScreenID.TOP_SCREEN).Subscribe().AddTo(this.gameObject);
                };

            ScreenManager.Instance.ShowDialog(errorDialogPrefab, new ConnectionErrorDialogParams("rc_not_enough_storage"))
                                  .SelectMany(error => error.GetComponent<ConnectionErrorDialog>().SetDialogObservable(cancelAction))
                                  .Subscribe()
                                  .AddTo(this.gameObject);
        }
    }
}
