/*
 * Holds static, process-wide values that screens share: temporary selections, sort keys, scroll
 * positions, session strings and cached server data. Most fields are plain statics that last only
 * for the process, but mapId and the last-area list are read from and written back to
 * PlayerPrefsData. The last-area list is loaded lazily from JSON, updated for the current mapId,
 * and written back only when a value changes. The SSK setter also updates HSSK, which is
 * read-only.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Codex.Quest;
using Codex.Ranking;
using Datapool.Staticdata;
using CONSTPARAM;
using System.Linq;

namespace Codex {
  /// <summary>
  /// 編成やイベントボスなどで仮選択中の情報保存用
  /// </summary>
  public class TemporarilySaved {
		/// <summary>
		/// Scroll positions keyed by an int ID, kept while the process runs.
		/// </summary>
		public static Dictionary<int, float> EventScreenScrolPos = new Dictionary<int, float>();
		public static int[] newOpenTileID;

		/// <summary>
		/// [★デフォルト値]ソートキー
		/// </summary>
		public static int SortKey = 12;
		/// <summary>
		/// [★デフォルト値]ソート指定用key
		/// </summary>
		public static int[] VisibleId = new int[]{ 
			1
		};

    public static float gdListScroll = 1f;

    /// <summary>
    /// [★デフォルト値]装備ソートのキー
    /// </summary>
    public static int GearSortKey = 2;

    public static List<int> usedTips = new List<int>();

    /// <summary>
    /// Defaults are 1, 3 and 7.
    /// </summary>
    public static int[] conditionkeys = new int[] {
      1, 3, 7
    };
    /// <summary>
    /// Writes the defaults into the existing array rather than replacing it, so any code that holds
    /// this array reference sees the reset values.
    /// </summary>
    public static void InitConditionKeys()
    {
      conditionkeys[0] = 1;
      conditionkeys[1] = 3;
      conditionkeys[2] = 7;
    }

		/// <summary>
		/// 0 means not loaded yet; the mapId getter fills it in.
		/// </summary>
		private static int _mapid = 0;
    public static int lastOpenAreaId = 0;
    /// <summary>
    /// 仮選択中のエリアID
    /// </summary>
    public static int areaId = 0;
    /// <summary>
    /// Stays null until InitializeLastAreaInfo first runs; after that it is never null again.
    /// </summary>
    static List<LastAreaInfomation> lastAreaInfo = null;

		/// <summary>
		/// 仮選択中のマップID
		/// </summary>
		/// <value>The mapid.</value>
		public static int mapId {
			// On first read the cached value is 0, so lastMapId is read from PlayerPrefsData; if
			// that is also 0, 101 is used and stored back. The default is therefore saved only
			// once.
			get {
				if (_mapid == 0) {
					_mapid = PlayerPrefsData.lastMapId;
				}
				if (_mapid == 0) {
					_mapid = 101;
					PlayerPrefsData.lastMapId = 101;
				}
        return _mapid;
			} set {
				//値が変われば保存
				if (_mapid != value) {
					PlayerPrefsData.lastMapId = value;
				}
				_mapid = value;
			}
		}

    /// <summary>
    /// 保存済みの最後に開いていたエリアを初期化する　（保存して無い場合）
    /// </summary>
    static void InitializeLastAreaInfo()
    {
      //値が取ってこれていたら抜ける
      if (lastAreaInfo != null) return;

      var lastAreaInfoJson = PlayerPrefsData.lastAreaInfo;
      // An empty stored string means nothing has been saved yet, so an empty list is used instead
      // of deserializing.
      if (lastAreaInfoJson != string.Empty)
      {
        lastAreaInfo = JsonConvert.DeserializeObject<List<LastAreaInfomation>>(lastAreaInfoJson);
      }
      else
      {
        lastAreaInfo = new List<LastAreaInfomation>();
      }
    }

    /// <summary>
    /// 最後に開いていたエリアを取得する
    /// </summary>
    /// <returns>The last area identifier.</returns>
    /// <param name="mapid">Mapid.</param>
    public static int GetLastAreaId(int mapid)
    {
      InitializeLastAreaInfo();

      for (int i = 0; i < lastAreaInfo.Count; i++)
      {
        if (lastAreaInfo[i].mapid == mapid)
        {
          return lastAreaInfo[i].areaid;
        }
      }
      return 0;
    }

    /// <summary>
    /// The key is the current mapId, not a parameter; for example, with mapId 101 and no entry,
    /// SetLastAreaId(5) adds {101, 5} and saves.
    /// </summary>
    public static void SetLastAreaId(int areaid)
    {
      InitializeLastAreaInfo();

      int hitIndex = -1;
      for (int i = 0; i < lastAreaInfo.Count; i++)
      {
        if (lastAreaInfo[i].mapid == TemporarilySaved.mapId)
        {
          hitIndex = i;
          break;
        }
      }

      var isChanged = false;
      if (hitIndex != -1)
      {
        //もともとありました
        if (lastAreaInfo[hitIndex].areaid != areaid) isChanged = true;
        lastAreaInfo[hitIndex].areaid = areaid;
      }
      else
      {
        //キーが見つからなかったので登録します
        var info = new LastAreaInfomation();
        info.mapid = TemporarilySaved.mapId;
        info.areaid = areaid;
        lastAreaInfo.Add(info);
        isChanged = true;
			}

			// The whole list is serialized to JSON and stored only after an add or a changed area
			// ID, so repeated identical calls cost no write.
			if (isChanged)
			{
				//値に変化があったので保存します
				var lastAreaInfoJson = JsonConvert.SerializeObject(lastAreaInfo);
				PlayerPrefsData.lastAreaInfo = lastAreaInfoJson;
			}
		}

		/// <summary>
		/// ログインに使うDviceType
		/// </summary>
		public static int deviceType
		{
			get
			{
        // 1 on iPhone and 2 on every other platform, including the editor.
        return (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) ? 1 : 2;
      }
		}

		public static string nativeSessionId = string.Empty;

		internal static string ssk = null;
		/// <summary>
		/// Setting SSK also updates hssk: a non-empty value is passed with its length to
		/// tordeVia.tordevia._aysm, and null or empty is copied as is.
		/// </summary>
		public static string SSK
		{
			get
			{
				return ssk;
			}
			set
			{
				ssk = value;
				if (!string.IsNullOrEmpty(value))
				{
					hssk = tordeVia.tordevia._aysm(value, value.Length);
				}
				else
				{
					hssk = value;
				}
			}
		}

    #region - not save static field -

		/// <summary>
		/// HSSK has no setter; within this file only the SSK setter writes hssk.
		/// </summary>
		internal static string hssk = null;
    /// <summary>
    /// ハッシュ化したSSK
    /// </summary>
    public static string HSSK
    {
      get
      {
        return hssk;
      }
    }

    public static bool isBridgeMaintenance = false;

    public static BridgeConnection.NativeSessionParam lastErrorSession = null;

    public static bool HasUUID = false;

    public static List<Datapool.Staticdata.Tipsmodel> tipsModels = new List<Datapool.Staticdata.Tipsmodel>();
   
		/// <summary>
		/// [ガチャ]現在選択中のガチャID
		/// </summary>
		public static int selectedGachaId = 0;
    /// <summary>
    /// [ガチャ]選択中の情報ID
    /// </summary>
    public static int selectedInfoId = 0;
    /// <summary>
    /// ログインボーナスのupdatequestを検出したときの日付
    /// </summary>
    public static Int64 map_nextloginbonustime = -1;
		/// <summary>
		/// -1 marks these update IDs as not set.
		/// </summary>
		public static int map_updatequestid = -1;
		public static int map_updateid = -1;
    public static int home_option_id = 0;
		public static int event_banner_id = -1;
    public static int stage_updatequestid = -1;
    public static int stage_updateid = -1;


    public static int termstatus = -1;
    public static int hikitugistatus = 0;
    /// <summary>
    /// プッシュトークン無効の場合は空
    /// </summary>
    public static string pushToken = string.Empty;
    public static int battleResultGetCoin = 0;

    public static int transitionBackUpPage = 0;
    /// <summary>
    /// メンテナンスのときに返ってくるメッセージ
    /// </summary>
    public static string maintenanceMessage = string.Empty;

    /// <summary>
    /// Stores a long time value for each ranking request type.
    /// </summary>
    public static Dictionary<RANKING_REQUEST_TYPE, long> RankingRequestCacheTime =
      new Dictionary<RANKING_REQUEST_TYPE, long>();

    public static bool isPlayPromo = false;

		public static bool isNpcJoin = false;

		public static bool isInitializeError = false;

		static QuestReceiveInfo[] _cacheQuestArray = null;
		/// <summary>
		/// The setter logs the quest IDs through CodexUtil.DLog before it stores a non-null array;
		/// a null array is stored without logging.
		/// </summary>
		public static QuestReceiveInfo[] CacheQuestArray
		{
			get
			{
        return _cacheQuestArray;
      }
			set
			{
				if(value != null)
				{
					CodexUtil.DLog(string.Format("set _cacheQuestArray :: [questID] {0}",value.Select(x=>x.Quest.ID).ToResult()));
				}
				_cacheQuestArray = value;
			}
		}

    #endregion
  }
}
