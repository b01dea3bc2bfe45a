// Stand-in for the engine's Android Java bridge (UnityEngine.AndroidJavaObject/AndroidJavaClass):
// the "device" behind the game's Android plug-ins. No Java runs; a call answers from the device's
// answer table by method name, else with the type's plain value (0, false, an empty string): an
// empty push token, a movie that ends as soon as it has started, a store that lists the products the
// game asks for (CreateSkuValueList; no price known) and answers every purchase unpaid (the billing
// answer is "billing unavailable", "item unavailable" for a product it does not list; only a test's
// own change of the answers makes one paid), and the device's Play Games account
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

        // The store: the products last listed, and the one being bought.
        public static HashSet<string> StoreProducts = new HashSet<string>();
        static string purchasing;

        // A movie started with MediaPlay reports playing for one check, then has ended.
        static int movieChecksLeft;

        public static bool AchievementsSignedIn = true;
        public static readonly SortedSet<string> UnlockedAchievements = new SortedSet<string>();
        // The device's scheduled local notifications: key -> the message.
        public static readonly Dictionary<int, string> Notifications = new Dictionary<int, string>();

        public void CallStatic(string methodName, params object[] args)
        {
            if (methodName == "CreateSkuValueList") StoreProducts = new HashSet<string>(((string)args[0]).Split(','));
            if (methodName == "StartPurchase") purchasing = (string)args[0];
            // A consumed purchase is no longer owned.
            if (methodName == "CounmeAsync") { purchasing = null; Answers.Remove("AlreadyOwnedInfo"); }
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
            if (name == "GetRequestCode" && purchasing != null && !StoreProducts.Contains(purchasing)) return (T)(object)4;
            if (Answers.TryGetValue(name, out var value)) return (T)Convert.ChangeType(value, typeof(T));
            if (name == "GetPurchaseProductId" && purchasing != null) return (T)(object)purchasing;
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
