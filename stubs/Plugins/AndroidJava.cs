// Stand-in for the engine's Android Java bridge (UnityEngine.AndroidJavaObject/AndroidJavaClass):
// the "device" behind the game's Android plug-ins. No Java runs; a call answers from the device's
// answer table by method name, else with the type's plain value (0, false, an empty string): an
// empty push token, a movie that ends as soon as it has started, no store products, and a purchase that is
// never paid (the billing answer is "billing unavailable"), and the device's Play Games account
// (achievements: signed in from the start, as the native activity signs in; an unlock is kept, and
// ShowAchievements lists what this device was given). Local notifications the app schedules are
// held by key until it clears them. A test may change an answer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Answers by Java method name; GetRequestCode/GetBillingCode 3 is BILLING_RESULT_BILLING_UNAVAILABLE.
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>
        {
            ["GetRequestCode"] = 3,
            ["GetBillingCode"] = 3,
        };

        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }

        public string ClassName { get; }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName);

        // A movie started with MediaPlay reports playing for one check, then has ended.
        static int movieChecksLeft;

        public static bool AchievementsSignedIn = true;
        public static readonly SortedSet<string> UnlockedAchievements = new SortedSet<string>();
        // The device's scheduled local notifications: key -> the message.
        public static readonly Dictionary<int, string> Notifications = new Dictionary<int, string>();

        public void CallStatic(string methodName, params object[] args)
        {
            if (methodName == "MediaPlay") movieChecksLeft = 1;
            if (methodName == "MediaStop") movieChecksLeft = 0;
            if (methodName == "SingIn") AchievementsSignedIn = true;
            if (methodName == "UnlockAchievement" && AchievementsSignedIn && UnlockedAchievements.Add((string)args[0]))
                Debug.Log("[Achievement] unlocked " + args[0]);
            if (methodName == "ShowAchievements") Debug.Log("[Achievement] " + string.Join(", ", UnlockedAchievements));
            if (methodName == "daltalorLocalNotificationSend")
            {
                Notifications[(int)args[2]] = (string)args[0];
                Debug.Log($"[device] notification {args[2]} at {DateTimeOffset.FromUnixTimeSeconds((long)args[1]):u}: {args[0]}");
            }
            if (methodName == "daltalorLocalNotificationClear" && Notifications.Remove((int)args[0]))
                Debug.Log($"[device] notification {args[0]} cleared");
        }

        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName);

        public T Get<T>(string fieldName) => Answer<T>(fieldName);

        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName);

        public void Dispose() { }

        static T Answer<T>(string name)
        {
            if (name == "IsMediaPlay") return (T)(object)(movieChecksLeft-- > 0);
            if (name == "IsOKAchievement") return (T)(object)AchievementsSignedIn;
            if (Answers.TryGetValue(name, out var value)) return (T)Convert.ChangeType(value, typeof(T));
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
