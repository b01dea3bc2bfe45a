using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Codex
{
	/// <summary>
	/// Base of the full-screen effects ScreenManager shows (ShowScreenEffect/GenerateScreenEffect):
	/// it gets an Argument, reports the end of its animation and can run an action the caller gives.
	/// </summary>
	public class ScreenEffectBase : MonoBehaviour
	{
		public object Argument;

		/// <summary>Emits once when the effect's animation has ended: by default, when the effect is destroyed.</summary>
		public virtual IObservable<Unit> onAnimationEnd()
		{
			return this.OnDestroyAsObservable().FirstOrDefault();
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
