// Stand-in for the engine's UnityEngine.UI.Mask and RectMask2D: clipping switches, kept as set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;

        public Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }
    }

    public class RectMask2D : UIBehaviour
    {
    }
}
