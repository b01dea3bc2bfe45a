// Stand-in for the engine's UnityEngine.UI.LayoutElement and ContentSizeFitter. A layout
// element's preferred sizes (-1 = not set) are what the layout groups give the object; a fitter
// set to PreferredSize gives its object the preferred size of the layout group on it, or of
// its Text.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        public void SetLayoutHorizontal()
        {
            Fit(true);
        }

        public void SetLayoutVertical()
        {
            Fit(false);
        }

        private void LateUpdate()
        {
            Fit(true);
            Fit(false);
        }

        private void Fit(bool alongX)
        {
            var mode = alongX ? horizontalFit : verticalFit;
            var rt = GetComponent<RectTransform>();
            if (mode != FitMode.PreferredSize || rt == null) return;
            var preferred = Preferred();
            var size = rt.sizeDelta;
            if (alongX) size.x = preferred.x; else size.y = preferred.y;
            rt.sizeDelta = size;
        }

        // Without a font renderer, text takes half its font size per character and one line
        // spacing per line.
        private Vector2 Preferred()
        {
            var group = GetComponent<LayoutGroup>();
            if (group != null)
            {
                group.SetLayout();
                return group.preferredSize;
            }
            var text = GetComponent<Text>();
            if (text == null) return GetComponent<RectTransform>().sizeDelta;
            var lines = text.text.Split('\n');
            var longest = 0;
            foreach (var line in lines) longest = Mathf.Max(longest, line.Length);
            return new Vector2(longest * text.fontSize * 0.5f, lines.Length * text.fontSize * text.lineSpacing);
        }
    }
}
