using System;
using System.Collections;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>An object that plays one animation for a given value and reports its end.</summary>
	public abstract class ObjectAnimationBase<T> : MonoBehaviour, ISpriteUser
	{
		protected abstract IEnumerator AnimationCore(T value);

		public IObservable<Unit> StartAnimationAsync(T value)
		{
			return Observable.FromCoroutine(() => AnimationCore(value));
		}
	}
}
