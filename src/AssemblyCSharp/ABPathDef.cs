/*
 * Static path and file-name constants for asset bundles. The subfolder paths are built by
 * appending to AssetBundlePath, so they end with a slash while the root does not.
 */
using UnityEngine;
using UniRx;

namespace AssemblyCSharp
{
    public class ABPathDef
    {
        public static readonly string AssetBundlePath = "Assets/Bundle";
        public static readonly string ArtModelsAssetPath = AssetBundlePath + "/DL_InitialBatch/ArtModels/";
        public static readonly string InitialBatchDLPath = AssetBundlePath + "/DL_InitialBatch/";
        public static readonly string InitialBatchDLVersionJsonFile = "initial.batch.json";
        public static readonly string ModelViewerBatchDLVersionJsonFile = "viewer.batch.json";

        /// <summary>
        /// Prefix string for asset bundle names, kept here with the path constants.
        /// </summary>
        public static readonly string AssetBundleNamePrefix = "__@";
    }
}
