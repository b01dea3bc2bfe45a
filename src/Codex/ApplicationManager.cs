/*
 * Handles app lifecycle for the game and keeps user options and pending local notifications in
 * PlayerPrefs as JSON. Awake loads the saved options and notification lists into shared static
 * fields, sets resolution and frame rate, and cancels notifications left from the last run. When
 * the app goes to the background, the timed, stamina and treasure notifications are scheduled; on
 * resume they are cancelled again. Each pause or resume also checks whether the login session has
 * expired, which sends the player to the boot screen. Otherwise, if enough time has passed since
 * the pause, it fetches fresh login data and may open the assess screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System;
using Codex.Operation;
using Datapool;
using System.Linq;
using Unity.Linq;
using daltalor;

namespace Codex
{
    public class ApplicationManager : MonoBehaviour
    {
        /// <summary>
        /// Top text speed. Non-JP builds also use it as the default TextSpeed in
        /// NotificationOptionData.
        /// </summary>
        public const float TextSpeedMAX = 4f;

        /// <summary>
        /// PlayerPrefs keys for the JSON written by SetPrebObject and read back in Awake.
        /// </summary>
        private const string LOCAL_NOTIFICATION_KEY = "notification_key";
        private const string OPTION_DATA_KEY = "option_key";
        private const string TREASURE_NOTIFICATION_KEY = "treasure_key";

        /// <summary>
        /// Fixed notification id for the stamina-recovery notification. It is cleared in Awake and
        /// on resume, and the same id is used when scheduling.
        /// </summary>
        private const int STAMINA_NOTIFICATION_KEY = 1;
        /// <summary>
        /// Hours since the stored login time stamp after which SessionOutCheck reports a timeout.
        /// </summary>
        private const int SESSION_OUT_TIME = 12;

        /// <summary>
        /// Hours spent in the background after which LoginBonusCheck asks for fresh login data.
        /// </summary>
        private const int LOGIN_BONUS_CEHCK_TIME = 3;

        public static bool IsJpApp { get { return CodexFlags.IS_LANGUAGE_JP; } }
        public static bool IsDebugClient { get { return CodexFlags.IS_DEBUG_MENU_USE; } }

        [SerializeField]
        GameObject SRDebuggerPrefab = null;

        /// <summary>
        /// Local time of the last move to the background, read by LoginBonusCheck. Until the first
        /// pause it holds the Unix epoch, so that check would see a gap of many days.
        /// </summary>
        private DateTime pauseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Reference point for turning DateTimes into the Unix seconds that PushNotification takes.
        /// </summary>
        public static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        DateTime UnixData = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Static so they are shared and outlive scene loads. Awake replaces them with the copies
        /// saved in PlayerPrefs.
        /// </summary>
        public static List<NotificationData> localNotificationList = new List<NotificationData>();
        public static List<NotificationData> treasureNotificationList = new List<NotificationData>();
        public static NotificationOptionData optionDatas = new NotificationOptionData();

        /// <summary>
        /// Written on every pause and resume from SessionOutCheck. The subscription made in Start
        /// moves to the boot screen when it turns true, then resets it to false.
        /// </summary>
        public static BoolReactiveProperty IsLoginSessionOut = new BoolReactiveProperty(false);

        /// <summary>
        /// One pending local notification: its platform id, its text and the local DateTime at
        /// which it should fire.
        /// </summary>
        public class NotificationData
        {
            public int key = 0;
            public string message = string.Empty;
            public DateTime unixtime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// User options saved as JSON. Stamina and Treasure act as on/off flags that are compared
        /// with exactly 1f, and an EnergySaving of 1 caps the frame rate at 30.
        /// </summary>
        public class NotificationOptionData
        {
            public float EnergySaving = 0.0f;
            /// <summary>
            /// Defaults to 2 for JP builds and TextSpeedMAX (4) for the others.
            /// </summary>
            public float TextSpeed = CodexFlags.IS_LANGUAGE_JP ? 2 : TextSpeedMAX;
            public float Turn = 1f;
            public float Graphic = 1f;
            public ScreenHeightType key = ScreenHeightType.HD_720;
            public float Stamina = 1f;
            public float Treasure = 1f;
            public float SE = 0.8f;
            public float Voice = 0.8f;
            public float BGM = 0.8f;
        }

        /// <summary>
        /// On resume (pauseStatus false), cancels every notification scheduled at the last pause,
        /// by its key. On pause, schedules them again from the current lists. The session check
        /// runs in both cases.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (localNotificationList != null)
            {
                if (!pauseStatus)
                {
                    CodexUtil.DLog("delete notification");

                    for (int i = 0; i < localNotificationList.Count; ++i)
                    {
                        CodexUtil.DLog("キャンセル");
                        PushNotification.LocalNotificationClear(localNotificationList[i].key);
                    }

                    for (int i = 0; i < treasureNotificationList.Count; ++i)
                    {
                        CodexUtil.DLog("キャンセル");
                        PushNotification.LocalNotificationClear(treasureNotificationList[i].key);
                    }

                    PushNotification.LocalNotificationClear(STAMINA_NOTIFICATION_KEY);
                }
                else
                {
                    CodexUtil.DLog("background");
                    SetNotification();
                    StaminaNotification();
                    TreasureNotification();
                }
            }

            // Setting true starts the boot-screen transition through the subscription made in
            // Start.
            bool sessionOut = SessionOutCheck();
            IsLoginSessionOut.Value = sessionOut;

            if(pauseStatus)
            {
                // Uses the same clock as LoginBonusCheck, so the gap measured on resume is
                // consistent.
                pauseDate = TimeUtils.GetLocalDate();
            }
            else if(!sessionOut && LoginBonusCheck())
            {
                // Runs only when the session has not timed out, so a resume that goes to the boot
                // screen never also starts ToHomeScreen.
                StartCoroutine(ToHomeScreen());
            }
        }

        /// <summary>
        /// Converts each entry's fire time from the TimeUtils clock to the device clock. It takes
        /// the remaining seconds against TimeUtils.GetLocalDate and adds them to DateTime.Now. For
        /// example, with a target of 18:00, GetLocalDate at 17:30 and DateTime.Now at 17:32,
        /// fontUnix is 1800 and the notification is set for 18:02 device time.
        /// </summary>
        void SetNotification()
        {
            DateTime currenTime = DateTime.Now;

            DateTime localTime = TimeUtils.GetLocalDate();
            long backgroundDateTimeUnix = (long)(localTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;

            for (int i = 0; i < localNotificationList.Count; ++i)
            {
                long unixTime = (long)(localNotificationList[i].unixtime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;

                long fontUnix = unixTime - backgroundDateTimeUnix;

                // Entries that are already due are skipped but left in the list.
                if (fontUnix <= 0)
                {
                    continue;
                }

                DateTime dateTime = currenTime.AddSeconds(fontUnix);
                long finalUnix = (long)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;

                CodexUtil.DLog("通知設定");
                CodexUtil.DLog((TimeUtils.Unix2DateTime(finalUnix)).ToString());

                PushNotification.LocalNotificationSend(localNotificationList[i].message, finalUnix, localNotificationList[i].key);
            }
        }

        /// <summary>
        /// Schedules a single "stamina full" notification, but only when user data is loaded and
        /// the Stamina option is exactly 1.
        /// </summary>
        void StaminaNotification()
        {
            if (DATAPOOL.ROOT.userdata != null)
            {
                if (optionDatas.Stamina == 1f)
                {
                    int currentAp = DATAPOOL.ROOT.userdata.ap.current;
                    int maxAp = DATAPOOL.ROOT.userdata.ap.maximum;

                    DateTime currenTime = DateTime.Now;

                    ap_column apUnitRecoveryCache = DATAPOOL.ROOT.userdata.ap;

                    DateTime date = TimeUtils.Unix2DateTime(apUnitRecoveryCache.timeleft);
                    int st = maxAp - currentAp;
                    // Seconds until full: timeleft covers the next point and interval covers each
                    // further point. With max 100, current 95, interval 300 and timeleft 120, this
                    // gives 300*4+120 = 1320 s, so the notification comes 22 minutes after
                    // DateTime.Now.
                    int RecoveryAP = apUnitRecoveryCache.interval * (st - 1) + apUnitRecoveryCache.timeleft;
                    if (RecoveryAP > 0)
                    {
                        DateTime dateTime = currenTime.AddSeconds(RecoveryAP);

                        System.TimeSpan unixDateTime = dateTime.ToUniversalTime() - UNIX_EPOCH;
                        long unixTime = (long)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;

                        CodexUtil.DLog("体力通知設定");
                        CodexUtil.DLog((TimeUtils.Unix2DateTime(unixTime)).ToString());

                        var mes = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PUSH_DIALOG_A);
                        PushNotification.LocalNotificationSend(mes, unixTime, STAMINA_NOTIFICATION_KEY);
                    }
                }
            }
        }

        /// <summary>
        /// Works like SetNotification, but first prunes entries whose fire time is already before
        /// GetLocalDate. This changes the shared list that OnApplicationQuit then saves.
        /// </summary>
        void TreasureNotification()
        {
            if (optionDatas.Treasure == 1f)
            {
                DateTime currenTime = DateTime.Now;
                DateTime localTime = TimeUtils.GetLocalDate();
                long backgroundDateTimeUnix = (long)(localTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;

                for (int i = 0; i < treasureNotificationList.Count; ++i)
                {
                    if (localTime > treasureNotificationList[i].unixtime)
                    {
                        // NotificationData has no Equals override, so Remove matches by reference.
                        // The --i keeps the loop on the element that shifted into slot i.
                        treasureNotificationList.Remove(treasureNotificationList[i]);
                        --i;
                        continue;
                    }

                    long unixTime = (long)(treasureNotificationList[i].unixtime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;

                    long fontUnix = unixTime - backgroundDateTimeUnix;

                    // After pruning, this mainly skips entries that fall exactly on the current
                    // second.
                    if (fontUnix <= 0)
                    {
                        continue;
                    }

                    DateTime dateTime = currenTime.AddSeconds(fontUnix);
                    System.TimeSpan unixDateTime = dateTime.ToUniversalTime() - UNIX_EPOCH;
                    long finalUnix = (long)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;

                    CodexUtil.DLog("T通知設定");
                    CodexUtil.DLog((TimeUtils.Unix2DateTime(finalUnix)).ToString());

                    PushNotification.LocalNotificationSend(treasureNotificationList[i].message, finalUnix, treasureNotificationList[i].key);
                }
            }
        }

        /// <summary>
        /// Saves options and both lists, and schedules notifications so they still fire after the
        /// app closes. TreasureNotification runs before its list is saved, so expired entries are
        /// not persisted. Stamina is not saved because it is worked out from user data each time.
        /// </summary>
        void OnApplicationQuit()
        {
            if (optionDatas != null)
            {
                SetPrebObject(OPTION_DATA_KEY, optionDatas);
            }

            if (localNotificationList != null)
            {
                SetNotification();

                SetPrebObject(LOCAL_NOTIFICATION_KEY, localNotificationList);
            }

            if (treasureNotificationList != null)
            {
                TreasureNotification();

                SetPrebObject(TREASURE_NOTIFICATION_KEY, treasureNotificationList);
            }

            StaminaNotification();
        }

        /// <summary>
        /// Lets callers save option changes right away instead of waiting for quit.
        /// </summary>
        public void SaveOptionDatas()
        {
            if (optionDatas != null)
            {
                SetPrebObject(OPTION_DATA_KEY, optionDatas);
            }
        }

        /// <summary>
        /// Serializes obj with CodexUtil.ConvertJson and stores the string under key.
        /// </summary>
        public void SetPrebObject<T>(string key, T obj)
        {
            string jsonstring = CodexUtil.ConvertJson(obj);
            PlayerPrefs.SetString(key, jsonstring);
        }
        /// <summary>
        /// Reads the string stored under key and deserializes it as T. Awake replaces a null result
        /// with defaults.
        /// </summary>
        T GetPrebObject<T>(string key)
        {
            string jsonstring = PlayerPrefs.GetString(key);

            T obj = CodexUtil.ToObject<T>(jsonstring);

            return obj;
        }

        //ダブルトンに使用してください。
        private static ApplicationManager instance;
        /// <summary>
        /// Lazily looks up the GameObject named "ApplicationManager" and caches its component in
        /// the static field. GameObject.Find only sees active objects, so the lookup needs that
        /// object to exist and be active.
        /// </summary>
        public static ApplicationManager Instance
        {
            get { return instance ?? (instance = GameObject.Find("ApplicationManager").GetComponent<ApplicationManager>()); }
        }
        /// <summary>
        /// The order matters here. Options must be loaded before SetTargetFrameRate reads
        /// EnergySaving. ScreenManager is hidden here and shown again in Start. The ResourceLoader
        /// object is created before the load at the end.
        /// </summary>
        void Awake()
        {
            //起動したらデバックメニューを作らない。
            SRDebugger.Settings.Instance.IsEnabled = false;
            SRDebugger.Settings.Instance.AutoLoad = false;

            GameObject loaderObj = new GameObject("ResourceLoader");
            loaderObj.SafeAddComponent<ResourceLoader>();

            // A null result means nothing was saved, so defaults are used.
            optionDatas = GetPrebObject<NotificationOptionData>(OPTION_DATA_KEY);
            if (optionDatas == null)
            {
                optionDatas = new NotificationOptionData();
            }

            //機種ごとに解像度を設定
            ScreenResolutionSetting.SetNativeResolution();
            ScreenResolutionSetting.ChangeScreenResolution(ScreenResolutionSetting.GetCurrentScreenHeightType());
            SetTargetFrameRate(FrameRateState.Normal);

            PushNotification.LocalNotificationClear(STAMINA_NOTIFICATION_KEY);

            // Notifications scheduled at the last quit are cancelled now that the app is running.
            // The entries stay in the list so the next pause can schedule them again.
            localNotificationList = GetPrebObject<List<NotificationData>>(LOCAL_NOTIFICATION_KEY);
            if (localNotificationList != null)
            {
                for (int i = 0; i < localNotificationList.Count; ++i)
                {
                    PushNotification.LocalNotificationClear(localNotificationList[i].key);
                }
            }
            else
            {
                localNotificationList = new List<NotificationData>();
            }

            treasureNotificationList = GetPrebObject<List<NotificationData>>(TREASURE_NOTIFICATION_KEY);
            if (treasureNotificationList != null)
            {
                for (int i = 0; i < treasureNotificationList.Count; ++i)
                {
                    PushNotification.LocalNotificationClear(treasureNotificationList[i].key);
                }
            }
            else
            {
                treasureNotificationList = new List<NotificationData>();
            }

            gameObject.AddComponent<global::SmartBeat.SmartBeatBehaviour>();

            // 1288490240 bytes is 1.2 GiB, and the log line below prints it as 1228 MB after
            // integer division.
            Caching.maximumAvailableDiskSpace = 1288490240L;
            long cash = Caching.maximumAvailableDiskSpace / 1024 / 1024;
            string lCash = "Caching.maximumAvailableDiskSpace :" + cash + " MB";
            CodexUtil.DLog(lCash.Color(Color.yellow));
            lCash = "Caching.spaceOccupied : " + Caching.spaceOccupied / 1024 / 1024 + " MB";
            CodexUtil.DLog(lCash.Color(Color.yellow));

            CodexUtil.DLog("bundleIdentifier=>" + Application.bundleIdentifier);

            //先に表示を消しておく。既にタイトル画面設定されているので待てないので、先に非アクティブにします
            SingletonBase<ScreenManager>.Instance.gameObject.SetActive(false);

            //ここは必ず呼ばないといけないアセットバンドル。
            SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject>("Screen/Common/PurchaseManager", true, null);

        }

        // Use this for initialization
        void Start()
        {
            // Shows the ScreenManager again after Awake hid it.
            SingletonBase<ScreenManager>.Instance.gameObject.SetActive(true);

            // Only true values start ToBootScreen, which UniRx runs as a coroutine. Resetting to
            // false afterwards lets a later true notify again, since a ReactiveProperty publishes
            // only on change. AddTo ties the subscription's lifetime to this object.
            IsLoginSessionOut.Where(x => x).SelectMany(ToBootScreen).Subscribe(_ =>
            {
                IsLoginSessionOut.Value = false;
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Returns false when there is no screen history or the top screen is BOOT, TOP or PREPARE.
        /// It also returns false when the stored login time stamp cannot be parsed.
        /// </summary>
        bool SessionOutCheck()
        {
            var screen = SingletonBase<ScreenManager>.Instance.ScreenHistory().LastOrDefault();

            if (screen == null)
            {
                return false;
            }

            if (screen.screen_key == (int)ASSET_NAMES.Screen.No.BOOT)
            {
                CodexUtil.DLog(string.Format("IgnoreSessionScreen"));
                return false;
            }

            if (screen.screen_key == (int)ASSET_NAMES.Screen.No.TOP)
            {
                CodexUtil.DLog(string.Format("IgnoreSessionScreen"));
                return false;
            }

            if (screen.screen_key == (int)ASSET_NAMES.Screen.No.PREPARE)
            {
                CodexUtil.DLog(string.Format("IgnoreSessionScreen"));
                return false;
            }

            // The initial value is overwritten by TryParse and is never used on failure.
            DateTime sessionLastTimeStamp = DateTime.Now;

            if (DateTime.TryParse(PlayerPrefsData.brige_login_time_stamp,out sessionLastTimeStamp))
            {
                DateTime now = TimeUtils.GetLocalDate();
                TimeSpan diff = now - sessionLastTimeStamp;

                CodexUtil.DLog(string.Format("SessionOutCheck::[{0}] [{1}] [{2}]", sessionLastTimeStamp.Date, now.Date, diff.Days));
                CodexUtil.DLog(string.Format("SessionOutCheck::[{0}] [{1}] [{2}]", sessionLastTimeStamp.Hour, now.Hour, diff.Hours));

                // TimeSpan.Hours is only the 0-23 hour part, so Days covers longer gaps. A gap of
                // 13h30 gives Hours 13 and a timeout; 1 day 2h gives Days 1 and a timeout. A
                // negative gap gives negative parts and no timeout.
                if (diff.Hours >= SESSION_OUT_TIME || diff.Days >= 1)
                {
                    CodexUtil.DLog(string.Format("SessionOutCheck::session time out"));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like SessionOutCheck, but it measures from pauseDate with a 3-hour limit. It also skips
        /// the ASSESS screen, which is where ToHomeScreen leads.
        /// </summary>
        bool LoginBonusCheck()
        {
            var screen = SingletonBase<ScreenManager>.Instance.ScreenHistory().LastOrDefault();

            if (screen == null)
            {
                return false;
            }

            if (screen.screen_key == (int)ASSET_NAMES.Screen.No.BOOT)
            {
                CodexUtil.DLog(string.Format("IgnoreSessionScreen"));
                return false;
            }

            if (screen.screen_key == (int)ASSET_NAMES.Screen.No.TOP)
            {
                CodexUtil.DLog(string.Format("IgnoreSessionScreen"));
                return false;
            }

            if (screen.screen_key == (int)ASSET_NAMES.Screen.No.ASSESS)
            {
                CodexUtil.DLog(string.Format("IgnoreSessionScreen"));
                return false;
            }

            if (screen.screen_key == (int)ASSET_NAMES.Screen.No.PREPARE)
            {
                CodexUtil.DLog(string.Format("IgnoreSessionScreen"));
                return false;
            }

            DateTime now = TimeUtils.GetLocalDate();
            TimeSpan diff = now - pauseDate;

            CodexUtil.DLog(string.Format("LoginBonusCheck::[{0}] [{1}] [{2}]", pauseDate.Date, now.Date, diff.Days));
            CodexUtil.DLog(string.Format("LoginBonusCheck::[{0}] [{1}] [{2}]", pauseDate.Hour, now.Hour, diff.Hours));

            if (diff.Hours >= LOGIN_BONUS_CEHCK_TIME || diff.Days >= 1)
            {
                CodexUtil.DLog(string.Format("LoginBonusCheck::session time out"));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Polls each frame until any screen transition in progress ends, then moves to the boot
        /// screen.
        /// </summary>
        IEnumerator ToBootScreen()
        {
            while (SingletonBase<ScreenManager>.Instance.IsMoveScreenNow.Value)
            {
                yield return null;
            }

            yield return SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ASSET_NAMES.Screen.No.BOOT, null).StartAsCoroutine();
        }

        /// <summary>
        /// Does nothing when offline. Otherwise it fetches login data, and if DATAPOOL then holds a
        /// login bonus it waits for any transition to end and opens the assess screen.
        /// </summary>
        IEnumerator ToHomeScreen()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield break;
            }
            
            yield return ObservableJRpc.GetLoginData().StartAsCoroutine();

            if (DATAPOOL.ROOT.loginbonus_get.NullOrEmpty() == false)
            {
                while (SingletonBase<ScreenManager>.Instance.IsMoveScreenNow.Value)
                {
                    yield return null;
                }

                yield return SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ASSET_NAMES.Screen.No.ASSESS, null).StartAsCoroutine();
            }
        }

        public enum FrameRateState
        {
            Battle,
            Normal,
            Loading,
            InitialDownloading,
        }

        /// <summary>
        /// Static and reads the static optionDatas, so it depends on Awake having loaded them.
        /// Energy saving forces 30 fps whatever the state.
        /// </summary>
        public static void SetTargetFrameRate(FrameRateState state)
        {
            if (optionDatas.EnergySaving == 1)
            {
                Application.targetFrameRate = 30;
            }
            else
            {
                switch (state)
                {
                    case FrameRateState.Battle:
                        Application.targetFrameRate = 30;
                        break;
                    case FrameRateState.Normal:
                        Application.targetFrameRate = 40;
                        break;
                    case FrameRateState.Loading:
                        Application.targetFrameRate = 60;
                        break;
                    case FrameRateState.InitialDownloading:
                        Application.targetFrameRate = 30;
                        break;
                }
            }

            CodexUtil.DLog("SetTargetFrameRate :" + Application.targetFrameRate);
        }


        /// <summary>
        /// Paired with OnDisable so the handler is never registered twice and gets no callbacks
        /// while disabled.
        /// </summary>
        void OnEnable()
        {
            Application.logMessageReceived += HandleLog;
        }

        void OnDisable()
        {
            Application.logMessageReceived -= HandleLog;
        }

        /// <summary>
        /// Forwards only uncaught exceptions, with a prefix and the stack trace, to CodexUtil.ELog.
        /// </summary>
        void HandleLog(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                var exceptionCatchMessage = "[Codex Exception] " + logString + '\n' + stackTrace;
                CodexUtil.ELog(exceptionCatchMessage);
            }
        }
    }
}
