// Stand-in for the engine's UnityEngine.UI.Selectable: the base of the controls. It keeps the
// interactable flag and the target graphic, and answers whether the control takes input now.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private Graphic target;

        public bool interactable { get; set; } = true;

        // A control's graphic sits on its own object; one made without it gets an Image, as the
        // engine's menu-made controls have.
        public Graphic targetGraphic
        {
            get
            {
                if (target == null) target = GetComponent<Graphic>();
                if (target == null) target = gameObject.AddComponent<Image>();
                return target;
            }
            set { target = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { target = value; }
        }

        // Off when the flag is off or an enclosing CanvasGroup is not interactable (up to a group
        // that ignores its parents).
        public virtual bool IsInteractable()
        {
            return interactable && CanvasGroup.AllowsInput(transform, false);
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
