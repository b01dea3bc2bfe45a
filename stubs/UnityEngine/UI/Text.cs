// Stand-in for the engine's UnityEngine.UI.Text: keeps the string and its type settings; the
// `screen` command lists the active ones (UI/UiCommands.cs).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string value = "";

        public virtual string text
        {
            get { return value; }
            set { this.value = value ?? ""; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
    }
}
