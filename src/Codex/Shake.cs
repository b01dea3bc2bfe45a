using UnityEngine;

namespace Codex
{
	/// <summary>Shakes a camera around a start pose with a decaying intensity until stopped.</summary>
	public class Shake : MonoBehaviour
	{
		public enum ShakeType
		{
			tender,
			normal,
			strong,
		}

		private Vector3 originPosition;
		private Quaternion originRotation;
		private float intensity;
		private float decay;
		private float intensityLimit;
		private bool loop;
		private bool shaking;

		/// <summary>A preset shake for the type (tender has its own numbers at the caller).</summary>
		public void StartShake(ShakeType type, Vector3 position, Quaternion rotation)
		{
			switch (type)
			{
				case ShakeType.strong:
					StartShake(0.004f, 0.0001f, 0.05f, false, position, rotation);
					break;
				default:
					StartShake(0.002f, 0.00005f, 0.03f, false, position, rotation);
					break;
			}
		}

		/// <summary>
		/// Shakes by intensity, lowered by decay each frame (with loop, it grows back to
		/// intensityLimit instead of stopping).
		/// </summary>
		public void StartShake(float intensity, float decay, float intensityLimit, bool loop, Vector3 position, Quaternion rotation)
		{
			originPosition = position;
			originRotation = rotation;
			this.intensity = Mathf.Min(intensity, intensityLimit);
			this.decay = decay;
			this.intensityLimit = intensityLimit;
			this.loop = loop;
			shaking = true;
		}

		public void StopShake()
		{
			if (!shaking)
			{
				return;
			}
			shaking = false;
			transform.position = originPosition;
			transform.rotation = originRotation;
		}

		private void Update()
		{
			if (!shaking)
			{
				return;
			}
			transform.position = originPosition + new Vector3(
				UnityEngine.Random.Range(-intensity, intensity),
				UnityEngine.Random.Range(-intensity, intensity),
				UnityEngine.Random.Range(-intensity, intensity));
			transform.rotation = new Quaternion(
				originRotation.x + UnityEngine.Random.Range(-intensity, intensity) * 0.2f,
				originRotation.y + UnityEngine.Random.Range(-intensity, intensity) * 0.2f,
				originRotation.z + UnityEngine.Random.Range(-intensity, intensity) * 0.2f,
				originRotation.w + UnityEngine.Random.Range(-intensity, intensity) * 0.2f);
			intensity -= decay;
			if (intensity <= 0f)
			{
				if (loop)
				{
					intensity = intensityLimit;
				}
				else
				{
					StopShake();
				}
			}
		}
	}
}
