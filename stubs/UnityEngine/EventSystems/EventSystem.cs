// Stand-in for the engine's UnityEngine.EventSystems.EventSystem: the enabled one is `current`
// and remembers the selected object. Input itself arrives as typed commands (UI/UiCommands.cs).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem active;

        public static EventSystem current
        {
            get { return active; }
            set { active = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        protected override void OnEnable()
        {
            if (active == null) active = this;
        }

        protected override void OnDisable()
        {
            if (active == this) active = null;
        }
    }
}
