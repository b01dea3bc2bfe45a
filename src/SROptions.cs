using SRF;
using System;
using System.ComponentModel;
using UnityEngine;
using UniRx;
#if UNITY_5_2 || UNITY_5_3 || UNITY_5_4 || UNITY_5_5 || UNITY_5_6 || UNITY_5_7 || UNITY_5_8 || UNITY_5_9 || UNITY_5_10 || UNITY_5_11 || UNITY_5_12 || UNITY_5_13 || UNITY_5_14 || UNITY_5_15 || UNITY_5_16 || UNITY_5_17 || UNITY_5_18
using UnityEngine.SceneManagement;
#endif

using Codex;

public class SROptions
{
    static readonly SROptions _current = new SROptions();

    private int targetFrameRate;

    [SROptions.NumberRange(30, 60)]
    [Category("FrameRate")]
    public int FrameRate
    {
        get
        {
            if (targetFrameRate == 0)
                return Application.targetFrameRate;
            else
                return targetFrameRate;
        }

        set
        {
            targetFrameRate = value;
            Application.targetFrameRate = targetFrameRate;
            OnPropertyChanged("FrameRate");
        }
    }

    [Category("DebugTool")]
    public void アセットバンドル削除()
    {
        AssetBundleDownloader.GetDownLoader().ClearAllAssetBundles()
            .Subscribe(x => {
            Application.Quit();
        });
    }

    [Category("Refund")]
    public void 返金ダイアログ表示()
    {
        const string path = "Screen/AppStart/OtherContactDialog";

        ResourceLoader.Instance.LoadAsync(path, false, (GameObject obj) =>
        {
            ScreenManager.Instance.ShowDialog(obj, OtherContactDialog.REFUND.ToString()).StartAsCoroutine();
        });
    }

    [Category("SmartBeat")]
    public void ScreenShotON()
    {
        SmartBeat.SmartBeat.enableScreenshot();
    }

    [Category("SmartBeat")]
    public void ScreenShotOFF()
    {
        SmartBeat.SmartBeat.disableScreenshot();
    }

    // Sned the device informatin by email
    [Category("SmartBeat")]
    public void SendMail()
    {
        var to = String.Empty;
        var subject = "Codex SmartBeat,Device Info";
        var body = GetDeviceInfoStrings();
        subject = Uri.EscapeDataString(subject);
        body = Uri.EscapeDataString(body);
        Application.OpenURL("mailto:" + to + "?subject=" + subject + "&body=" + body);
    }

    public static string GetDeviceInfoStrings()
    {
        string info = string.Empty;
        AddString(ref info, "GameServer", DatapoolApi.APP_GAME_SERVER_URL);
        AddString(ref info, "BattleServer", DatapoolApi.GAME_SERVER_URL);
        if(!string.IsNullOrEmpty(DATAPOOL.ROOT.uid))
        {
            AddString(ref info, "UID", DATAPOOL.ROOT.uid);
        }
        AddString(ref info, "SmartBeatId", PlayerPrefsData.SmartBeatUserID);
        AddString(ref info, "ProductName", Application.productName);
        AddString(ref info, "VersionName", ApplicationVersion.GetAppVersionName());
        AddString(ref info, "UnityVersion", Application.unityVersion);
        AddString(ref info, "Device Model", SystemInfo.deviceModel);
        AddString(ref info, "OperatingSystem", SystemInfo.operatingSystem);
        AddString(ref info, "ProcessorType", SystemInfo.processorType);
        AddString(ref info, "System MemorySize", SystemInfo.systemMemorySize.ToString());

        return info;
    }

    static void AddString(ref string dst, string src1, string src2)
    {
        dst += (src1 + ":" + src2 + "\n");
    }

    [SROptions.NumberRange(0.25f, 4.0f)]
    [Category("BattleTimeScale")]
    public float TimeScale
    {
        get
        {
            return PlayerPrefsData.BattleTimeScale;
        }

        set
        {
            PlayerPrefsData.BattleTimeScale = value;
            if(BattlePlayer.Instance != null && BattlePlayer.Instance.Controller3D != null)
                Time.timeScale = value;
        }
    }

    [Category("DebugTool")]
    public void アカウント削除()
    {
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }

    [Category("DebugTool")]
    public void GetUUID()
    {
        SRDebug.Instance.HideDebugPanel();
        Debug.Log("現在のUUIDは ".Color(Color.cyan) + " " + PlayerPrefsData.UUID);
    }

    [Category("Adventure")]
    [NumberRange(999, 9999)]
    public int ScenerioId
    {
        get
        {
            return ADVController.Instance.testPlayId;
        }

        set
        {
            ADVController.Instance.testPlayId = value;
        }
    }

    [Category("Adventure")]
    public void PlayScenario()
    {
        ADVController.Instance.testPlay();
    }

    [Category("DebugTool")]
    public bool デバッグテキスト表示
    {
        get
        {
            return DebugInfo.Instance.isEnable.Value;
        }

        set
        {
            DebugInfo.Instance.isEnable.Value = value;
        }
    }

    [Category("DebugTool")]
    public bool エージングテスト
    {
        get
        {
            return AisingTestController.Instance.IsAisingTest;
        }

        set
        {
            AisingTestController.Instance.IsAisingTest = value;
        }
    }

    [Category("DebugTool")]
    public bool エラーログ表示
    {
        get
        {
            return ErrorLogView.Instance.isVisible.Value;
        }

        set
        {
            ErrorLogView.Instance.isVisible.Value = value;
        }
    }

    [Category("DebugTool")]
    public bool エラーログ有効化フラグ
    {
        get
        {
            return PlayerPrefsData.ErrorLogViewIsOn;
        }

        set
        {
            PlayerPrefsData.ErrorLogViewIsOn = value;
        }
    }

    [Category("Tutorial Debug")]
    public void SkipTutorial()
    {
        TutorialController.Instance.SkipTutorial();
        Application.Quit();
    }

    [Category("Tutorial Debug")]
    public void MenuTutorialReset()
    {
        TutorialController.Instance.ResetMenuFlg();
    }

    [Category("Tutorial Debug")]
    public bool IsMaskDebug
    {
        get
        {
            return TutorialController.Instance.maskDebug;
        }

        set
        {
            TutorialController.Instance.maskDebug = value;
        }
    }

    [Category("Achievement ")]
    public void SingIn()
    {
        daltalor.Achievement.SingIn();
    }

    [Category("Achievement ")]
    public void Show()
    {
        if (daltalor.Achievement.IsAllOK())
        {
            daltalor.Achievement.Show();
        }
        else
        {
            daltalor.Achievement.SingIn();
            daltalor.Achievement.Show();
        }
    }

    [Category("Achievement ")]
    public void RemoveAllAchievements()
    {
    }

    [Category("画面遷移テスト")]
    public void On()
    {
        ScreenTransitionTest.Instantiate();
    }

    [Category("画面遷移テスト")]
    public void 記録開始()
    {
        if (null != ScreenTransitionTest.Instance)
        {
            ScreenTransitionTest.Instance.StartTapRecord();
        }
    }

    [Category("画面遷移テスト")]
    public void 記録終了()
    {
        if (null != ScreenTransitionTest.Instance)
        {
            ScreenTransitionTest.Instance.StopTapRecord();
        }
    }

    [Category("画面遷移テスト")]
    public void RunTest()
    {
        if (null != ScreenTransitionTest.Instance)
        {
            ScreenTransitionTest.Instance.RunTest();
        }
    }

    public static SROptions Current
    {
        get
        {
            return _current;
        }
    }

    public event SROptionsPropertyChanged PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }

    #region Attributes
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;

        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }
    #endregion
}
