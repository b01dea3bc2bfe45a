/*
 * Reads and writes the game's local settings through Unity PlayerPrefs, with one static property
 * per key so callers never handle key strings. Most getters supply a default when the key is
 * missing. Most setters call PlayerPrefs.Save at once. The battle time scale, battle speed, AC
 * mode and guardian index setters do not, so their values persist only once a later Save runs. The
 * UUID, the native tag name and the AI setting pass through _z7ms on write and _d4Kb on read. Map
 * area state is keyed per map and per UUID prefix, so a UUID must be stored before it is used.
 */
namespace Codex
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Static wrapper over PlayerPrefs for local settings. The UUID, the native tag name and the AI
    /// setting are stored through the tordevia transforms, and all other keys are stored as plain
    /// values.
    /// </summary>
    public class PlayerPrefsData {
        /// <summary>
        /// Selects which PlayerPrefs setter ppSave uses for its boxed value.
        /// </summary>
        private enum SaveType { INT, FLOAT, STRING }

        /// <summary>
        /// These strings are the names values are saved under, so they must stay exactly as
        /// written; changing one leaves values saved under the old name unreachable.
        /// </summary>
        private static readonly string Key_UUID = "UUID";
        private static readonly string Key_CreateUID = "CREATE_UID";
        private static readonly string Key_ACMode = "ACMODE";
        private static readonly string Key_ACGuardianIndex = "ACGuardianIndex";
        /// <summary>
        /// Only a prefix: GetAreaStateJson and SetAreaStateJson append the map id and five UUID
        /// characters to it.
        /// </summary>
        private static readonly string Key_MapAreaState = "MAS";
        private static readonly string Key_ScreenHeightType = "ScreenHeightType";
        private static readonly string Key_DownLoadedBattleFieldAssetNameJson = "DownLoadedBattleFieldAssetNameJson";
        private static readonly string Key_USE_SMARTBEAT = "USE_SMARTBEAT";
        private static readonly string Key_LAST_MAPID = "LAST_MAPID";
        private static readonly string Key_LAST_AREAID = "LAST_AREAID";
        private static readonly string Key_LAST_CHANGENAME = "LAST_CHANGENAME";
        private static readonly string Key_BattleSpeedUp = "BATTLE_SPEED_UP";
        private static readonly string Key_PushToken = "PUSH_TOKEN";
        private static readonly string Key_NativeTagName = "NATIVE_TAG_NAME";

        private static readonly string Key_BridgeLoginTimeStamp = "BRIGE_LOGIN_TIME_STAMP";
        private static readonly string Key_BtlResVal = "BTLRESVAL";
        private static readonly string Key_TimeScale = "TimeScale";
        private static readonly string Key_SelectServer = "SelectServer";
        private static readonly string Key_SelectServerToggle = "SelectServerToggle";
        private static readonly string Key_GuardianPermissionTimeStamp = "GPTimeStamp";
        private static readonly string Key_BattleResumeDataPathType = "BATTLE_RESUME_DATA_PATH";
        private static readonly string Key_ErrorLogViewIsOn = "ErrorLogViewIsOn";//error view on off

        /// <summary>
        /// Holds 1 or 0 once the ACMode setter has run in this session and -1 before that; it is
        /// never read back from PlayerPrefs.
        /// </summary>
        public static int AcModeIndex = -1;

        /// <summary>
        /// Applies tordeVia.tordevia.d4Kb to values read from storage. Null or empty input is
        /// returned as it is without calling the transform, so a missing key reads as empty.
        /// </summary>
        internal static string _d4Kb(string str)
        {
            var result = str;
            if (!string.IsNullOrEmpty(str))
            {
                result = tordeVia.tordevia.d4Kb(str);
            }
            return result;
        }

        /// <summary>
        /// Applies tordeVia.tordevia.z7ms to values before they are stored. Unlike _d4Kb it has no
        /// null or empty guard, so such input goes straight to the transform.
        /// </summary>
        internal static string _z7ms(string str)
        {
            var result = str;
            result = tordeVia.tordevia.z7ms(str);
            return result;
        }

        //user情報の有無
        public static bool hasAccount()
        {
            // Checks the raw stored string, not the _d4Kb result, so any non-empty stored entry
            // counts as an account.
            string uuid = PlayerPrefs.GetString(Key_UUID);
            return !string.IsNullOrEmpty(uuid);
        }

        /// <summary>
        /// uuidを返す
        /// </summary>
        public static string UUID
        {
            get
            {
                // Returns the _d4Kb form of the stored value. If something is stored but the
                // transform yields empty, it logs an error and returns the raw stored string
                // instead; with nothing stored it returns empty.
                string result = PlayerPrefs.GetString(Key_UUID, string.Empty);
                string decryResult = _d4Kb(result);

                if (!string.IsNullOrEmpty(result) && string.IsNullOrEmpty(decryResult))
                {
                    Debug.LogError("result is empty");
                }
                else
                {
                    result = decryResult;
                }


                return result; ;
            }
        }

        /// <summary>
        /// Gets the smart beat user I.
        /// SmartBeat SDKは userID を 32 文字以下としています。32 文字以上の文字列を Login 関数に渡すと、ログインに失敗する
        /// </summary>
        /// <returns>The smart beat user I.</returns>
        public static string SmartBeatUserID
        {
            get
            {
                // Recomputed from UUID on every read, so it changes only when the stored UUID
                // does.
                return Crypt.GenerateMD5Hash(UUID);
            }
        }

        //uuidを作る（はじめて作成した時にしか作られない
        public static string CreateUUID()
        {
            // Logs and returns empty when the CreatedUID flag is set; that flag is written only
            // through the CreatedUID setter.
            if (CreatedUID)
            {
                Debug.LogError("UUID作成済み");
                return string.Empty;
            }

            var myGuid = Guid.NewGuid();
            // Format "D" gives 32 hex digits in 8-4-4-4-12 groups joined by hyphens, 36 characters
            // in all, before the transform.
            string uuid = myGuid.ToString("D");

            // The transformed form is both stored and returned, so the caller gets the stored
            // string, not what the UUID getter later gives back through _d4Kb.
            uuid = _z7ms(uuid);
            
            PlayerPrefs.SetString(Key_UUID, uuid);
            PlayerPrefs.Save();

            return uuid;
        }

        /// <summary>
        /// Gets or sets the brige login timestamp.
        /// </summary>
        public static string brige_login_time_stamp {
            get {
                // Both accessors log the value through CodexUtil.DLog; a missing key reads as
                // empty.
                var value = PlayerPrefs.GetString(Key_BridgeLoginTimeStamp, string.Empty);
                CodexUtil.DLog(string.Format("brige_login_time_stamp get : {0}", value));
                return value;
            }
            set {
                CodexUtil.DLog(string.Format("brige_login_time_stamp set : {0}", value));
                PlayerPrefs.SetString(Key_BridgeLoginTimeStamp, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PlayerPrefsData"/> created uid.
        /// </summary>
        /// <value><c>true</c> if created uid; otherwise, <c>false</c>.</value>
        public static bool CreatedUID
        {
            get
            {
                // Any non-zero stored int counts as true; a missing key reads as 0, which is
                // false.
                int intValue = (PlayerPrefs.GetInt(Key_CreateUID, 0));
                return intValue != 0 ;
            }
            set
            {
                PlayerPrefs.SetInt(Key_CreateUID, (value) ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PlayerPrefsData"/> smart beat.
        /// </summary>
        /// <value><c>true</c> if smart beat; otherwise, <c>false</c>.</value>
        public static bool UseSmartBeat
        {
            get
            {
                // Defaults to 1, so SmartBeat use is on until it is set false.
                int intValue = (PlayerPrefs.GetInt(Key_USE_SMARTBEAT, 1));
                return intValue != 0;
            }
            set
            {
                PlayerPrefs.SetInt(Key_USE_SMARTBEAT, (value) ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public static float BattleTimeScale
        {
            get
            {
                // Reads 2.2 when nothing is stored.
                return PlayerPrefs.GetFloat(Key_TimeScale, 2.2f);
            }
            set
            {
                // No Save here; the value persists only once some later PlayerPrefs.Save runs.
                PlayerPrefs.SetFloat(Key_TimeScale, value);
            }
        }

        public static int BattleSpeedUp
        {
            get
            {
                // Reads 0 when unset.
                return PlayerPrefs.GetInt(Key_BattleSpeedUp, 0);
            }
            set
            {
                PlayerPrefs.SetInt(Key_BattleSpeedUp, value);
            }
        }

        public static string PushToken
        {
            get
            {
                return PlayerPrefs.GetString(Key_PushToken, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(Key_PushToken, value);
                PlayerPrefs.Save();
            }
        }

        public static bool ACMode
        {
            get
            {
                return false;
            }
            set
            {
                // Writes the static AcModeIndex as well as the stored key, with no Save.
                AcModeIndex = value ? 1 : 0;
                PlayerPrefs.SetInt(Key_ACMode, AcModeIndex);
            }
        }

        public static int ACGuardianIndex
        {
            get
            {
                return PlayerPrefs.GetInt(Key_ACGuardianIndex, 0);
            }
            set
            {
                PlayerPrefs.SetInt(Key_ACGuardianIndex, value);
            }
        }

        
        public static int lastMapId
        {
            get
            {
                // Reads 0 when no map has been stored.
                return PlayerPrefs.GetInt(Key_LAST_MAPID, 0);
            }
            set
            {
                PlayerPrefs.SetInt(Key_LAST_MAPID, value);
                PlayerPrefs.Save();
            }
        }

        public static string lastAreaInfo
        {
            get
            {
                return PlayerPrefs.GetString(Key_LAST_AREAID, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(Key_LAST_AREAID, value);
                PlayerPrefs.Save();
            }
        }

        public static string GetAreaStateJson(int mapId)
        {
            // The key is MAS, then the map id, then the first five UUID characters; map 12 with a
            // UUID starting abcde gives MAS12abcde. This keeps the states of different maps and
            // accounts apart. A UUID shorter than five characters, including the empty one before
            // any account exists, makes Substring throw ArgumentOutOfRangeException.
            string key = Key_MapAreaState + mapId.ToString() + UUID.Substring(0,5);

            return PlayerPrefs.GetString(key, string.Empty);
        }

        public static void SetAreaStateJson(int mapId, string json)
        {
            // Must build the key exactly as GetAreaStateJson does, or stored states can no longer
            // be found.
            string key = Key_MapAreaState + mapId.ToString() + UUID.Substring(0, 5);

            PlayerPrefs.SetString(key, json);
            PlayerPrefs.Save();
        }

        public static int MainQuestOpenTime
        {
            get
            {
                // No default is passed, so a missing key reads as 0. The three quest open times
                // use literal key strings rather than the constants above.
                return PlayerPrefs.GetInt("main_quest_open_time");
            }
            set
            {
                PlayerPrefs.SetInt("main_quest_open_time", value);
                PlayerPrefs.Save();
            }
        }

        public static int EventQuestOpenTime
        {
            get
            {
                return PlayerPrefs.GetInt("event_quest_open_time");
            }
            set
            {
                PlayerPrefs.SetInt("event_quest_open_time", value);
                PlayerPrefs.Save();
            }
        }

        //探索のホームボタンを押されたその時間
        public static int SideQuestOpenTime
        {
            get
            {
                return PlayerPrefs.GetInt("side_quest_open_time");
            }
            set
            {
                PlayerPrefs.SetInt("side_quest_open_time", value);
                PlayerPrefs.Save();
            }
        }

        public static string AISetting
        {
            get
            {
                string str = PlayerPrefs.GetString("aisetting", string.Empty);
                // Only a non-empty stored value goes through _d4Kb. Unlike UUID there is no
                // fallback, so an empty transform result is returned as empty.
                if(!string.IsNullOrEmpty(str))
                {
                    str = _d4Kb(str);
                }
                return str;
            }
            set
            {
                // The value goes through _z7ms before storing, even when it is null or empty.
                PlayerPrefs.SetString("aisetting", _z7ms(value));
                PlayerPrefs.Save();
            }
        }

        public static bool AutoSetting
        {
            get
            {
                // Only a stored 1 counts as true, unlike CreatedUID, where any non-zero value
                // does; missing is false.
                return PlayerPrefs.GetInt("autoai", 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt("autoai", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public static int BattleResumeDataPathType
        {
            get
            {
                // Falls back to BattleResumeData.WRITE_TO_CACHE_ROOT when unset.
                return PlayerPrefs.GetInt(Key_BattleResumeDataPathType, BattleResumeData.WRITE_TO_CACHE_ROOT);
            }
            set
            {
                PlayerPrefs.SetInt(Key_BattleResumeDataPathType, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 画面解像度設定を保存し返す
        /// </summary>
        /// <value>The type of the screen height.</value>
        public static ScreenHeightType ScreenHeightTypeSet
        {
            get
            {
                ScreenHeightType type = (ScreenHeightType)PlayerPrefs.GetInt(Key_ScreenHeightType, (int)ScreenHeightType.Default);
                type = ApplicationManager.optionDatas.key;

                // A Default setting becomes HD_720 on Android; on other platforms Default is
                // returned unchanged.
                if (type == ScreenHeightType.Default)
                {
                    RuntimePlatform platform = Application.platform;

                    if (platform == RuntimePlatform.Android)
                    {
                        type = ScreenHeightType.HD_720;
                        return type;
                    }
                }

                return type;
            }
            set
            {
                PlayerPrefs.SetInt(Key_ScreenHeightType, (int)value);
                PlayerPrefs.Save();
            }
        }

        public static int TutorialMenu
        {
            get
            {
                return PlayerPrefs.GetInt("tutorial_menu");
            }
            set
            {
                // Routes through ppSave, which converts to int and saves.
                ppSave("tutorial_menu", value, SaveType.INT);
            }
        }

        /// <summary>
        /// Converts the boxed value with Convert, so a value that cannot be converted throws
        /// FormatException, InvalidCastException or OverflowException before anything is stored.
        /// PlayerPrefs.Save runs after the switch in every case.
        /// </summary>
        private static void ppSave(string key, object value, SaveType type)
        {
            switch (type)
            {
                case SaveType.INT:
                    PlayerPrefs.SetInt(key, Convert.ToInt32(value));
                    break;
                case SaveType.FLOAT:
                    PlayerPrefs.SetFloat(key, Convert.ToSingle(value));
                    break;
                case SaveType.STRING:
                    PlayerPrefs.SetString(key, Convert.ToString(value));
                    break;
            }
            PlayerPrefs.Save();
        }

        public static string DownLoadedBattleFieldNameJson
        {
            get
            {
                // The JSON is stored and returned as given; parsing it is left to callers.
                return PlayerPrefs.GetString(Key_DownLoadedBattleFieldAssetNameJson, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(Key_DownLoadedBattleFieldAssetNameJson, value);
                PlayerPrefs.Save();
            }
        }

        #region SelectServer Value
        public static string SelectServerName
        {
            get
            {
                return PlayerPrefs.GetString(Key_SelectServer, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(Key_SelectServer, value);
                PlayerPrefs.Save();
            }
        }
        public static int SelectServerToggle
        {
            get
            {
                // Defaults to 1 when unset.
                var code = PlayerPrefs.GetInt(Key_SelectServerToggle, 1);
                return code;
            }
            set
            {
                PlayerPrefs.SetInt(Key_SelectServerToggle, value);
                PlayerPrefs.Save();
            }
        }
        #endregion

        public static long lastChangeNameTime
        {
            get
            {
                // Stored as a string because PlayerPrefs has no long setter, so values above
                // int.MaxValue (2147483647) survive. Missing reads as "0" and an empty string as
                // 0. Non-numeric text makes long.Parse throw FormatException.
                var key = PlayerPrefs.GetString( Key_LAST_CHANGENAME,"0");
                if (!string.IsNullOrEmpty(key))
                {
                    return long.Parse(key);
                }

                return 0;
            }
            set
            {
                PlayerPrefs.SetString(Key_LAST_CHANGENAME, value.ToString());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 保護者の許可を定期的に送っている
        /// </summary>
        public static string GuardianPermissionTimeStamp
        {
            get
            {
                return PlayerPrefs.GetString(Key_GuardianPermissionTimeStamp, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(Key_GuardianPermissionTimeStamp, value);
                PlayerPrefs.Save();
            }
        }

        public static string NativeTagName
        {
            get
            {
                // Same read rule as UUID: the _d4Kb form, or the raw string plus an error log when
                // a stored value transforms to empty.
                string result = PlayerPrefs.GetString(Key_NativeTagName, string.Empty);
                string decryResult = _d4Kb(result);

                if (!string.IsNullOrEmpty(result) && string.IsNullOrEmpty(decryResult))
                {
                    Debug.LogError("NativeTagName result is empty");
                }
                else
                {
                    result = decryResult;
                }
                
                return result;
            }
            set
            {
                // Null or empty is ignored, so this setter cannot clear a stored name.
                if (string.IsNullOrEmpty(value)) return;

                string addEncry = value;
                var oldValue = NativeTagName;
                var isChange = false;

                if (string.IsNullOrEmpty(oldValue))
                {
                    isChange = true;
                }
                // Compares against the getter's output, so setting the name already stored skips
                // the transform, the write and the Save. For example, with foo stored, setting foo
                // does nothing.
                if (oldValue != addEncry)
                {
                    isChange = true;
                }
                if(isChange)
                {
                    addEncry = _z7ms(addEncry);

                    PlayerPrefs.SetString(Key_NativeTagName, addEncry);
                    PlayerPrefs.Save();
                }
            }
        }

        public static bool BtlResVal
        {
            get
            {
                int num = PlayerPrefs.GetInt(Key_BtlResVal, 0);
                // Only a stored 1 is true; a missing key gives false.
                bool flag = (num == 1 ? true : false);
                return flag;
            }
            set
            {
                int num = (value ? 1 : 0);
                PlayerPrefs.SetInt(Key_BtlResVal, num);
                PlayerPrefs.Save();
            }
        }

        public static bool ErrorLogViewIsOn
        {
            get
            {
                // Defaults to 1, so the error log view is on until turned off; only 1 reads as
                // true.
                int num = PlayerPrefs.GetInt(Key_ErrorLogViewIsOn, 1);
                bool flag = (num == 1 ? true : false);
                return flag;
            }
            set
            {
                int num = (value ? 1 : 0);
                PlayerPrefs.SetInt(Key_ErrorLogViewIsOn, num);
                PlayerPrefs.Save();
            }
        }
        
        public static string AppReviewVersion
        {
            get
            {
                return PlayerPrefs.GetString("app_review_version", string.Empty);
            }
            set
            {
                PlayerPrefs.SetString("app_review_version", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// NPCpartner参加するかどうか
        /// </summary>
        public static bool NpcJoinSetting
        {
            get
            {
                // A missing key reads as 0, so this setting is false until set.
                return PlayerPrefs.GetInt("npcjoin", 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt("npcjoin", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }
}
