// Stand-in for the engine's UnityEngine.Input: keys, mouse and touches, fed by the typed commands
// (`back` presses Escape for one frame). Nothing is pressed unless a command or stand-in says so.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> _queued = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly List<Touch> _touches = new List<Touch>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => _touches.Count;
        public static Touch[] touches => _touches.ToArray();
        /// <summary>
        /// Always true in this stub, whereas Unity reports whether the device has a touch screen.
        /// </summary>
        public static bool touchSupported => true;

        public static Touch GetTouch(int index) => _touches[index];

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetMouseButtonDown(int button) => _down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButton(int button) => _held.Contains(KeyCode.Mouse0 + button);

        // Presses the key during the next frame only (down and held that frame).
        internal static void PressKey(KeyCode key) => _queued.Add(key);

        internal static void SetTouches(IEnumerable<Touch> touches)
        {
            _touches.Clear();
            _touches.AddRange(touches);
        }

        /// <summary>
        /// Held keys are cleared each frame, so GetKey is true only in the one frame a key was
        /// pressed, unlike Unity, where it stays true while the key is held down.
        /// </summary>
        internal static void BeginFrame()
        {
            _held.Clear();
            _down.Clear();
            _down.UnionWith(_queued);
            _held.UnionWith(_queued);
            _queued.Clear();
        }

        internal static void EndFrame() { }

        internal static void Reset()
        {
            _queued.Clear(); _down.Clear(); _held.Clear(); _touches.Clear();
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
