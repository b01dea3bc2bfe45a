/*
 * Fades a graphic's alpha up and down each frame; the subclass only changes the component
 * FindGraphic picks, and destroying the component restores full alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	/// <summary>Blinks the object's Image (alpha between 1 and MinAlpha) while the component is on it.</summary>
	public class FlashingAnimation : MonoBehaviour
	{
		public float Period = 1f;
		public float MinAlpha = 0.2f;

		private Graphic graphic;
		private float elapsed;

		protected virtual Graphic FindGraphic()
		{
			return GetComponent<Image>();
		}

		private void Awake()
		{
			graphic = FindGraphic();
		}

		private void Update()
		{
			if (graphic == null)
			{
				return;
			}
			elapsed += Time.deltaTime;
			// t runs 0 to 1 and back once per Period: with Period 1, after 0.25 s t is 0.5, giving
			// alpha 0.6 for MinAlpha 0.2.
			float t = Mathf.PingPong(elapsed * 2f / Period, 1f);
			var color = graphic.color;
			color.a = Mathf.Lerp(1f, MinAlpha, t);
			graphic.color = color;
		}

		private void OnDestroy()
		{
			if (graphic != null)
			{
				var color = graphic.color;
				color.a = 1f;
				graphic.color = color;
			}
		}
	}

	/// <summary>Blinks the object's Text.</summary>
	public class FlashingAnimationText : FlashingAnimation
	{
		protected override Graphic FindGraphic()
		{
			return GetComponent<Text>();
		}
	}
}
