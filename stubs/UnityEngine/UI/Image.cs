// Stand-in for the engine's UnityEngine.UI.Image: keeps the sprite, fill and type settings;
// SetNativeSize gives the RectTransform the sprite's own size.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        private float fill = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }

        public override Texture mainTexture
        {
            get { return sprite == null ? base.mainTexture : sprite.texture; }
        }

        public void SetNativeSize()
        {
            var shown = overrideSprite ?? sprite;
            var rt = rectTransform;
            if (shown == null || rt == null) return;
            // Copies the sprite's pixel rect as is, unlike Unity, which divides it by pixels per
            // unit and first sets anchorMax to anchorMin.
            rt.sizeDelta = new Vector2(shown.rect.width, shown.rect.height);
        }
    }
}
