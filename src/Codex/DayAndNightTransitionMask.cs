/*
 * Fades a black UI overlay to opaque or back to transparent with a LeanTween colour tween, as
 * coroutines for a caller to run. The overlay starts hidden, is shown when a fade begins, and only
 * a fade-out hides it again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class DayAndNightTransitionMask : MonoBehaviour
	{
		[SerializeField] Image image;

		readonly float FadeInTransitionDuration = 1.5f;
		readonly float FadeOutTransitionDuration = 1.7f;

		readonly float ShowDayAndNightTextDelayTime = 2.0f;

		readonly Color blankColor = new Color(0, 0, 0, 1);
		readonly Color transparentColor = new Color(0, 0, 0, 0);

		void Start()
		{
			gameObject.SetActive(false);
		}

		public IEnumerator FadeTransition(bool isFadeIn)
		{
			gameObject.SetActive(true);

			float transitionDuration = isFadeIn ? FadeInTransitionDuration : FadeOutTransitionDuration;
			Color endColor = isFadeIn ? blankColor : transparentColor;
			LeanTweenType easeType = isFadeIn ? LeanTweenType.easeOutQuad : LeanTweenType.easeInQuad;

			LeanTween.color(GetComponent<RectTransform>(), endColor, transitionDuration).setEase(easeType);

			// Waiting the tween's own duration lets a caller yielding on this coroutine resume
			// once the colour change has finished.
			yield return new WaitForSeconds(transitionDuration);
			if (!isFadeIn) gameObject.SetActive(false);
		}

		public IEnumerator ShowDayAndNightText()
		{
			// Only waits the two-second delay before the caller continues.
			yield return new WaitForSeconds(ShowDayAndNightTextDelayTime);
		}
	}
}
