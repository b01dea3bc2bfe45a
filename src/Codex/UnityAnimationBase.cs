using System;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Plays an Animator state and reports its end: either an animation event calls OnEndAnimation,
	/// or the state's length (animationLength seconds) runs out.
	/// </summary>
	public class UnityAnimationBase : MonoBehaviour
	{
		[SerializeField]
		private Animator _animator;
		[SerializeField]
		private string defaultState = string.Empty;
		[SerializeField]
		private float animationLength = 1f;

		private readonly Subject<Unit> endAnimation = new Subject<Unit>();
		private float elapsed;
		private bool playing;

		public Animator animator
		{
			get { return _animator != null ? _animator : (_animator = GetComponent<Animator>()); }
		}

		private void OnEnable()
		{
			elapsed = 0f;
			playing = true;
		}

		private void Update()
		{
			if (!playing)
			{
				return;
			}
			elapsed += Time.deltaTime;
			if (elapsed >= animationLength)
			{
				OnEndAnimation();
			}
		}

		/// <summary>Emits each time the playing animation ends.</summary>
		public IObservable<Unit> onEndAnimation()
		{
			return endAnimation.AsObservable();
		}

		/// <summary>Animation event at the end of a clip.</summary>
		public void OnEndAnimation()
		{
			if (!playing)
			{
				return;
			}
			playing = false;
			endAnimation.OnNext(Unit.Default);
		}

		public void PlayAnim(string stateName)
		{
			if (animator != null)
			{
				animator.enabled = true;
				animator.Play(stateName, 0, 0f);
			}
			elapsed = 0f;
			playing = true;
		}

		public void ReStart()
		{
			if (!string.IsNullOrEmpty(defaultState))
			{
				PlayAnim(defaultState);
				return;
			}
			if (animator != null)
			{
				animator.enabled = true;
			}
			elapsed = 0f;
			playing = true;
		}

		/// <summary>Stops the animation where it is.</summary>
		public void Pose()
		{
			playing = false;
			if (animator != null)
			{
				animator.enabled = false;
			}
		}
	}
}
