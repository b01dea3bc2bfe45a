/*
 * Data holders for an asset bundle version check: a hash string, a byte size and the bundle's
 * category.
 */
using System;

namespace AssemblyCSharp
{
    public enum AssetBundleType
    {
        NULL,
        UI,
        MODEL,
        ACTION,
        STORY,
    }

    public class ABVersionCheckInfo
    {
        public string Hash;
        public long Bytes;
        public AssetBundleType Type;
    }
}
