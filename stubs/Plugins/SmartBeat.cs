// Stand-in for the SmartBeat crash-report SDK's facade SmartBeat.SmartBeat: nothing is sent
// anywhere; it prints what it is told and keeps its switches. The project's own
// SmartBeatBehaviour (src/SmartBeat/) calls it.
using UnityEngine;

namespace SmartBeat
{
    public static class SmartBeat
    {
        public static bool enabled { get; private set; }
        public static bool screenshotEnabled { get; private set; } = true;
        public static string userId { get; private set; }

        public static void init(string appKey, bool enabled)
        {
            SmartBeat.enabled = enabled;
            Print("init " + appKey + (enabled ? " (enabled)" : " (disabled)"));
        }

        public static void setUserId(string userId)
        {
            SmartBeat.userId = userId;
            Print("user " + userId);
        }

        public static void onPause(bool pause) => Print(pause ? "pause" : "resume");
        public static void enable() => enabled = true;
        public static void disable() => enabled = false;
        public static void enableScreenshot() => screenshotEnabled = true;
        public static void disableScreenshot() => screenshotEnabled = false;
        public static void enableLog() => Print("log on");
        public static void enableDebugLog(string tag) => Print("debug log " + tag);
        public static void enableLogRedirect(string tag) => Print("log redirect " + tag);
        public static void leaveBreadcrumb(string breadcrumb) => Print("breadcrumb " + breadcrumb);

        static void Print(string message) => Debug.Log("[SmartBeat] " + message);
    }
}
