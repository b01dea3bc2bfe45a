// Stand-in for the engine's UnityEngine.EventSystems.UIBehaviour: the base of the UI components
// (and of project views). Its lifecycle messages are empty virtuals a subclass may override; the
// engine stand-in calls the most derived method of each name.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public bool IsDestroyed()
        {
            return this == null;
        }
    }
}
