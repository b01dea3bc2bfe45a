using UnityEngine;

namespace Codex {
    /// <summary>
    /// Class to manage loaded AssetBundles
    /// </summary>
    public class LoadedAssetBundle
    {
        public AssetBundle Ab;
        /// <summary>
        /// Count of current users of Ab.
        /// </summary>
        public int ReferenceCount;
        public bool unloadAllLoadedObjects;

        public LoadedAssetBundle()
        {

        }
    }
}
