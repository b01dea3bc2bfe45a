// Stand-in for the engine's UnityEngine.Events: UnityAction delegates and UnityEvent with 0-2
// arguments. The persistent (inspector) calls a prefab wires up, a component's method by name, are
// called first (they follow the component through Instantiate), then the listeners added in code, in order.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        public class PersistentCall
        {
            public Object target;
            public string methodName;
        }

        private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount()
        {
            return persistentCalls.Count;
        }

        public void AddPersistentCall(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in persistentCalls.ToArray())
                call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Invoke(call.target, args);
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
            InvokePersistent();
            foreach (var call in Snapshot()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var call in Snapshot()) call(arg0);
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (var call in Snapshot()) call(arg0, arg1);
        }
    }
}
