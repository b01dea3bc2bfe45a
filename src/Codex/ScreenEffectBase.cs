using System;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Base of the full-screen effects ScreenManager shows (ShowScreenEffect/GenerateScreenEffect):
	/// it gets an Argument, reports the end of its animation and can run an action the caller gives.
	/// </summary>
	public class ScreenEffectBase : MonoBehaviour
	{
		public object Argument;

		private readonly Subject<Unit> animationEnd = new Subject<Unit>();

		/// <summary>Emits once when the effect's animation has ended.</summary>
		public virtual IObservable<Unit> onAnimationEnd()
		{
			return animationEnd.AsObservable().FirstOrDefault();
		}

		/// <summary>Subclasses call this when their animation has ended.</summary>
		protected void EndAnimation()
		{
			animationEnd.OnNext(Unit.Default);
			animationEnd.OnCompleted();
		}

		/// <summary>Runs act at the point of the effect the subclass chooses; by default at once.</summary>
		public virtual void AnyAction(Action act)
		{
			if (act != null)
			{
				act();
			}
		}

		public void Destroy()
		{
			var manager = ScreenManager.Instance;
			if (manager != null && manager.screenEffect == this)
			{
				manager.screenEffect = null;
			}
			UnityEngine.Object.Destroy(gameObject);
		}

		protected virtual void OnDestroy()
		{
		}
	}
}
