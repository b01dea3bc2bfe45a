/*
 * Fades its CanvasGroup in over 0.2 s, holds it, then fades out over 0.2 s starting 0.8 s in, and
 * destroys the object. The lazily created subject only ever sends OnCompleted, either when the
 * fade-out ends or when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CharacterModel;
using Codex;
using UniRx;

namespace Codex
{
	[RequireComponent(typeof(CanvasGroup))]
	public class TurnViewAnimation : Object2D
	{
		private Subject<Unit> turnAnim;

		private CanvasGroup canvasGroup;

		public IObservable<Unit> TurnAnimAsObservable ()
		{
			// The subject is created on the first request; if nobody asks before the fade ends, no
			// subject exists and nothing is signalled.
			if (turnAnim == null) {
				turnAnim = new Subject<Unit> ();			
			}
			return turnAnim;
		}

		void Awake ()
		{
			canvasGroup = GetComponent<CanvasGroup> ();
			canvasGroup.alpha = 0f;
		}

		protected override System.Collections.IEnumerator Start ()
		{						
			// アニメーション
			LTDescr action = LeanTween.value (gameObject, 0f, 1f, 0.2f).setEase (LeanTweenType.easeOutQuad);
			action.setOnUpdate ((float value) => {
				canvasGroup.alpha = value;
			});						
			LTDescr action2 = LeanTween.value (gameObject, 1f, 0f, 0.2f).setEase (LeanTweenType.easeOutQuad);
			action2.setDelay (0.8f);
			action2.setOnUpdate ((float value) => {
				canvasGroup.alpha = value;
			});
			action2.setDestroyOnComplete (true);
			action2.onComplete = () => {
				if (turnAnim != null) {
					turnAnim.OnCompleted ();
				}
			};

			yield break;
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (turnAnim != null) {
				turnAnim.OnCompleted ();
				turnAnim = null;
			}
		}

	}
}
