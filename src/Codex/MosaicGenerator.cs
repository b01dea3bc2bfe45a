using UnityEngine;

namespace Codex
{
	/// <summary>
	/// The map's layer for the mosaic over areas that are only partly revealed
	/// (AreaVisibleState.MosaicedVisibleArea); MapImageResourceLoader holds it with the other icon
	/// layers.
	/// </summary>
	public class MosaicGenerator : MonoBehaviour
	{
	}
}
