// Stand-in engine internals: Object.Instantiate. A GameObject (or a component's GameObject) is copied
// with its whole hierarchy; every component's serialized fields are copied, and fields that point into
// the copied hierarchy (objects, components, lists and arrays of them, nested serializable classes)
// are re-pointed to the copies. Awake/OnEnable run once the copy is complete and placed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();
        static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var copy = CopyTree(source, null, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            copy.name = source.name + "(Clone)";

            var root = copy.transform;
            if (parent != null)
            {
                root.parentT = parent;
                parent.children.Add(root);
                // Only position and rotation are carried over in world space here; the local scale
                // stays as the original's, whereas Unity's world-space parenting also keeps the
                // world scale.
                if (worldStays && position == null)
                {
                    root.position = source.transform.position;
                    root.rotation = source.transform.rotation;
                }
            }
            else if (position == null)
            {
                root.position = source.transform.position;
                root.rotation = source.transform.rotation;
            }
            if (position != null) root.position = position.Value;
            if (rotation != null) root.rotation = rotation.Value;
            copy.isAsset = false;
            if (copy.activeInHierarchy) EngineWorld.ActiveInHierarchyChanged(copy, true);
            return map[original] as Object;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform, true);
            copy.SetActiveSilently(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            var t = copy.transform;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
                copy.isAsset = false;
            }
            map[source.transform] = t;
            if (t is RectTransform rt) rt.CopyLayoutFrom((RectTransform)source.transform);
            else t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (var c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var cc = EngineWorld.AttachCopy(copy, c.GetType());
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (var child in source.transform.children.ToArray()) CopyTree(child.gameObject, t, map, pairs);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            CopyDeclaredFields(from, to, from.GetType(), map);
        }

        static void CopyDeclaredFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == StubAssembly;
                foreach (var f in t.GetFields(FieldFlags))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engineType && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    var value = CopyValue(f.GetValue(from), map);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field of a game's serializable class stays null in the copy, whereas
                // Unity's serializer fills it with a new default instance.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                case Delegate _:
                    return value is Delegate ? Skip : value;
            }
            var type = value.GetType();
            if (type.IsValueType)
            {
                // A serializable struct of the game's may hold references to re-point; others copy as they are.
                if (!type.IsPrimitive && !type.IsEnum && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != StubAssembly && !IsFramework(type))
                    CopyDeclaredFields(value, value, type, map);
                return value;
            }
            if (map.TryGetValue(value, out var seen)) return seen;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    var v = CopyValue(array.GetValue(i), map);
                    if (v == Skip) return Skip;
                    copy.SetValue(v, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    var v = CopyValue(item, map);
                    if (v == Skip) return Skip;
                    list.Add(v);
                }
                return list;
            }
            if (IsFramework(type) || !(type.Assembly == StubAssembly || type.IsDefined(typeof(SerializableAttribute), false))) return Skip;
            var clone = Create(type, value);
            // Recording the clone lets every field that shared the original instance share one
            // copy; Unity's serializer instead gives each such field its own copy.
            map[value] = clone;
            CopyDeclaredFields(value, clone, type, map);
            return clone;
        }

        static bool IsFramework(Type type) =>
            type.Namespace != null && (type.Namespace.StartsWith("System") || type.Namespace.StartsWith("Microsoft"));

        static object Create(Type type, object original) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);

        static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is Material m) copy = new Material(m);
            else
            {
                copy = (Object)Create(original.GetType(), original);
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
                for (var t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(FieldFlags))
                    {
                        // Here every instance field is copied, private ones without SerializeField
                        // included, and unsupported values keep the original's reference, whereas
                        // Unity copies only serialized fields and leaves the rest at their initial
                        // values.
                        if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        var v = CopyValue(f.GetValue(original), map);
                        f.SetValue(copy, v == Skip ? f.GetValue(original) : v);
                    }
            }
            copy.instanceId = Object.NextId();
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
