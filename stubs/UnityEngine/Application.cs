// Stand-in for the engine's UnityEngine.Application: the device's answers (Android), the data
// folders under a root the host chooses (SetDataFolder), OpenURL (printed), Quit (ends the loop)
// and the log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string _root;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // Sets the folder holding persistentDataPath, temporaryCachePath, dataPath and streamingAssetsPath.
        public static void SetDataFolder(string folder)
        {
            _root = Path.GetFullPath(folder);
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// All four folders sit under the root from SetDataFolder, or under a folder in the system
        /// temp directory before that is called, and each is created when read. In Unity the
        /// platform fixes these paths.
        /// </summary>
        static string Dir(string name)
        {
            var path = Path.Combine(_root ?? Path.Combine(Path.GetTempPath(), "codex-player"), name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");
        public static string dataPath => Dir("data");
        public static string streamingAssetsPath => Dir("StreamingAssets");

        /// <summary>
        /// These are fixed answers whatever machine runs the stub, while Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "Codex";
        public static string bundleIdentifier { get; set; } = "jp.codex.client";
        public static string unityVersion => "5.6.7f1";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);

        public static void Quit() => EngineLoop.RequestQuit();

        // Handlers run on the loop's thread, as in the engine; a message logged elsewhere is passed on there.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (!EngineLoop.OnLoopThread)
            {
                EngineLoop.Post(() => RaiseLog(condition, stackTrace, type));
                return;
            }
            var handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try { h(condition, stackTrace, type); }
                catch (Exception e) { Console.Out.WriteLine("Exception in log callback: " + e.Message); }
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown, Hungarian = 18
    }
}
