/*
 * Declares the asset load type choices, All or ModelViewer, in this namespace.
 */
namespace AssemblyCSharp
{
	public enum LoadAssetType {
		All,
		ModelViewer
	}
}
