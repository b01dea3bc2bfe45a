/*
 * Exposes the pressing stream of an ObservablePressingTrigger on a GameObject or Component. The
 * trigger is attached on first use and reused afterwards, so repeated calls share one component.
 */
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	// uGUI
	public static class ObservableTriggerExtensions
	{
		public static IObservable<Unit> OnPressingAsObservable(this GameObject gameObject)
		{
			// A null object gives an empty stream instead of throwing; Unity's overloaded == also
			// treats destroyed objects as null.
			if (gameObject == null) return Observable.Empty<Unit>();
			return GetOrAddComponent<ObservablePressingTrigger>(gameObject).OnPressingAsObservable();
		}

		public static IObservable<Unit> OnPressingAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
			return GetOrAddComponent<ObservablePressingTrigger>(component.gameObject).OnPressingAsObservable();
		}

		static T GetOrAddComponent<T>(GameObject gameObject)
			where T : Component
		{
			var component = gameObject.GetComponent<T>();
			if (component == null)
			{
				component = gameObject.AddComponent<T>();
			}
			return component;
		}
	}
}
