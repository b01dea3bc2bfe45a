using UnityEngine;

namespace Codex
{
	/// <summary>A camera that looks at the guardian model it is attached under, from in front of it.</summary>
	public class DetailGuardianCamera : MonoBehaviour
	{
		[SerializeField] private Vector3 offset = new Vector3(0f, 1f, 3f);

		private void LateUpdate()
		{
			var target = transform.parent;
			if (target == null)
			{
				return;
			}
			transform.position = target.position + offset;
			transform.LookAt(target.position + new Vector3(0f, offset.y, 0f));
		}
	}
}
