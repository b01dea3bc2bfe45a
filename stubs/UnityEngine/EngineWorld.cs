// Stand-in engine internals: the registry of live objects and the object lifecycle (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy, end-of-frame destruction).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class EngineWorld
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> _unstarted = new List<MonoBehaviour>();
        static readonly Dictionary<string, List<MonoBehaviour>> _receivers = new Dictionary<string, List<MonoBehaviour>>
        {
            ["Update"] = new List<MonoBehaviour>(),
            ["LateUpdate"] = new List<MonoBehaviour>()
        };
        static readonly List<(Object obj, float at)> _pendingDestroys = new List<(Object, float)>();

        internal static void Register(GameObject go) => _objects.Add(go);

        static bool InScene(GameObject go) => !go.destroyed && !go.transform.root.gameObject.isAsset;

        internal static IEnumerable<GameObject> SceneObjects() => _objects.ToArray().Where(InScene);

        internal static IEnumerable<GameObject> RootObjects() => SceneObjects().Where(g => g.transform.parentT == null);

        static void Track(MonoBehaviour mb)
        {
            _behaviours.Add(mb);
            _unstarted.Add(mb);
            foreach (var r in _receivers)
                if (Messages.Has(mb, r.Key)) r.Value.Add(mb);
        }

        internal static int RootIndex(Transform t) => RootObjects().Select(g => g.transform).ToList().IndexOf(t);

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in RootObjects())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // As the engine does, an exception in a component's constructor is logged and the component
        // is kept as far as its constructor got.
        static Component Construct(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return (Component)Activator.CreateInstance(type, true);
            var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            try { ctor.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed) throw new UnityException("The object of type 'GameObject' has been destroyed");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException($"AddComponent: {type} is not a component type");
            if (typeof(Transform).IsAssignableFrom(type)) return AddTransform(go, type);
            if (Attribute.IsDefined(type, typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogWarning($"Can't add component '{type.Name}' to {go.name} because such a component is already added");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) go.AddComponent(t);
            var c = Construct(type);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Track(mb);
                if (go.activeInHierarchy) Activate(mb);
            }
            return c;
        }

        // Attaches a component without requirements or lifecycle messages (used when copying a hierarchy).
        internal static Component AttachCopy(GameObject go, Type type)
        {
            var c = Construct(type);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) Track(mb);
            return c;
        }

        static Transform AddTransform(GameObject go, Type type)
        {
            var old = go.transform;
            if (old != null && type.IsInstanceOfType(old)) return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.go = go;
            go.SetTransform(t);
            if (old == null)
            {
                go.components.Insert(0, t);
                return t;
            }
            // Turning a Transform into a RectTransform keeps its place in the hierarchy.
            t.parentT = old.parentT;
            if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(old)] = t;
            t.children = old.children;
            foreach (var child in t.children) child.parentT = t;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            go.components[go.components.IndexOf(old)] = t;
            old.destroyed = true;
            return t;
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && !mb.onEnableCalled && mb.go.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
            Coroutines.StopAll(mb);
        }

        internal static void ActiveInHierarchyChanged(GameObject go, bool now)
        {
            foreach (var c in go.components.ToArray())
            {
                if (go.activeInHierarchy != now) return;
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (now) Activate(mb);
                    else Deactivate(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy == now)
                    ActiveInHierarchyChanged(child.gameObject, now);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null) return;
            if (mb.enabled)
            {
                if (mb.awoken && !mb.onEnableCalled && mb.go.activeInHierarchy)
                {
                    mb.onEnableCalled = true;
                    Messages.Send(mb, "OnEnable");
                }
            }
            else if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.go.activeInHierarchy;

        internal static void RunStarts()
        {
            foreach (var mb in _unstarted.ToArray())
            {
                if (mb.started || !Runs(mb)) continue;
                mb.started = true;
                _unstarted.Remove(mb);
                if (Messages.Send(mb, "Start") is System.Collections.IEnumerator routine)
                    Coroutines.Start(mb, routine, "Start");
            }
        }

        // Sends Update or LateUpdate to the started, enabled scripts of active objects that have it.
        internal static void RunUpdates(string message)
        {
            foreach (var mb in _receivers[message].ToArray())
                if (mb.started && Runs(mb))
                    Messages.Send(mb, message);
        }

        internal static void Broadcast(string message, object value)
        {
            foreach (var mb in _behaviours.ToArray())
                if (!mb.destroyed && InScene(mb.go) && mb.awoken) Messages.SendWithValue(mb, message, value);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            _pendingDestroys.Add((obj, Time.time + delay));
        }

        internal static void RunDestroys()
        {
            while (true)
            {
                var due = _pendingDestroys.Where(p => p.at <= Time.time).ToList();
                if (due.Count == 0) break;
                _pendingDestroys.RemoveAll(p => p.at <= Time.time);
                foreach (var p in due) DestroyNow(p.obj);
            }
            _objects.RemoveAll(g => g.destroyed);
            _behaviours.RemoveAll(b => b.destroyed);
            _unstarted.RemoveAll(b => b.destroyed);
            foreach (var list in _receivers.Values) list.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) ActiveInHierarchyChanged(go, false);
                    go.transform.parentT?.children.Remove(go.transform);
                    DestroyTree(go);
                    go.transform.parentT = null;
                    break;
                case Transform t:
                    Debug.LogError($"Destroying the Transform of '{t.name}' is not permitted; destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.go.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                Invokes.Cancel(mb, null);
                if (mb.awoken) Messages.Send(mb, "OnDestroy");
                Coroutines.StopAll(mb);
            }
            c.destroyed = true;
        }

        internal static void Reset()
        {
            foreach (var go in RootObjects().ToArray()) DestroyNow(go);
            foreach (var go in _objects.ToArray()) go.destroyed = true;
            _objects.Clear();
            _behaviours.Clear();
            _unstarted.Clear();
            foreach (var list in _receivers.Values) list.Clear();
            _pendingDestroys.Clear();
        }
    }
}
