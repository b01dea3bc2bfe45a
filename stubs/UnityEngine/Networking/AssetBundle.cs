// Stand-in for the engine's UnityEngine.AssetBundle, AssetBundleRequest and
// AssetBundleManifest. A bundle's bytes are a JSON object:
//   { "assets": ["screen/titlescreen.prefab", ...],
//     "manifest": { "<bundle>": { "hash": "<32 hex>", "dependencies": ["<bundle>", ...] }, ... } }
// ("manifest" only in the manifest bundle, whose one asset is "AssetBundleManifest"). An asset
// is answered like Resources.Load: its type comes from the file extension (or the caller), and
// it is made by the engine stand-in's asset rule from its path without the extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<string> assetNames;
        private readonly AssetBundleManifest manifest;
        private readonly List<Object> loaded = new List<Object>();
        private bool unloaded;

        private AssetBundle(string name, List<string> assetNames, AssetBundleManifest manifest)
        {
            this.name = name;
            this.assetNames = assetNames;
            this.manifest = manifest;
        }

        // Null when the bytes are not a bundle, as the engine answers for bad data.
        internal static AssetBundle FromBytes(string name, byte[] data)
        {
            JObject json;
            try
            {
                json = JObject.Parse(System.Text.Encoding.UTF8.GetString(data ?? new byte[0]));
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
            var names = (json["assets"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
            AssetBundleManifest manifest = null;
            if (json["manifest"] is JObject entries)
            {
                manifest = AssetBundleManifest.FromJson(entries);
                names.Add("AssetBundleManifest");
            }
            return new AssetBundle(name, names, manifest);
        }

        // Lower case, as the engine lists them.
        public string[] GetAllAssetNames()
        {
            return assetNames.Select(n => n.ToLowerInvariant()).ToArray();
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, null);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            var entry = Find(name);
            if (entry == null || unloaded) return null;
            if (entry == "AssetBundleManifest" && manifest != null) return manifest;
            // The caller's spelling of a whole path keeps its case (a view is named after it).
            var path = string.Equals(StripExtension(entry), StripExtension(name), StringComparison.OrdinalIgnoreCase) ? name : entry;
            var asset = Resources.Load(StripExtension(path), type ?? TypeOf(entry));
            if (asset != null) loaded.Add(asset);
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, null);
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return LoadAssetAsync(name, typeof(T));
        }

        // Loads at once; the request is already done when handed back.
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var asset = LoadAsset(name, type);
            return new AssetBundleRequest(asset, asset == null ? new Object[0] : new[] { asset });
        }

        public Object[] LoadAllAssets()
        {
            return assetNames.Select(n => LoadAsset(n)).Where(a => a != null).ToArray();
        }

        // With true, the assets loaded from the bundle go too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
            if (unloadAllLoadedObjects)
                foreach (var asset in loaded) if (asset != null) Destroy(asset);
            loaded.Clear();
        }

        // Names match whole paths or file names, with or without the extension, in any case.
        private string Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var same = StringComparer.OrdinalIgnoreCase;
            return assetNames.FirstOrDefault(n => same.Equals(n, name))
                ?? assetNames.FirstOrDefault(n => same.Equals(StripExtension(n), name))
                ?? assetNames.FirstOrDefault(n => same.Equals(Path.GetFileName(n), name) || same.Equals(Path.GetFileNameWithoutExtension(n), name));
        }

        private static string StripExtension(string path)
        {
            var dot = path.LastIndexOf('.');
            return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
        }

        private static Type TypeOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": return typeof(Texture2D);
                case ".mat": return typeof(Material);
                case ".wav": case ".ogg": case ".mp3": return typeof(AudioClip);
                case ".txt": case ".json": case ".bytes": case ".csv": case ".xml": return typeof(TextAsset);
                case ".ttf": case ".otf": return typeof(Font);
                case ".anim": return typeof(AnimationClip);
                default: return typeof(Object);
            }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset, Object[] allAssets)
        {
            this.asset = asset;
            this.allAssets = allAssets;
            isDone = true;
        }

        public Object asset { get; private set; }
        public Object[] allAssets { get; private set; }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
        private readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

        internal static AssetBundleManifest FromJson(JObject entries)
        {
            var manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
            foreach (var entry in entries.Properties())
            {
                manifest.hashes[entry.Name] = Hash128.Parse((string)entry.Value["hash"]);
                manifest.dependencies[entry.Name] =
                    (entry.Value["dependencies"] as JArray ?? new JArray()).Select(t => (string)t).ToArray();
            }
            return manifest;
        }

        public string[] GetAllAssetBundles()
        {
            return hashes.Keys.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 hash;
            return hashes.TryGetValue(assetBundleName, out hash) ? hash : default(Hash128);
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            string[] direct;
            return dependencies.TryGetValue(assetBundleName, out direct) ? (string[])direct.Clone() : new string[0];
        }

        // Every bundle reached through dependencies, nearest first, each once.
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var queue = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (queue.Count > 0)
            {
                var next = queue.Dequeue();
                if (next == assetBundleName || result.Contains(next)) continue;
                result.Add(next);
                foreach (var more in GetDirectDependencies(next)) queue.Enqueue(more);
            }
            return result.ToArray();
        }
    }
}
