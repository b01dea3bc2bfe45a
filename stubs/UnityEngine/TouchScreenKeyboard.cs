// Stand-in for the engine's UnityEngine.TouchScreenKeyboard: the device keyboard. It stays open, holding
// the text the game gave it, until a command or stand-in finishes it (Visible is the one open now).
namespace UnityEngine
{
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
