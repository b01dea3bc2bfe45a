// Stand-in for the engine's UnityEngine.EventSystems.UIBehaviour: the base of the UI components.
// Only OnDestroy is declared (a project ScrollRect overrides it); the other lifecycle messages
// are found by name on the subclasses, as for any MonoBehaviour.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
