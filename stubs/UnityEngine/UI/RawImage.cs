// Stand-in for the engine's UnityEngine.UI.RawImage: shows a texture (kept, not drawn).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture
        {
            get { return texture != null ? texture : base.mainTexture; }
        }
    }
}
