using DG.Tweening;
using UnityEngine;

namespace Codex
{
	/// <summary>
	/// The idle animation of a map icon (area or quest): the icon pulses and its glow shows until
	/// the area is cleared, when the generator turns the effect off.
	/// </summary>
	public class AreaIconAnimation : MonoBehaviour
	{
		[SerializeField]
		private GameObject effect;
		[SerializeField]
		private float pulseScale = 1.1f;
		[SerializeField]
		private float pulseTime = 0.8f;

		private Tween pulse;

		public void StartAnimation()
		{
			StopPulse();
			if (effect != null)
			{
				effect.SetActive(true);
			}
			pulse = transform.DOScale(pulseScale, pulseTime)
				.SetEase(Ease.InOutSine)
				.SetLoops(-1, LoopType.Yoyo);
		}

		public void DisableEffect()
		{
			StopPulse();
			if (effect != null)
			{
				effect.SetActive(false);
			}
		}

		private void StopPulse()
		{
			if (pulse != null)
			{
				pulse.Kill();
				pulse = null;
				transform.localScale = Vector3.one;
			}
		}

		private void OnDestroy()
		{
			if (pulse != null)
			{
				pulse.Kill();
				pulse = null;
			}
		}
	}
}
