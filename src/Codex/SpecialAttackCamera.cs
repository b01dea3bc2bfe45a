/*
 * Draws a radial-blur camera above the UI canvas camera. It can restore the blur to the amount
 * recorded in Start.
 */
using UnityEngine;

namespace Codex
{
	public class SpecialAttackCamera : MonoBehaviour
	{
		public CC_RadialBlur blur;

		private float defaultAmount;
		public float DefaultAmount{ get { return defaultAmount; } }

		void Start()
		{
			blur = GetComponent<CC_RadialBlur>();
			defaultAmount = blur.amount;
			// One depth above the canvas camera, so this camera renders after it.
			GetComponent<Camera>().depth = ScreenManager.Instance.CachedCanvas.worldCamera.depth + 1;
		}

		void Update()
		{
		}

		public void ResetBlur()
		{
			blur = GetComponent<CC_RadialBlur>();
			if (blur != null)
			{
				blur.enabled = true;
				blur.amount = defaultAmount;
			}
		}
	}
}
