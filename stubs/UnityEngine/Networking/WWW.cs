// Stand-in for the engine's UnityEngine.WWW: a GET (or a POST when there is a body) sent over
// HttpClient (see HttpTransfer.cs). A coroutine yields on it until it is done; its fields are
// read from the loop thread. LoadFromCacheOrDownload answers from Caching when the bundle's
// version is cached there (from the next frame on, as the engine's loads are never done at once)
// and stores it after a successful download.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly HttpTransfer transfer;
        private readonly byte[] cachedBytes;
        private readonly Hash128? cacheVersion;
        private readonly int startFrame;
        private bool cacheStored;
        private AssetBundle bundle;
        private bool bundleMade;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string contentType = null;
            if (postData != null && (headers == null || !headers.ContainsKey("Content-Type")))
                contentType = "application/x-www-form-urlencoded";
            transfer = new HttpTransfer(postData == null ? "GET" : "POST", url, postData, contentType, headers, 0);
        }

        private WWW(string url, Hash128 version)
        {
            this.url = url;
            cacheVersion = version;
            cachedBytes = Caching.Find(url, version);
            startFrame = Time.frameCount;
            if (cachedBytes == null) transfer = new HttpTransfer("GET", url, null, null, null, 0);
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, hash);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, new Hash128(0, 0, 0, (uint)version));
        }

        /// <summary>
        /// Spaces come out as %20 here, unlike Unity's EscapeURL, which writes them as +.
        /// </summary>
        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s ?? "");
        }

        public string url { get; private set; }

        public bool isDone
        {
            get
            {
                if (transfer != null ? !transfer.IsDone : Time.frameCount == startFrame) return false;
                if (cacheVersion.HasValue && !cacheStored && transfer != null && transfer.Error == null)
                {
                    cacheStored = true;
                    Caching.Store(url, cacheVersion.Value, transfer.Bytes);
                }
                return true;
            }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public float progress
        {
            get { return transfer == null ? 1f : transfer.Progress; }
        }

        public string error
        {
            get { return !isDone || transfer == null ? null : transfer.Error; }
        }

        public byte[] bytes
        {
            get
            {
                if (!isDone) return new byte[0];
                return transfer == null ? cachedBytes : transfer.Bytes;
            }
        }

        public string text
        {
            get { return isDone ? DecodeText(bytes) : ""; }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                if (!isDone || transfer == null) return new Dictionary<string, string>();
                return new Dictionary<string, string>(transfer.ResponseHeaders);
            }
        }

        // The bundle the reply holds (see AssetBundle.FromBytes), made once; null on error.
        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || error != null) return null;
                if (!bundleMade)
                {
                    bundleMade = true;
                    bundle = AssetBundle.FromBytes(BundleName(url), bytes);
                }
                return bundle;
            }
        }

        public Texture2D texture
        {
            get { return MakeTexture(); }
        }

        /// <summary>
        /// Returns the same texture as the texture property does here, while in Unity the pixels of
        /// this one cannot be read back from script.
        /// </summary>
        public Texture2D textureNonReadable
        {
            get { return MakeTexture(); }
        }

        public void Dispose()
        {
            if (transfer != null) transfer.Dispose();
        }

        // A PNG or JPEG reply becomes a blank texture of the image's size, named after the file.
        private Texture2D MakeTexture()
        {
            if (!isDone || error != null) return null;
            var size = ImageSize.Read(bytes);
            // A reply that is neither PNG nor JPEG gives null here, unlike Unity, where texture
            // then gives a small question-mark image.
            if (size == null) return null;
            return new Texture2D(size.Value.width, size.Value.height) { name = BundleName(url) };
        }

        internal static string BundleName(string address)
        {
            var path = address ?? "";
            var query = path.IndexOfAny(new[] { '?', '#' });
            if (query >= 0) path = path.Substring(0, query);
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        private static string DecodeText(byte[] data)
        {
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
                return Encoding.UTF8.GetString(data, 3, data.Length - 3);
            return Encoding.UTF8.GetString(data);
        }
    }
}
