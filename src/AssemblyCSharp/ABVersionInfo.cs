/*
 * Holds a named asset bundle's byte size and its Unity Hash128 hash.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ABVersionInfo
    {
        public string Name;
        public long Bytes;
        public Hash128 Hash;
    }
}
