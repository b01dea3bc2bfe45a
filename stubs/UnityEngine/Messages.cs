// Stand-in engine internals: finds a script's message methods by name (private ones too) and calls
// them, logging an exception the way the engine does instead of letting it escape.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

        // Finds the most derived method of that name with no parameters (arity 0) or one (arity 1).
        internal static MethodInfo Find(Type type, string name, int arity)
        {
            var key = (type, name, arity);
            if (_cache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length == arity && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            _cache[key] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string name) => Find(mb.GetType(), name, 0) != null;

        internal static object Send(MonoBehaviour mb, string name) => Call(mb, Find(mb.GetType(), name, 0), null);

        // Calls the method with the value when it takes one parameter, else without; false when none exists.
        internal static bool SendWithValue(MonoBehaviour mb, string name, object value)
        {
            var one = Find(mb.GetType(), name, 1);
            if (one != null && (value == null || one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Call(mb, one, new[] { value });
                return true;
            }
            var none = Find(mb.GetType(), name, 0);
            if (none == null) return false;
            Call(mb, none, null);
            return true;
        }

        internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object value)
        {
            var m = value == null ? Find(mb.GetType(), name, 0) ?? Find(mb.GetType(), name, 1) : Find(mb.GetType(), name, 1);
            if (m == null)
            {
                Debug.LogError($"Coroutine '{name}' couldn't be started!");
                return null;
            }
            return Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
        }

        static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
                return null;
            }
        }
    }
}
