/*
 * Runs the startup sequence before the title screen. On initialization it clears session values
 * and starts BootSequence, which loads the basic static tables (SetJson) and downloads
 * version.json into ServerParams (SetApplicationInformation). It then copies the chosen server
 * entry's URLs into DatapoolApi and the download parallelism into AssetBundleDownloader, loads the
 * asset bundle catalog, plays the opening movie and moves to TITLE. A missing or empty server list
 * still plays the movie but sets TemporarilySaved.isInitializeError, while a failed catalog load
 * shows a connection error dialog that leads to QUIT. needSetJson lets a rerun skip table loading
 * once it has succeeded.
 */
using Datapool.Staticdata;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Codex.Define;
using Newtonsoft.Json;
using Unity.Linq;
using System;

namespace Codex
{
    public class BootScreen : ScreenBase
    {
        [SerializeField]
        private GameObject prefabselserver;

        [SerializeField]
        private TitleBackGroundCameraPaths paths;

        [SerializeField]
        private GameObject ServiceEndDialogRes;

        /// <summary>
        /// Mirrors one entry of Items in version.json; Json.NET fills the fields by name, and boot
        /// reads only some of them.
        /// </summary>
        [System.Serializable]
        private class ServerParam
        {
            public string name;
            public string android_gameserverurl;
            public string android_appgameserverurl;
            public string ios_gameserverurl;
            public string ios_appgameserverurl;
            public string iosstoreurl;
            public string androidstoreurl;
            public string ios_storereviewurl;
            public string android_storereviewurl;
            public string sqexbridgeurl;
            public string sqexbridgewebsiteurl;
            public int rev;
        }

        /// <summary>
        /// Per-platform, per-language parallel download counts; GetParallelDLNum reads only the
        /// Android pair.
        /// </summary>
        [System.Serializable]
        private class SharedParam
        {
            public int parallel_dlnum_android_jp;
            public int parallel_dlnum_android_en;
            public int parallel_dlnum_ios_jp;
            public int parallel_dlnum_ios_en;
        }

        /// <summary>
        /// Root object of version.json: Shared settings plus the list of server entries that
        /// selectedindex picks from.
        /// </summary>
        [System.Serializable]
        private class ServerParams
        {
            public SharedParam Shared;
            public ServerParam[] Items;
        }

        /// <summary>
        /// Set by SetApplicationInformation; null after a failed download or parse.
        /// </summary>
        private ServerParams serverparams;

        /// <summary>
        /// Cleared only when SetJson loads and validates every table, so a rerun of BootSequence
        /// requests tables again only after a failure.
        /// </summary>
        private bool needSetJson  = true;
        private bool needSetApplicationVersion = true;
        private bool needSelectServer = true;
        private bool needSetBridgeConnection = true;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        /// <summary>
        /// Session values, the sid and the downloader's cached management values are reset before
        /// the sequence starts, so each boot begins without data from an earlier session.
        /// </summary>
        protected override void InitializeScreen()
        {
            base.InitializeScreen(); 

            TemporarilySaved.SSK = null;
            DATAPOOL.ROOT.sid = null;
            AssetBundleDownloader.GetDownLoader().ClearCachedManagementValues();

            SingletonBase<ScreenManager>.Instance.HideConnecting();

            // BootSequence runs as a coroutine; InitializeScreen returns without waiting for it.
            Observable.FromCoroutine(() => BootSequence()).StartAsCoroutine();
        }
        protected override IObservable<Unit> SlideHideAnimationAsync(float time, CanvasGroup canvasGroup)
        {
            return Observable.Return(Unit.Default);
        }
        protected override IObservable<Unit> SlideShowAnimationAsync(float time, CanvasGroup canvasGroup)
        {
            return Observable.Return( Unit.Default);
        }


        private IEnumerator BootSequence()
        {
            BootSequenceLog("BootSequence[00]");

            // Reset at the start of every run, including a retry.
            TemporarilySaved.nativeSessionId = string.Empty;

            if (needSetJson)
            {
                SetJson();
            }
            
            BootSequenceLog("BootSequence[10]");
            if (needSetApplicationVersion == true)
            {
                yield return StartCoroutine(SetApplicationInformation());
            }

            // No server can be chosen without at least one entry. The opening movie still plays
            // and TITLE is still reached, with the error flag set.
            if (serverparams == null || serverparams.Items == null || serverparams.Items.Length == 0)
            {
                TemporarilySaved.isInitializeError = true;
                PlayMovie();
                yield break;
            }

            // Debug clients use the first entry. Other builds use entry 0 for the JP app and entry
            // 1 otherwise, so a non-JP non-debug build needs at least two entries.
            int selectedindex = 0;
            if (!ApplicationManager.IsDebugClient)
            {
                selectedindex = !ApplicationManager.IsJpApp ? 1 : 0;
            }

            BootSequenceLog("BootSequence[20]");
            // The game server URLs come from the android_ fields; both store URLs and both review
            // URLs are copied for iOS and Android alike.
            DatapoolApi.GAME_SERVER_URL             = serverparams.Items[selectedindex].android_gameserverurl;

            DatapoolApi.APP_GAME_SERVER_URL         = serverparams.Items[selectedindex].android_appgameserverurl;


            DatapoolApi.DALTALOR_BRIDGE_URL             = serverparams.Items[selectedindex].sqexbridgeurl;
            DatapoolApi.APP_STORE_URL               = serverparams.Items[selectedindex].iosstoreurl;
            DatapoolApi.GOOGLE_PLAY_URL             = serverparams.Items[selectedindex].androidstoreurl;
            DatapoolApi.APP_STORE_REVIEW_URL        = serverparams.Items[selectedindex].ios_storereviewurl;
            DatapoolApi.GOOGLE_PLAY_REVIEW_URL      = serverparams.Items[selectedindex].android_storereviewurl;
            DatapoolApi.DALTALOR_BRIDGE_WEBSITE_URL     = serverparams.Items[selectedindex].sqexbridgewebsiteurl;
            AssetBundleDownloader.PARALLEL_DOWNLOAD_NUM      = GetParallelDLNum(serverparams);
            
            BootSequenceLog("BootSequence[30]");
            // The catalog must finish loading. Otherwise the connection error dialog is shown and
            // the sequence ends here without playing the movie.
            yield return StartCoroutine(AssetBundleDownloader.GetDownLoader().LoadAllAssetBundleInfo());
            if (!AssetBundleDownloader.GetDownLoader().FinishLoadAllAssetBundleInfo)
            {
                SetErrorGetAssetBundleManifest();
                yield break;
            }

            // SmartBeat制御
            var sbstatus = true;
            if (sbstatus)
            {
                SmartBeat.SmartBeat.enable();
            }
            else
            {
                SmartBeat.SmartBeat.disable();
            }
            CodexUtil.DLog("SmartBeat:" + sbstatus);

            BootSequenceLog("BootSequence[40]");
            PlayMovie();


            yield break;
        }

        private void PlayMovie()
        {
            // Plays the opening movie, then requests TITLE; once the transition emits, the black
            // tips view is turned off. This subscription is not tied to the object's lifetime.
            SingletonBase<MoviePlayer>.Instance.PlayMovie_Android("opening")
                   .SelectMany(_ => SingletonBase<ScreenManager>.Instance.SetNextScreen((int)SCREEN_INDEX.TITLE))
                   .Subscribe(obj => { SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false); });
        }

        /// <summary>
        /// Returns 5 when version.json has no Shared block. Otherwise it returns the Android JP
        /// value for the JP app and the Android EN value for any other app; for example,
        /// parallel_dlnum_android_en of 3 gives 3 for a non-JP build.
        /// </summary>
        private static int GetParallelDLNum(ServerParams param)
        {
            var parallel_dlnum = 5;
            if (param.Shared == null)
            {
                CodexUtil.ELog("GetParallelDLNum error. parallel_dlnum not found.");
            }
            else
            {
                parallel_dlnum = ApplicationManager.IsJpApp ? param.Shared.parallel_dlnum_android_jp : param.Shared.parallel_dlnum_android_en;
            }

            return parallel_dlnum;
        }

        

      

        private static void BootSequenceLog(string log)
        {
            Debug.Log("BootLog:" + log);
        }


        /// <summary>
        /// Shows a connection error dialog with two choices. Cancel marks the server selection as
        /// MISSING, turns off the black tips view and goes to QUIT; retry starts BootSequence again
        /// from the beginning.
        /// </summary>
        private void SetErrorMaintananceCheck()
        {
            GameObject prefab = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
            Action cancelAction = () =>
            {
                PlayerPrefsData.SelectServerToggle = (int)LocalDataConst.SelectServerToggle.MISSING;
            
                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                SingletonBase<ScreenManager>.Instance.SetNextScreen((int)SCREEN_INDEX.QUIT).Subscribe().AddTo(this);
            };
            Action retryAction = () =>
            {
                Observable.FromCoroutine(() => BootSequence()).StartAsCoroutine();
            };


            SingletonBase<ScreenManager>.Instance.ShowDialog(prefab, new ConnectionErrorDialogParams("rc_connection_error"))
            .SelectMany(error => error.GetComponent<ConnectionErrorDialog>().SetDialogObservable(cancelAction, retryAction))
            .Subscribe().AddTo(this);
        }

        /// <summary>
        /// Asset bundle catalog error: the dialog's only action closes it and moves to QUIT, so
        /// boot goes no further.
        /// </summary>
        private void SetErrorGetAssetBundleManifest()
        {
            GameObject prefab = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
            Action errorDialogClose = () =>
            {
                SingletonBase<ScreenManager>.Instance.SetNextScreen((int)SCREEN_INDEX.QUIT).Subscribe().AddTo(this);
            };

            SingletonBase<ScreenManager>.Instance.ShowDialog(prefab, new ConnectionErrorDialogParams("rc_connection_error_assetbundle"))
                .SelectMany(dialog => dialog.GetComponent<ConnectionErrorDialog>().SetDialogObservable(errorDialogClose)).Subscribe().AddTo(this);
        }

        

        /// <summary>
        /// Requests each missing table synchronously through jsonrpc_client by name and leaves
        /// tables already in DATAPOOL.ROOT untouched. An exception stops the remaining requests and
        /// marks failure, but the NullOrEmpty checks still run on all five tables. needSetJson is
        /// cleared only when no exception occurred and every check passes.
        /// </summary>
        private void SetJson()
        {
            bool success = true;
            try
            {
                if (DATAPOOL.ROOT.Battlefieldsetting == null)
                {
                    DATAPOOL.ROOT.Battlefieldsetting = jsonrpc_client.requestJsonSync<Battlefieldsetting>("Battlefieldsetting");
                }
                if (DATAPOOL.ROOT.Result_code == null)
                {
                    DATAPOOL.ROOT.Result_code = jsonrpc_client.requestJsonSync<Result_code>("Result_code");
                }
                if (DATAPOOL.ROOT.Spritesheet == null)
                {
                    DATAPOOL.ROOT.Spritesheet = jsonrpc_client.requestJsonSync<Spritesheet>("Spritesheet");
                }
                if (DATAPOOL.ROOT.Screen_text == null)
                {
                    DATAPOOL.ROOT.Screen_text = jsonrpc_client.requestJsonSync<Screen_text>("Screen_text");
                }
                if (DATAPOOL.ROOT.Bgm == null)
                {
                    DATAPOOL.ROOT.Bgm = jsonrpc_client.requestJsonSync<Bgm>("Bgm");
                }
            }
            catch (Exception)
            {
                success = false;
            }

            if (DATAPOOL.ROOT.Battlefieldsetting.NullOrEmpty())
            {
                success = false;
            }
            if (DATAPOOL.ROOT.Result_code.NullOrEmpty())
            {
                success = false;
            }
            if (DATAPOOL.ROOT.Spritesheet.NullOrEmpty())
            {
                success = false;
            }
            if (DATAPOOL.ROOT.Screen_text.NullOrEmpty())
            {
                success = false;
            }
            if (DATAPOOL.ROOT.Bgm.NullOrEmpty())
            {
                success = false;
            }

            if (success)
            {
                needSetJson = false;
            }
        }
        private static string GetApplicationInfoPath()
        {
            return "version.json";
        }

        /// <summary>
        /// Clears GAME_SERVER_URL and serverparams first, so no value from an earlier run survives
        /// a failed download.
        /// </summary>
        private IEnumerator SetApplicationInformation()
        {
            DatapoolApi.GAME_SERVER_URL = string.Empty;

            string filename = GetApplicationInfoPath();
            serverparams = null;
            string jsonUrl = string.Empty;

            SingletonBase<ScreenManager>.Instance.ShowConnecting();


            System.DateTime dtNow = System.DateTime.Now;
            // Day, hour, minute and second with two digits each; for example, the 5th at 09:07:03
            // gives 05090703, so the query string changes every second.
            string temp = dtNow.Day.ToString("D2") + dtNow.Hour.ToString("D2") + dtNow.Minute.ToString("D2") + dtNow.Second.ToString("D2");
            jsonUrl = CodexURL.VERSIONINFO_URL + filename + "?time=" + temp;

            CodexUtil.DLogOnDebugClient(jsonUrl);

            var verJsonWait = new Subject<Unit>();

            // Success and failure both emit and complete verJsonWait, so the coroutine resumes in
            // every case. A request with no response after 30 seconds reaches the error branch
            // through Timeout.
            ObservableWWW.GetWWW(jsonUrl).Timeout(System.TimeSpan.FromSeconds(30.0)).Subscribe(
                (www) =>
                {
                    // A body that fails to parse leaves serverparams null and still signals the wait subject.
                    try
                    {
                        serverparams = JsonConvert.DeserializeObject<ServerParams>(www.text);
                    }
                    catch (Exception)
                    {
                        serverparams = null;
                    }
                    verJsonWait.OnNext(Unit.Default);
                    verJsonWait.OnCompleted();
                },
                (onError) =>
                {
                    verJsonWait.OnNext(Unit.Default);
                    verJsonWait.OnCompleted();
                }
            ).AddTo(this);

            yield return verJsonWait.StartAsCoroutine();

            SingletonBase<ScreenManager>.Instance.HideConnecting();

            // This only logs; BootSequence's own check on serverparams decides how boot continues.
            if (serverparams == null)
            {
                Debug.LogError("serverparams is null . jsonUrl=" + jsonUrl);
                yield break;
            }

            yield break;
        }

        private IEnumerator CheckMaintenance()
        {
            yield return ObservableJRpc.GetMaintenanceStatus().StartAsCoroutine();
        }
    }
}
