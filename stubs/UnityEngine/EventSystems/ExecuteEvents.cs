// Stand-in for the engine's UnityEngine.EventSystems.ExecuteEvents: calls a handler function on
// every active, enabled component of the target that implements the handler interface.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            var handlers = GetHandlers<T>(target);
            foreach (var handler in handlers) functor(handler, eventData);
            return handlers.Count > 0;
        }

        public static bool CanHandleEvent<T>(GameObject target) where T : IEventSystemHandler
        {
            return GetHandlers<T>(target).Count > 0;
        }

        // The handlers on the object itself, or failing that on its nearest ancestor that has one.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        internal static List<T> GetHandlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var result = new List<T>();
            if (target == null || !target.activeInHierarchy) return result;
            foreach (var component in target.GetComponents<Component>())
            {
                if (!(component is T handler)) continue;
                var behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.enabled) continue;
                result.Add(handler);
            }
            return result;
        }
    }
}
