// Stand-in engine internals: MonoBehaviour.Invoke / InvokeRepeating timers on scaled game time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Repeat;
        }

        static readonly List<Entry> _entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat) =>
            _entries.Add(new Entry { Owner = owner, Method = method, At = Time.time + delay, Repeat = repeat });

        internal static void Cancel(MonoBehaviour owner, string method) =>
            _entries.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            _entries.Any(e => e.Owner == (object)owner && (method == null || e.Method == method));

        internal static void Run()
        {
            foreach (var e in _entries.ToArray())
            {
                if (e.Owner.destroyed) { _entries.Remove(e); continue; }
                if (Time.time < e.At || !_entries.Contains(e)) continue;
                if (e.Repeat > 0f) e.At += e.Repeat;
                else _entries.Remove(e);
                // An owner with no parameterless method of that name is skipped silently here,
                // while Unity logs an error that the method couldn't be called.
                Messages.Send(e.Owner, e.Method);
            }
        }

        internal static void Reset() => _entries.Clear();
    }
}
