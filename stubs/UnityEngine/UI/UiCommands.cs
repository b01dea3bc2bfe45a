// Stand-in for the player's finger on the engine's UI: the typed commands `tap NAME`,
// `hold NAME SECONDS` (a long press), `type NAME TEXT`, `set NAME VALUE`, and the UI part of
// `screen` (the active texts and the tappable names). NAME matches an object's name or the end of
// its hierarchy path ("Dialog/OkButton"); when several objects match, the one drawn last (on top)
// is used, and NAME#N takes the Nth match in drawing order (objects of one path are listed so).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UiCommands
    {
        // Registered with the engine stand-in's command dispatcher when the stand-ins load.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install()
        {
            EngineCommands.Register("tap", rest => EngineCommands.Output.WriteLine(Tap(rest)));
            EngineCommands.Register("hold", rest =>
            {
                var space = rest.LastIndexOf(' ');
                if (space < 0 || !float.TryParse(rest.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float s))
                    throw new ArgumentException("usage: hold NAME SECONDS");
                EngineCommands.Output.WriteLine(Hold(rest.Substring(0, space), s));
            });
            EngineCommands.Register("type", rest =>
            {
                var space = rest.IndexOf(' ');
                if (space < 0) throw new ArgumentException("usage: type NAME TEXT");
                EngineCommands.Output.WriteLine(Type(rest.Substring(0, space), rest.Substring(space + 1)));
            });
            EngineCommands.Register("set", rest =>
            {
                var space = rest.IndexOf(' ');
                if (space < 0) throw new ArgumentException("usage: set NAME VALUE");
                EngineCommands.Output.WriteLine(Set(rest.Substring(0, space), rest.Substring(space + 1).Trim()));
            });
            EngineCommands.AddScreenPart(50, output =>
            {
                output.WriteLine("texts:");
                foreach (var line in ActiveTexts()) output.WriteLine("  " + line);
                output.WriteLine("tappable: " + string.Join(", ", TappableNames()));
            });
        }

        // Clicks the object: pointer down, up and click reach its handlers (Button.onClick,
        // a Toggle's flip, pointer-handler components). Answers what happened; each command
        // throws (the dispatcher reports a failed command) when nothing usable matches.
        public static string Tap(string name)
        {
            var target = Pick(name, IsTappable);
            if (target == null) throw new ArgumentException("no tappable '" + name + "'");
            var data = Pointer(target);
            ExecuteEvents.Execute<IPointerEnterHandler>(target, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
            ExecuteEvents.Execute<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            ExecuteEvents.Execute<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            ExecuteEvents.Execute<IPointerClickHandler>(target, data, (h, d) => h.OnPointerClick((PointerEventData)d));
            ExecuteEvents.Execute<IPointerExitHandler>(target, data, (h, d) => h.OnPointerExit((PointerEventData)d));
            return "tapped " + PathOf(target.transform);
        }

        // Presses the object and keeps the pointer down while the game runs that long, then lets go
        // without a click: what a long-press handler waits for.
        public static string Hold(string name, float seconds)
        {
            var target = Pick(name, IsTappable);
            if (target == null) throw new ArgumentException("no tappable '" + name + "'");
            var data = Pointer(target);
            ExecuteEvents.Execute<IPointerEnterHandler>(target, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
            ExecuteEvents.Execute<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            EngineLoop.RunFor(seconds);
            if (target == null) return "held " + name;
            ExecuteEvents.Execute<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            ExecuteEvents.Execute<IPointerExitHandler>(target, data, (h, d) => h.OnPointerExit((PointerEventData)d));
            return "held " + PathOf(target.transform);
        }

        static PointerEventData Pointer(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = ScreenPosition(target),
                eligibleForClick = true,
                clickCount = 1,
                clickTime = Time.unscaledTime,
            };
            data.pressPosition = data.position;
            data.pointerEnter = target;
            data.pointerPress = target;
            data.rawPointerPress = target;
            return data;
        }

        // Types into an input field: its text changes (onValueChanged), then the edit ends (onEndEdit).
        public static string Type(string name, string text)
        {
            var target = Pick(name, go => Usable(go.GetComponent<InputField>()));
            if (target == null) throw new ArgumentException("no input field '" + name + "'");
            target.GetComponent<InputField>().Type(text ?? "");
            return "typed into " + PathOf(target.transform);
        }

        // Sets a slider's value, a toggle's state (true/false, on/off, 1/0) or a dropdown's choice (an
        // option's text).
        public static string Set(string name, string value)
        {
            var dropdown = Pick(name, go => Usable(go.GetComponent<Dropdown>()))?.GetComponent<Dropdown>();
            if (dropdown != null)
            {
                int index = dropdown.options.FindIndex(o => o.text == value);
                if (index < 0) throw new ArgumentException("no option '" + value + "'");
                dropdown.value = index;
                return "set " + PathOf(dropdown.transform) + " to " + value;
            }
            var target = Pick(name, go => Usable(go.GetComponent<Slider>()) || Usable(go.GetComponent<Toggle>()));
            if (target == null) throw new ArgumentException("no slider or toggle '" + name + "'");
            var slider = target.GetComponent<Slider>();
            if (Usable(slider))
            {
                float number;
                if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    throw new ArgumentException("not a number: '" + value + "'");
                slider.value = number;
                return "set " + PathOf(target.transform) + " to " + slider.value.ToString(CultureInfo.InvariantCulture);
            }
            var on = (value ?? "").Trim().ToLowerInvariant();
            if (on != "true" && on != "false" && on != "on" && on != "off" && on != "1" && on != "0")
                throw new ArgumentException("not a toggle state: '" + value + "'");
            var toggle = target.GetComponent<Toggle>();
            toggle.isOn = on == "true" || on == "on" || on == "1";
            return "set " + PathOf(target.transform) + " to " + (toggle.isOn ? "on" : "off");
        }

        // The texts shown now (active, enabled, not empty, not hidden by a disabled canvas or a
        // fully transparent group), as "path: text", in drawing order.
        public static List<string> ActiveTexts()
        {
            var lines = new List<string>();
            foreach (var go in DrawOrder())
            {
                var text = go.GetComponent<Text>();
                if (text == null || !text.isActiveAndEnabled || string.IsNullOrEmpty(text.text) || Hidden(go.transform)) continue;
                lines.Add(PathOf(go.transform) + ": " + text.text.Replace("\n", " / "));
            }
            return lines;
        }

        // What `tap` accepts now, in drawing order: each object's name, or the shortest end of its
        // path that tells it from the other tappable objects.
        public static List<string> TappableNames()
        {
            var paths = DrawOrder().Where(IsTappable).Select(go => PathOf(go.transform)).ToList();
            var names = new List<string>();
            for (var i = 0; i < paths.Count; i++)
            {
                var path = paths[i];
                var parts = path.Split('/');
                var name = path;
                // Objects of one path (a list's clones) are told apart by their place: NAME#N.
                if (paths.Count(p => p == path) > 1)
                {
                    var leaf = parts[parts.Length - 1];
                    names.Add(leaf + "#" + paths.Take(i + 1).Count(p => p == leaf || p.EndsWith("/" + leaf, StringComparison.Ordinal)));
                    continue;
                }
                for (var take = 1; take <= parts.Length; take++)
                {
                    var suffix = string.Join("/", parts.Skip(parts.Length - take));
                    if (paths.Count(p => p == suffix || p.EndsWith("/" + suffix, StringComparison.Ordinal)) == 1)
                    {
                        name = suffix;
                        break;
                    }
                }
                names.Add(name);
            }
            return names;
        }

        // Usable button or toggle, or an enabled pointer handler on an object that takes raycasts.
        private static bool IsTappable(GameObject go)
        {
            var selectable = go.GetComponent<Selectable>();
            if (selectable is Button || selectable is Toggle) return Usable(selectable);
            return RaycastsReach(go.transform)
                && (ExecuteEvents.CanHandleEvent<IPointerClickHandler>(go)
                    || ExecuteEvents.CanHandleEvent<IPointerDownHandler>(go)
                    || ExecuteEvents.CanHandleEvent<IPointerUpHandler>(go));
        }

        private static bool Usable(Selectable selectable)
        {
            return selectable != null && selectable.isActiveAndEnabled && selectable.IsInteractable()
                && RaycastsReach(selectable.transform);
        }

        // No enclosing canvas is disabled and no enclosing enabled CanvasGroup stops raycasts (up
        // to one that ignores its parents).
        private static bool RaycastsReach(Transform from)
        {
            if (InDisabledCanvas(from)) return false;
            for (var t = from; t != null; t = t.parent)
            {
                var stop = false;
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.blocksRaycasts) return false;
                    if (group.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        private static bool InDisabledCanvas(Transform from)
        {
            for (var t = from; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return true;
            }
            return false;
        }

        // Not drawn: under a disabled canvas or a fully transparent group.
        private static bool Hidden(Transform from)
        {
            if (InDisabledCanvas(from)) return true;
            for (var t = from; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && group.alpha <= 0f) return true;
            return false;
        }

        private static GameObject Pick(string name, Func<GameObject, bool> usable)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var wanted = name.Trim().Trim('/');
            var hash = wanted.LastIndexOf('#');
            int nth;
            if (hash <= 0 || !int.TryParse(wanted.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth) || nth < 1) nth = 0;
            else wanted = wanted.Substring(0, hash);
            var matches = DrawOrder().Where(go => Matches(go, wanted) && usable(go));
            return nth == 0 ? matches.LastOrDefault() : matches.ElementAtOrDefault(nth - 1);
        }

        private static bool Matches(GameObject go, string wanted)
        {
            if (go.name == wanted) return true;
            var path = PathOf(go.transform);
            return path == wanted || path.EndsWith("/" + wanted, StringComparison.Ordinal);
        }

        // Active scene objects, depth first from the roots: later ones are drawn over earlier ones.
        private static IEnumerable<GameObject> DrawOrder()
        {
            var stack = new Stack<Transform>();
            foreach (var root in EngineWorld.RootObjects().Reverse()) stack.Push(root.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!t.gameObject.activeSelf) continue;
                yield return t.gameObject;
                for (var i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
            }
        }

        private static string PathOf(Transform t)
        {
            var parts = new List<string>();
            for (; t != null; t = t.parent) parts.Add(t.name);
            parts.Reverse();
            return string.Join("/", parts);
        }

        // The object's screen point: its position for overlay canvases, else through the canvas camera.
        private static Vector2 ScreenPosition(GameObject go)
        {
            var canvas = go.GetComponentInParent<Canvas>();
            var camera = canvas == null ? null : canvas.worldCamera;
            return RectTransformUtility.WorldToScreenPoint(camera, go.transform.position);
        }
    }
}
