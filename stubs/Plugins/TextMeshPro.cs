// Stand-in for TextMeshPro's missing part (namespace TMPro): the TMP_Text base, the
// TextMeshProUGUI component and the TMP_FontAsset asset. Nothing is drawn; the text, colour and
// shared material are kept as set. The project defines TMPro's other types itself (src/TMPro/).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string value = string.Empty;

        public virtual string text
        {
            get => value;
            set => this.value = value ?? string.Empty;
        }

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public Material fontSharedMaterial { get; set; }

        public void SetText(string text) => this.text = text;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
