// Stand-in for the engine's UnityEngine.GameObject: a named node carrying components, with its own
// and its hierarchy's active state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] bool _activeSelf = true;
        [NonSerialized] Transform _transform;
        [NonSerialized] string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            SetName(name);
            EngineWorld.Register(this);
            AddComponent(typeof(Transform));
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool rectTransform, bool asset)
        {
            SetName(name);
            isAsset = asset;
            EngineWorld.Register(this);
            AddComponent(rectTransform ? typeof(RectTransform) : typeof(Transform));
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy =>
            !destroyed && _activeSelf && (_transform?.parentT == null ? !isAsset : _transform.parentT.gameObject.activeInHierarchy);
        /// <summary>
        /// Any int is stored in this stub, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public string tag
        {
            get => _tag;
            // Any non-null string is accepted as a tag in this stub; Unity throws UnityException
            // when the tag is not defined in the project's tag list.
            set => _tag = value ?? throw new UnityException("Tag must not be null");
        }

        public bool CompareTag(string tag) => _tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) EngineWorld.ActiveInHierarchyChanged(this, now);
        }

        internal void SetTransform(Transform t) => _transform = t;

        // Sets the own active flag without lifecycle messages (used while an object is not yet in the scene).
        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => EngineWorld.AddComponent(this, type);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) =>
            ComponentsInChildren(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => ComponentsInChildren(type, includeInactive).ToArray();

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type) => ComponentsInParent(type, false).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => ComponentsInParent(type, includeInactive).ToArray();

        // The object itself is always searched (the game reads a fresh clone's own Text while its
        // screen is still hidden); below it, inactive children are skipped unless asked for.
        IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            foreach (var c in components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in _transform.children.ToArray())
            {
                if (!includeInactive && !child.gameObject.activeSelf) continue;
                foreach (var c in child.gameObject.ComponentsInChildren(type, includeInactive))
                    yield return c;
            }
        }

        // As for children, the object itself is always searched (a screen's managedAwake reads it
        // while the new screen is still hidden).
        IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (var t = _transform; t != null; t = t.parentT)
            {
                if (!includeInactive && t != _transform && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                received |= Messages.SendWithValue(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored here, so nothing is logged when no component
            // receives the message, unlike Unity, which logs an error under RequireReceiver.
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>(true)) Messages.SendWithValue(mb, methodName, value);
        }

        public static GameObject Find(string name) => EngineWorld.FindGameObject(name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineWorld.SceneObjects().Where(g => g.activeInHierarchy && g._tag == tag).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

}
