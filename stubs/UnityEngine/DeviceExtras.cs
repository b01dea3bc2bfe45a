// Stand-in for the engine's small device APIs: LayerMask, Handheld, Profiler, TouchScreenKeyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> _names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public int value { get; set; }

        // Built-in layers have their engine numbers; a project layer gets the next free number (8 on).
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = _names.IndexOf(layerName);
            if (i >= 0) return i;
            if (_names.Count >= 32) return -1;
            _names.Add(layerName);
            return _names.Count - 1;
        }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static uint GetTotalAllocatedMemory() => (uint)System.GC.GetTotalMemory(false);
        public static uint GetTotalReservedMemory() => (uint)System.GC.GetGCMemoryInfo().HeapSizeBytes;
        public static uint GetTotalUnusedReservedMemory() => GetTotalReservedMemory() - GetTotalAllocatedMemory();
    }

    // The device keyboard: it stays open, holding the text the game gave it, until a command or
    // stand-in finishes it (Visible is the one open now).
    public sealed class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard Visible { get; private set; }

        TouchScreenKeyboard(string text) { this.text = text ?? ""; }

        public string text { get; set; }
        public bool active { get; set; } = true;
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }
        public static bool hideInput { get; set; }
        public static bool isSupported => true;
        public static bool visible => Visible != null && Visible.active && !Visible.done;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "") =>
            Visible = new TouchScreenKeyboard(text);

        // Types the text into the open keyboard and closes it as done.
        internal void Finish(string typed)
        {
            text = typed ?? "";
            done = true;
            active = false;
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress, Social, Search
    }
}
