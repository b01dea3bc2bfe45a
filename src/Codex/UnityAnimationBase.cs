using System;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Plays the Animator's states and reports each end with the clip that ended: when the playing
	/// state (played here or entered by the animator, e.g. on a trigger) has run through its clip
	/// (normalized time 1, for a state that does not loop) or when an animation event calls
	/// OnEndAnimation.
	/// </summary>
	public class UnityAnimationBase : MonoBehaviour
	{
		[SerializeField]
		private Animator _animator;

		private readonly Subject<AnimationClip> endAnimation = new Subject<AnimationClip>();
		private bool playing;
		private string playingState;
		private int lastState;
		private float lastTime;

		public Animator animator
		{
			get { return _animator != null ? _animator : (_animator = GetComponent<Animator>()); }
		}

		private void OnEnable()
		{
			playing = true;
		}

		private void Update()
		{
			if (animator == null || !animator.enabled)
			{
				return;
			}
			var state = animator.GetCurrentAnimatorStateInfo(0);
			// A state the animator moved to (a trigger's) or started again plays to its end anew.
			if (state.fullPathHash != lastState || state.normalizedTime < lastTime)
			{
				playing = true;
			}
			lastState = state.fullPathHash;
			lastTime = state.normalizedTime;
			if (playing && !state.loop && state.normalizedTime >= 1f)
			{
				OnEndAnimation();
			}
		}

		/// <summary>Emits the clip each time the playing animation ends.</summary>
		public IObservable<AnimationClip> onEndAnimation()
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
			endAnimation.OnNext(CurrentClip());
		}

		private AnimationClip CurrentClip()
		{
			if (animator != null)
			{
				var clips = animator.GetCurrentAnimatorClipInfo(0);
				if (clips.Length > 0 && clips[0].clip != null)
				{
					return clips[0].clip;
				}
			}
			var clip = new AnimationClip();
			clip.name = playingState ?? string.Empty;
			return clip;
		}

		public void PlayAnim(string stateName)
		{
			playingState = stateName;
			if (animator != null)
			{
				animator.enabled = true;
				animator.Play(stateName, 0, 0f);
			}
			playing = true;
		}

		/// <summary>Plays on from where Pose stopped the animation (DiveEffect pauses at its swap).</summary>
		public void ReStart()
		{
			if (animator != null)
			{
				animator.enabled = true;
			}
			playing = true;
		}

		/// <summary>Stops the animation where it is, until ReStart.</summary>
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
