// Stand-in for the engine's UnityEngine.Resources: text assets are read from the game's Resources
// folder (Resources.Folder, set by the host); a GameObject asset is built as a view (ViewBuilder);
// other asset types come back as blank named placeholders. Loaded assets are kept, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();
        static string _folder;

        // The game's Resources folder (src/Resources).
        public static string Folder
        {
            get => _folder;
            set
            {
                _folder = value == null ? null : Path.GetFullPath(value);
                _loaded.Clear();
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            var kind = type == typeof(Object) ? (TextFile(path) != null ? typeof(TextAsset) : typeof(GameObject)) : type;
            if (_loaded.TryGetValue((path, kind), out var cached) && cached) return cached;
            var asset = Create(path, kind);
            if (asset != null) _loaded[(path, kind)] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        // Every text asset under the folder path (for TextAsset or untyped loads); no other kind is listed.
        public static Object[] LoadAll(string path, Type type)
        {
            if (_folder == null || !(type == typeof(Object) || type == typeof(TextAsset))) return Array.Empty<Object>();
            var dir = Path.Combine(_folder, path.Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return Array.Empty<Object>();
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".meta") && !f.EndsWith("views.json"))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.ChangeExtension(Path.GetRelativePath(_folder, f), null).Replace('\\', '/'), typeof(TextAsset)))
                .Where(a => a != null)
                .ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        // The asset is found at once and the request completes at the next frame.
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // progress stays at 0.9 even once isDone turns true, whereas a finished Unity request
            // reports 1.
            var request = new ResourceRequest { asset = Load(path, type), progress = 0.9f };
            EngineLoop.Post(() => request.isDone = true);
            return request;
        }

        /// <summary>
        /// Only completes the operation at the next frame; nothing is freed and the _loaded cache
        /// keeps every asset, unlike Unity, which unloads assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            EngineLoop.Post(() => op.isDone = true);
            return op;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which frees the asset so that it is read again on next
        /// access.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        static string TextFile(string path)
        {
            if (_folder == null) return null;
            var full = Path.Combine(_folder, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir, name + ".*")
                .Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
        }

        static Object Create(string path, Type type)
        {
            string name = path.Split('/').Last();
            if (type == typeof(TextAsset))
            {
                var file = TextFile(path);
                return file == null ? null : new TextAsset(name, File.ReadAllBytes(file));
            }
            if (type == typeof(GameObject)) return ViewBuilder.Build(path);
            if (typeof(Component).IsAssignableFrom(type)) return ViewBuilder.Build(path).GetComponent(type);
            // Where no such asset exists, Unity returns null; here a blank placeholder comes back
            // even so.
            return Placeholder(type, name);
        }

        // A blank asset of that type carrying the name (also used for asset-bundle loads).
        public static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Sprite)) return Sprite.Placeholder(name);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(100, 100) { name = name };
            if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
            if (type == typeof(AudioClip)) return AudioClip.Placeholder(name);
            if (type == typeof(Shader)) return Shader.Find(name);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
    }
}
