using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	/// <summary>
	/// Reports a press held on this object: once when the pointer goes down, then, after the pointer
	/// has stayed down for RepeatDelaySecond, every RepeatIntervalSecond until it is released.
	/// Times are real (unscaled) seconds.
	/// </summary>
	[DisallowMultipleComponent]
	public class ObservablePressingTrigger : ObservableTriggerBase, IPointerDownHandler, IPointerUpHandler
	{
		public float RepeatDelaySecond = 0.5f;
		public float RepeatIntervalSecond = 0.1f;

		[NonSerialized] Subject<Unit> onPressing;
		[NonSerialized] float? nextRaiseTime;

		void Update()
		{
			if (nextRaiseTime == null || Time.unscaledTime < nextRaiseTime.Value) return;
			nextRaiseTime = Time.unscaledTime + RepeatIntervalSecond;
			if (onPressing != null) onPressing.OnNext(Unit.Default);
		}

		void OnDisable()
		{
			nextRaiseTime = null;
		}

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			nextRaiseTime = Time.unscaledTime + RepeatDelaySecond;
			if (onPressing != null) onPressing.OnNext(Unit.Default);
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			nextRaiseTime = null;
		}

		public IObservable<Unit> OnPressingAsObservable()
		{
			return onPressing ?? (onPressing = new Subject<Unit>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onPressing != null) onPressing.OnCompleted();
		}
	}
}
