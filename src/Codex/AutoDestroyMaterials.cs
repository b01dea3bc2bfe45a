using System.Collections.Generic;
using UnityEngine;

namespace Codex
{
	/// <summary>Destroys, with its object, the material copies its renderers made (renderer.material instantiates one).</summary>
	public class AutoDestroyMaterials : MonoBehaviour
	{
		private void OnDestroy()
		{
			var materials = new HashSet<Material>();
			foreach (var renderer in GetComponentsInChildren<Renderer>(true))
			{
				foreach (var material in renderer.sharedMaterials)
				{
					if (material != null && material.name.EndsWith("(Instance)"))
					{
						materials.Add(material);
					}
				}
			}
			foreach (var material in materials)
			{
				Destroy(material);
			}
		}
	}
}
