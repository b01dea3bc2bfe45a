// Stand-in for the engine's UnityEngine.UI.Graphic and MaskableGraphic: the base of every drawn
// UI element. Nothing is drawn; colour, material and raycast target are kept as set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color graphicColor = Color.white;
        private Material graphicMaterial;
        private static Material defaultGraphicMaterial;

        public virtual Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }

        public virtual Material material
        {
            // Unset, the engine answers its default UI material.
            get { return graphicMaterial ?? (defaultGraphicMaterial ?? (defaultGraphicMaterial = new Material((Shader)null) { name = "Default UI Material" })); }
            set { graphicMaterial = value; }
        }

        public bool raycastTarget { get; set; } = true;

        public virtual Texture mainTexture
        {
            get { return graphicMaterial == null ? null : graphicMaterial.mainTexture; }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }
}
