/*
 * Swings the object along local x, from its position at enable to that position plus offset and
 * back, once per period, and restores that position on disable.
 */
using UnityEngine;

namespace Codex
{
	/// <summary>Moves the object back and forth along x, by an offset, once per period, while enabled.</summary>
	public class ShakeXLoop : MonoBehaviour
	{
		private float offset = -5f;
		private float period = 1f;
		private float elapsed;
		private Vector3 basePosition;
		private bool hasBase;

		public void Set(float offset, float period)
		{
			this.offset = offset;
			this.period = period;
			elapsed = 0f;
		}

		private void OnEnable()
		{
			basePosition = transform.localPosition;
			hasBase = true;
		}

		private void Update()
		{
			if (period <= 0f)
			{
				return;
			}
			elapsed += Time.deltaTime;
			// PingPong reaches t 1 at half a period; with period 1, offset -5 and elapsed 0.25, t
			// is 0.5, so x sits 2.5 below base.
			float t = Mathf.PingPong(elapsed * 2f / period, 1f);
			var pos = basePosition;
			pos.x += offset * t;
			transform.localPosition = pos;
		}

		private void OnDisable()
		{
			if (hasBase)
			{
				transform.localPosition = basePosition;
			}
		}
	}
}
