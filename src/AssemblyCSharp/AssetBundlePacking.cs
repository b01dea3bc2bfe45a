namespace AssemblyCSharp
{
	/// <summary>
	/// Bundles that pack several assets together, by asset file name. The bundles this build serves
	/// each hold the assets the manifest maps them to, so no asset is found here.
	/// </summary>
	public static class AssetBundlePacking
	{
		public static string GetPackedAssetBundleName(string assetName)
		{
			return string.Empty;
		}
	}
}
