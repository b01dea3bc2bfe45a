// Stand-in engine internals, public for the other stand-ins and the host: builds a prefab asset as a
// "view". The view is a GameObject named after the asset carrying the MonoBehaviour of that name; each
// serialized field (public or [SerializeField], inherited ones too) of an engine object type
// (GameObject, Transform, a component type, arrays and lists of them) is filled with a child object
// named after the field carrying that component, recursively (at most MaxDepth levels and MaxObjects
// objects a view). Art fields (Sprite, Texture, Material, AudioClip, Font) get blank placeholders named
// after the field, and a renderer a blank material, as a prefab's renderer holds its own. A GameObject field whose name ends in "Prefab" gets a separate asset object (like a
// prefab reference) instead of a child. views.json in the Resources folder
// overrides the rule per view or component type name:
//   { "ViewOrTypeName": { "components": ["ExtraType", ...],
//                         "values": { "field": "x" },                       // plain serialized values of a view's components
//                         "children": { "name": { ... } },            // the view's own children found by name
//                         "clips": { ... },                            // the view's Animator clips, as a field's below
//                         "fields": { "fieldName": null,                      // leave the field empty
//                                     "other": { "components": ["T", ...],    // what the child carries
//                                                "length": 3,                 // array/list length (default 1)
//                                                "active": false,             // child starts inactive
//                                                "enabled": false,            // its behaviours start disabled
//                                                "clips": { "state": { "length": 1, "events": { "Method": 0.5 } } },
//                                                                             // its Animator's clips and their events
//                                                "asset": true,               // a separate prefab, not a child
//                                                "path": "A/B",               // placed at that path (parts found or made)
//                                                "ancestor": true,            // the nearest ancestor's component of the field's type
//                                                "children": { "name": { "components": [...], "children": {...} } },
//                                                                             // children found by name, not through a field
//                                                "values": { "field": 1 },    // plain serialized values of the child's components
//                                                "items": [ { "values": {...} }, ... ], // per array element, over the rest
//                                                "calls": { "onValueChanged": "OnSelect" },   // the child's event calls
//                                                                             // that method of the field's owner
//                                                "fields": { ... } } } } }    // overrides one level down, for each
//                                                                             // component the child carries (an engine
//                                                                             // component: only the reference fields named)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class ViewBuilder
    {
        const int MaxDepth = 8;
        const int MaxObjects = 3000;
        static readonly Type[] ArtTypes = { typeof(Sprite), typeof(Texture), typeof(Texture2D), typeof(Material), typeof(AudioClip), typeof(Font) };
        static int _built;
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static int _assemblyCount;
        static JObject _views;
        static string _viewsPath;

        // Builds the view for an asset path (its last part names the view) as an asset: not in the scene,
        // no Awake until it is instantiated.
        public static GameObject Build(string assetPath)
        {
            string name = assetPath.Replace('\\', '/').Split('/').Last();
            _built = 0;
            var root = new GameObject(name, true, true);
            var entry = Entry(name);
            var mainType = FindComponentType(name);
            var path = new HashSet<Type>();
            // The root's other components exist before the main one's fields are filled, so a field
            // that names one of them ("ancestor") finds it, as a prefab's reference to its own root does,
            // and a tab's toggle joins the root's ToggleGroup.
            foreach (var t in (entry?["components"] as JArray ?? new JArray()).Select(n => FindComponentType((string)n)))
                if (t != null && !t.IsAbstract && t != mainType && root.GetComponent(t) == null) root.AddComponent(t);
            if (mainType != null && !mainType.IsAbstract) AddAndFill(root, mainType, entry, path, 0);
            AddComponents(root, entry?["components"], null, path, 0);
            ApplyValues(root, entry?["values"] as JObject);
            AddNamedChildren(root, entry?["children"] as JObject, path, 0);
            SetClips(root, entry?["clips"] as JObject);
            return root;
        }

        // Fills the serialized engine-object fields of an existing component by the same rule.
        public static void Fill(Component target)
        {
            _built = 0;
            FillFields(target, Entry(target.GetType().Name), new HashSet<Type>(), 0);
        }

        // The component type of that name (short or full) among the loaded assemblies, game types first.
        public static Type FindComponentType(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length != _assemblyCount)
            {
                _types.Clear();
                _assemblyCount = assemblies.Length;
            }
            if (_types.TryGetValue(name, out var found)) return found;
            foreach (var asm in assemblies.OrderBy(a => a == typeof(Object).Assembly ? 1 : 0))
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                found = types.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                if (found != null) break;
            }
            _types[name] = found;
            return found;
        }

        static JObject Entry(string name)
        {
            var file = Resources.Folder == null ? null : Path.Combine(Resources.Folder, "views.json");
            if (file != _viewsPath)
            {
                _viewsPath = file;
                _views = file != null && File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            }
            return _views[name] as JObject;
        }

        static Component AddAndFill(GameObject go, Type type, JObject entry, HashSet<Type> path, int depth)
        {
            var c = go.GetComponent(type) ?? go.AddComponent(type);
            if (c != null) FillFields(c, entry ?? Entry(type.Name), path, depth);
            if (c is Renderer r && r.sharedMaterials.Length == 0) r.sharedMaterial = (Material)Resources.Placeholder(typeof(Material), go.name);
            return c;
        }

        static void AddComponents(GameObject go, JToken names, Type already, HashSet<Type> path, int depth, JObject entry = null)
        {
            if (!(names is JArray list)) return;
            foreach (var n in list.Select(x => (string)x))
            {
                var t = FindComponentType(n);
                if (t == null) { Debug.LogWarning($"views.json: no component type '{n}'"); continue; }
                if (t != already && !t.IsAbstract) AddAndFill(go, t, entry, path, depth);
            }
        }

        static void FillFields(Component target, JObject entry, HashSet<Type> path, int depth)
        {
            var type = target.GetType();
            var overrides = entry?["fields"] as JObject;
            // An engine component, or a script's engine base class, gets only the reference fields its
            // entry lists (a ScrollRect's content, a toggle's m_Group).
            if ((type.Assembly == typeof(Object).Assembly && overrides == null) || depth >= MaxDepth || _built >= MaxObjects || !path.Add(type)) return;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(FieldFlags))
                {
                    if (engine && (overrides == null || !overrides.ContainsKey(f.Name) || !IsEngineObjectType(f.FieldType) || f.GetValue(target) != null)) continue;
                    if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    JToken spec = null;
                    if (overrides != null && overrides.TryGetValue(f.Name, out spec) && spec.Type == JTokenType.Null) continue;
                    if (engine && spec == null) continue;
                    if (IsSerializablePlain(f.FieldType))
                    {
                        f.SetValue(target, BuildSerializable(target.transform, f.FieldType, f.GetValue(target), f.Name, spec as JObject, path, depth));
                        continue;
                    }
                    // A collection of plain values the script initialised keeps its items; one of engine
                    // objects is filled, as long as the script made it (at least one) unless views.json says.
                    var current = f.GetValue(target) as ICollection;
                    if (current != null && !HoldsEngineObjects(f.FieldType)) continue;
                    var value = BuildFieldValue(target.transform, f.FieldType, f.Name, spec as JObject, path, depth, Math.Max(1, current?.Count ?? 1));
                    if (value != null) f.SetValue(target, value);
                    AddCalls(value as Component, (spec as JObject)?["calls"] as JObject, target);
                }
            }
            path.Remove(type);
        }

        static bool IsSerializablePlain(Type t) =>
            t.IsClass && t.IsSerializable && t != typeof(string) && !IsEngineObjectType(t) && !ArtTypes.Contains(t)
            && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        // A [Serializable] plain object in a serialized field exists after loading, as the engine's
        // serializer makes it; its engine-object fields (e.g. a ReactiveProperty's Toggle) are filled
        // with a child named after the outer field.
        static object BuildSerializable(Transform parent, Type type, object current, string name, JObject spec, HashSet<Type> path, int depth)
        {
            // Made without a constructor call when the class has no parameterless one, as the engine's serializer does.
            var obj = current ?? (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(FieldFlags | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (IsEngineObjectType(f.FieldType) && f.GetValue(obj) == null)
                        f.SetValue(obj, BuildChild(parent, f.FieldType, name, spec, path, depth));
                }
            return obj;
        }

        static bool HoldsEngineObjects(Type t)
        {
            var element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
            return element != null && (IsEngineObjectType(element) || ArtTypes.Contains(element));
        }

        static object BuildFieldValue(Transform parent, Type fieldType, string name, JObject spec, HashSet<Type> path, int depth, int defaultLength = 1)
        {
            if (IsEngineObjectType(fieldType)) return BuildChild(parent, fieldType, name, spec, path, depth);
            if (ArtTypes.Contains(fieldType)) return Resources.Placeholder(fieldType, name);
            Type element = fieldType.IsArray ? fieldType.GetElementType()
                : fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) ? fieldType.GetGenericArguments()[0] : null;
            if (element == null) return null;
            // A serialized list or array of plain values comes out of a prefab empty, never null.
            if (!IsEngineObjectType(element) && !ArtTypes.Contains(element))
                return fieldType.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(fieldType);
            int length = (int?)spec?["length"] ?? defaultLength;
            var items = new List<object>();
            for (int i = 0; i < length; i++)
                items.Add(IsEngineObjectType(element) ? BuildChild(parent, element, $"{name}[{i}]", ItemSpec(spec, i), path, depth)
                    : Resources.Placeholder(element, $"{name}[{i}]"));
            if (fieldType.IsArray)
            {
                var array = Array.CreateInstance(element, length);
                for (int i = 0; i < length; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(fieldType);
            foreach (var item in items) list.Add(item);
            return list;
        }

        // One element's spec: the list's, with that element's own entry of "items" (e.g. its values) over it.
        static JObject ItemSpec(JObject spec, int i)
        {
            if (!(spec?["items"] is JArray items) || i >= items.Count || !(items[i] is JObject own)) return spec;
            var merged = (JObject)spec.DeepClone();
            merged.Merge(own);
            return merged;
        }

        // Children a script finds by name (transform.Find) rather than through a field.
        static void AddNamedChildren(GameObject parent, JObject children, HashSet<Type> path, int depth)
        {
            if (children == null) return;
            foreach (var kv in children)
            {
                var spec = kv.Value as JObject;
                var child = new GameObject(kv.Key, true, true);
                child.transform.SetParent(parent.transform, false);
                child.isAsset = false;
                AddComponents(child, spec?["components"], null, path, depth, spec?["fields"] != null ? spec : null);
                ApplyValues(child, spec?["values"] as JObject);
                AddNamedChildren(child, spec?["children"] as JObject, path, depth + 1);
            }
        }

        // The persistent calls the prefab wires from the child's events to its owner's methods.
        static void AddCalls(Component child, JObject calls, Component owner)
        {
            if (child == null || calls == null) return;
            foreach (var kv in calls)
            {
                var member = (MemberInfo)child.GetType().GetProperty(kv.Key) ?? child.GetType().GetField(kv.Key);
                var unityEvent = (member as PropertyInfo)?.GetValue(child) ?? (member as FieldInfo)?.GetValue(child);
                ((Events.UnityEventBase)unityEvent).AddPersistentCall(owner, (string)kv.Value);
            }
        }

        // Plain serialized values the prefab sets (a cell's slot number, a toggle's m_IsOn), on whichever
        // component holds them (an engine component: only its [SerializeField] fields).
        static void ApplyValues(GameObject go, JObject values)
        {
            if (values == null) return;
            foreach (var c in go.GetComponents<Component>())
                for (var t = c.GetType(); t != null; t = t.BaseType)
                    foreach (var kv in values)
                    {
                        var f = t.GetField(kv.Key, FieldFlags);
                        if (f != null && t.Assembly == typeof(Object).Assembly && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (f != null && !f.IsLiteral && !f.IsInitOnly) f.SetValue(c, kv.Value.ToObject(f.FieldType));
                    }
        }

        // The object's Animator gets a controller of the named clips (length in seconds, events by time).
        static void SetClips(GameObject go, JObject clips)
        {
            var animator = clips == null ? null : go.GetComponent<Animator>();
            if (animator == null) return;
            animator.runtimeAnimatorController = new RuntimeAnimatorController(go.name, clips.Properties().Select(p =>
            {
                var clip = new AnimationClip { name = p.Name, length = (float?)p.Value["length"] ?? 0f };
                foreach (var e in (p.Value["events"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                    clip.AddEvent(new AnimationEvent { functionName = e.Name, time = (float)e.Value });
                return clip;
            }).ToArray());
        }

        static bool IsEngineObjectType(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        static object BuildChild(Transform parent, Type type, string name, JObject spec, HashSet<Type> path, int depth)
        {
            // A reference back up the prefab (a row pointing at the list holding it).
            if ((bool?)spec?["ancestor"] == true)
            {
                for (var t = parent; t != null; t = t.parent)
                {
                    var c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
                return null;
            }
            _built++;
            var at = (string)spec?["path"];
            GameObject child = at != null ? AtPath(parent, at) : new GameObject(name, true, true);
            bool asset = (bool?)spec?["asset"] ?? (type == typeof(GameObject) && name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase));
            if (!asset && at == null)
            {
                child.transform.SetParent(parent, false);
                child.isAsset = false;
            }
            if ((bool?)spec?["active"] == false) child.SetActiveSilently(false);
            var extra = spec?["components"] as JArray;
            Component main = null;
            if (typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type))
            {
                var listed = extra?.Select(x => FindComponentType((string)x)).FirstOrDefault(t => t != null && type.IsAssignableFrom(t));
                var concrete = listed ?? (type.IsAbstract ? null : type);
                if (concrete != null) main = AddAndFill(child, concrete, spec?["fields"] != null ? spec : null, path, depth + 1);
            }
            // The child's listed fields are set on whichever of its components holds them.
            AddComponents(child, extra, main?.GetType(), path, depth + 1, spec?["fields"] != null ? spec : null);
            ApplyValues(child, spec?["values"] as JObject);
            AddNamedChildren(child, spec?["children"] as JObject, path, depth + 1);
            if ((bool?)spec?["enabled"] == false) foreach (var b in child.GetComponents<Behaviour>()) b.enabled = false;
            SetClips(child, spec?["clips"] as JObject);
            if (type == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
            return main;
        }

        // "path": "A/B" puts the field's object at that path below the view's object, each part
        // found by name or made (so two fields can name the same object, as a prefab nests them).
        static GameObject AtPath(Transform parent, string at)
        {
            var current = parent;
            foreach (var part in at.Split('/'))
            {
                var next = current.Find(part);
                if (next == null)
                {
                    var made = new GameObject(part, true, true);
                    made.transform.SetParent(current, false);
                    made.isAsset = false;
                    next = made.transform;
                }
                current = next;
            }
            return current.gameObject;
        }
    }
}
