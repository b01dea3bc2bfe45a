// Stand-in for the engine's UnityEngine.Events: UnityAction delegates and UnityEvent with 0-2
// arguments. Listeners added in code are called in order; there are no persistent (inspector)
// listeners, so GetPersistentEventCount is always 0.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        public int GetPersistentEventCount()
        {
            return 0;
        }
    }

    public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : System.Delegate
    {
        private readonly List<TAction> listeners = new List<TAction>();

        public void AddListener(TAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(TAction call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected TAction[] Snapshot()
        {
            return listeners.ToArray();
        }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in Snapshot()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in Snapshot()) call(arg0);
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Snapshot()) call(arg0, arg1);
        }
    }
}
