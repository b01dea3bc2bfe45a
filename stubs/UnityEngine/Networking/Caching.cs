// Stand-in for the engine's UnityEngine.Caching: the downloaded bundles kept by file name and
// version (in memory, for the run), so WWW.LoadFromCacheOrDownload can answer without the
// network the second time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Caching
    {
        private static readonly Dictionary<string, KeyValuePair<Hash128, byte[]>> Stored =
            new Dictionary<string, KeyValuePair<Hash128, byte[]>>();

        public static bool ready
        {
            get { return true; }
        }

        public static bool enabled { get; set; } = true;
        public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;

        public static long spaceOccupied
        {
            get { return Stored.Values.Sum(v => (long)v.Value.Length); }
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return Find(url, hash) != null;
        }

        public static bool IsVersionCached(string url, int version)
        {
            return IsVersionCached(url, new Hash128(0, 0, 0, (uint)version));
        }

        public static bool CleanCache()
        {
            Stored.Clear();
            return true;
        }

        internal static byte[] Find(string url, Hash128 hash)
        {
            KeyValuePair<Hash128, byte[]> entry;
            return enabled && Stored.TryGetValue(WWW.BundleName(url), out entry) && entry.Key == hash ? entry.Value : null;
        }

        // A newer version replaces the older one; nothing is kept beyond the space allowed.
        internal static void Store(string url, Hash128 hash, byte[] data)
        {
            if (!enabled) return;
            var name = WWW.BundleName(url);
            Stored.Remove(name);
            if (spaceOccupied + data.Length <= maximumAvailableDiskSpace)
                Stored[name] = new KeyValuePair<Hash128, byte[]>(hash, data);
        }
    }
}
