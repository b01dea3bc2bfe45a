using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Base of the battle/result production effects built on LeanTween. The tween helpers remember
	/// what they animate so Skip can jump every tween to its end; OnCompleteEffect reports the end to
	/// AnimCompleteAsync.
	/// </summary>
	public class TweenEffectBase : MonoBehaviour
	{
		/// <summary>True once the effect was skipped: remaining steps jump to their end.</summary>
		protected bool IsThrough;

		private readonly List<GameObject> tweenTargets = new List<GameObject>();
		private readonly AsyncSubject<Unit> completed = new AsyncSubject<Unit>();

		/// <summary>Emits once the effect has called OnCompleteEffect.</summary>
		public IObservable<Unit> AnimCompleteAsync()
		{
			return completed.AsObservable();
		}

		protected void OnCompleteEffect()
		{
			if (completed.IsCompleted)
			{
				return;
			}
			completed.OnNext(Unit.Default);
			completed.OnCompleted();
		}

		protected LTDescr TweenValue(GameObject target, Action<Color> onUpdate, Color from, Color to, float time)
		{
			Remember(target);
			return LeanTween.value(target, onUpdate, from, to, time);
		}

		protected LTDescr TweenValue(GameObject target, Action<float> onUpdate, float from, float to, float time)
		{
			Remember(target);
			return LeanTween.value(target, onUpdate, from, to, time);
		}

		protected LTDescr TweenMoveLocalX(GameObject target, float to, float time)
		{
			Remember(target);
			return LeanTween.moveLocalX(target, to, time);
		}

		protected LTDescr TweenMoveLocalY(GameObject target, float to, float time)
		{
			Remember(target);
			return LeanTween.moveLocalY(target, to, time);
		}

		protected LTDescr TweenScale(GameObject target, Vector3 to, float time)
		{
			Remember(target);
			return LeanTween.scale(target, to, time);
		}

		private void Remember(GameObject target)
		{
			if (target != null && !tweenTargets.Contains(target))
			{
				tweenTargets.Add(target);
			}
		}

		/// <summary>Waits the given seconds, or less if the effect is skipped meanwhile.</summary>
		protected IEnumerator WaitTimeOrSkip(float time)
		{
			float elapsed = 0f;
			while (elapsed < time && !IsThrough)
			{
				yield return null;
				elapsed += Time.deltaTime;
			}
		}

		/// <summary>Runs action after the delay (at once when skipped).</summary>
		protected IEnumerator DelayStart(float delay, Action action)
		{
			yield return StartCoroutine(WaitTimeOrSkip(delay));
			if (action != null)
			{
				action();
			}
		}

		/// <summary>Every tween started through the helpers jumps to its end and runs its completion.</summary>
		protected virtual void Skip()
		{
			IsThrough = true;
			foreach (var target in tweenTargets)
			{
				if (target != null)
				{
					LeanTween.cancel(target, true);
				}
			}
			tweenTargets.Clear();
		}

		/// <summary>Destroys the effect's object (a view's finish button calls it, as Complete's does).</summary>
		public void Destroy()
		{
			UnityEngine.Object.Destroy(gameObject);
		}

		/// <summary>Emits on each tap or click.</summary>
		protected IObservable<Unit> OnTapAsObservable()
		{
			return Observable.EveryUpdate()
				.Where(_ => Input.GetMouseButtonDown(0))
				.AsUnitObservable();
		}
	}
}
