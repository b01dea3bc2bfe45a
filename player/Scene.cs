// The first scene, as the engine would load it: the root objects and the scripts each carries, named
// as a scene file names them. Every object is created inactive and its serialized fields are filled by
// the engine's view rule (ViewBuilder, with src/Resources/views.json); then the scene-level references
// are set and the objects are activated in order, so every script exists before any Awake runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class FirstScene
    {
        // Root objects in activation order: ScreenManager before ApplicationManager (whose Awake finds
        // and hides it), SoundLoader before SePlayer (whose Awake calls it).
        static readonly (string name, string[] scripts)[] Roots =
        {
            ("DefaultCamera", new[] { "Camera" }),
            ("EventSystem", new[] { "EventSystem" }),
            ("ScreenManager", new[] { "RectTransform", "ScreenManager" }),
            ("SoundLoader", new[] { "SoundLoader" }),
            ("SePlayer", new[] { "SePlayer" }),
            ("BGMPlayer", new[] { "BGMPlayer" }),
            ("VoicePlayer", new[] { "VoicePlayer" }),
            ("MoviePlayer", new[] { "MoviePlayer" }),
            ("TutorialController", new[] { "TutorialController" }),
            ("ADVController", new[] { "ADVController" }),
            ("StaminaManager", new[] { "StaminaManager" }),
            ("DebugInfo", new[] { "DebugInfo" }),
            ("ErrorLogView", new[] { "ErrorLogView" }),
            ("PhotonManager", new[] { "PhotonManager", "PunObservableTrigger", "PhotonView", "ChatRpcObject" }),
            ("BattleMasterClient", new[] { "PhotonView" }),
            ("AisingTestController", new[] { "AisingTestController" }),
            ("BattleResourceCache", new[] { "BattleResourceCache" }),
            ("AssetBundleDownloader", new[] { "AssetBundleDownloader" }),
            ("FoxSDKManager", new[] { "FoxSDKManager" }),
            ("FoxAnalyticsSession", new[] { "FoxAnalyticsSession" }),
            ("ConnectionStateChecker", new[] { "ConnectionStateChecker", "Text" }),
            ("Canvas", new[] { "Canvas" }),
            ("ApplicationManager", new[] { "ApplicationManager" }),
        };

        // Children the scripts look up by path rather than through a serialized field.
        static readonly (string root, string path, string component)[] Children =
        {
            ("DebugInfo", "Vertical/ScreenTransitionTimeLog", "Text"),
            ("DebugInfo", "Vertical/MemoryUsage", "Text"),
            ("DebugInfo", "DependedABLoadTimeLog", "Text"),
            // The battle's turn prompt ends by calling the ability checker (BattlePlayer.Prompt).
            ("Canvas", "AbilityChecker", "AbilityChecker"),
        };

        // A debug client's scene adds the debug tools, last: the aging test the debug menu switches,
        // the debug canvas (no code opens it) and the test battle start, both worked from the inspector.
        static readonly (string name, string[] scripts)[] DebugRoots =
        {
            ("AisingTestController", new[] { "AisingTestController" }),
            ("DebugCanvas", new[] { "DebugCanvas" }),
            ("TestBattleStartProtocol", new[] { "TestBattleStartProtocol" }),
        };

        // The debug canvas's test buttons carry their request's arguments (the gear button its
        // string ones) beside the Button.
        static readonly (string root, string path, string component)[] DebugChildren =
            new[] { "testCoinButotn", "testSetRank", "testAp", "testItemGuardian", "testItemStone", "testItemTicket",
                "testFriendPoint", "testStageClear", "testQuestHunt", "testQuestItem" }
            .Select(b => ("DebugCanvas", b, "TestProtocolParam"))
            .Append(("DebugCanvas", "equipButton", "TestProtocolParam2")).ToArray();

        static bool screenLineAdded;

        // The scripts the scene names that the build lacks (each such object is still created, as the
        // engine keeps an object whose script is missing).
        public static List<string> MissingScripts { get; } = new List<string>();

        // Builds the scene and activates it; the first frame then runs the Start methods.
        public static void Build()
        {
            // The game's scripts (src/Codex.csproj), loaded as the engine loads its script assembly.
            Assembly.Load("Codex");
            MissingScripts.Clear();
            var objects = new List<GameObject>();
            bool debug = Codex.Operation.CodexFlags.IS_DEBUG_MENU_USE;
            if (debug) DebugPanel.Install();
            foreach (var (name, scripts) in debug ? Roots.Concat(DebugRoots) : Roots)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                // The battle finds its resource cache by the tag the scene gives it.
                if (name == "BattleResourceCache") go.tag = name;
                foreach (var script in scripts)
                {
                    var type = ViewBuilder.FindComponentType(script);
                    if (type == null)
                    {
                        MissingScripts.Add(script);
                        continue;
                    }
                    var component = go.GetComponent(type) ?? go.AddComponent(type);
                    ViewBuilder.Fill(component);
                }
                objects.Add(go);
            }
            foreach (var (root, path, component) in debug ? Children.Concat(DebugChildren) : Children)
                AddChild(objects.Find(g => g.name == root).transform, path, ViewBuilder.FindComponentType(component));
            if (MissingScripts.Count > 0)
                Debug.LogWarning("first scene: scripts missing from the build: " + string.Join(", ", MissingScripts));
            SetSceneReferences(objects.Find(g => g.name == "ScreenManager"), objects.Find(g => g.name == "DefaultCamera"));
            // The battle's resource cache preloads bundles in its Start: it wakes once the boot has
            // read the bundle manifest (in the game it belongs to the battle, long after the boot).
            var cache = objects.Find(g => g.name == "BattleResourceCache");
            foreach (var go in objects) if (go != cache) go.SetActive(true);
            Action wake = null;
            wake = () =>
            {
                var downloader = Codex.AssetBundleDownloader.GetDownLoader();
                if (downloader == null || !downloader.FinishLoadAllAssetBundleInfo) return;
                EngineLoop.FrameStarted -= wake;
                cache.SetActive(true);
            };
            EngineLoop.FrameStarted += wake;
        }

        static void AddChild(Transform parent, string path, Type component)
        {
            foreach (var name in path.Split('/'))
            {
                var child = parent.Find(name);
                if (child == null)
                {
                    child = new GameObject(name, typeof(RectTransform)).transform;
                    child.SetParent(parent, false);
                }
                parent = child;
            }
            if (component != null && parent.GetComponent(component) == null) parent.gameObject.AddComponent(component);
        }

        // What the view rule cannot know because it belongs to the scene: the screen manager draws with
        // the scene's camera; the scripts that show and hide their parent (the background images as
        // the screen settings say, the connecting circle) sit in holders of their own, the circle's
        // hidden until a request shows it; the background starts with a blank sprite. The screens sit
        // under the screen manager, a UI object with a RectTransform (a screen may size itself from it).
        static void SetSceneReferences(GameObject screenManager, GameObject camera)
        {
            screenManager.AddComponent<RectTransform>();
            var manager = screenManager.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == "ScreenManager");
            if (manager == null) return;
            manager.GetType().GetField("DefaultCamera")?.SetValue(manager, camera.GetComponent<Camera>());

            var background = Holder(screenManager.transform, "Background", true, true, "backgroundImage", "backgroundRawImage");
            Holder(screenManager.transform, "Connecting", false, false, "connectingView");
            var image = background.Find("backgroundImage")?.GetComponent<Image>();
            if (image != null) image.sprite = (Sprite)Resources.Placeholder(typeof(Sprite), "none");
        }

        // A holder drawn first (behind the screens) or last (over them and the dialogs).
        static Transform Holder(Transform parent, string name, bool active, bool behind, params string[] children)
        {
            var holder = new GameObject(name, typeof(RectTransform)).transform;
            holder.SetParent(parent, false);
            if (behind) holder.SetSiblingIndex(0);
            foreach (var child in children.Select(parent.Find).Where(c => c != null).ToList())
                child.SetParent(holder, false);
            holder.gameObject.SetActive(active);
            return holder;
        }

        // Adds the first line of the `screen` listing once: the current screen's class and its dialogs.
        public static void AddScreenLine()
        {
            if (screenLineAdded) return;
            screenLineAdded = true;
            EngineCommands.AddScreenPart(10, WriteScreenLine);
        }

        // "screen: BootScreen" and, when dialogs are open, "dialogs: TermsDialog" (bottom to top),
        // read from the ScreenManager.
        public static void WriteScreenLine(TextWriter output)
        {
            var type = ViewBuilder.FindComponentType("ScreenManager");
            var manager = type == null ? null : Object.FindObjectOfType(type);
            if (manager == null)
            {
                output.WriteLine("screen: (no ScreenManager)");
                return;
            }
            var current = type.GetProperty("CurrentScreen")?.GetValue(manager) as Object;
            output.WriteLine("screen: " + (current == null ? "(none)" : current.GetType().Name));
            var stack = type.GetField("dialogStack", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(manager) as IEnumerable;
            var dialogs = stack == null ? new List<string>()
                : stack.Cast<GameObject>().Where(d => d != null).Reverse().Select(ScreenClassOf).ToList();
            if (dialogs.Count > 0) output.WriteLine("dialogs: " + string.Join(", ", dialogs));
        }

        // The class of the screen script an object carries (one deriving from ScreenBase), else its name.
        static string ScreenClassOf(GameObject go)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
                for (var t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == "ScreenBase") return c.GetType().Name;
            return go.name;
        }
    }
}
