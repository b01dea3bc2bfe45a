namespace AssemblyCSharp
{
	/// <summary>
	/// Invalid marks a bundle type that is not recognised, so code must check for it before
	/// loading.
	/// </summary>
	public enum AssetBundleType {
		InitialBatch,
		Invalid
	}

	public enum LoadAssetType {
		All,
		ModelViewer
	}
}
