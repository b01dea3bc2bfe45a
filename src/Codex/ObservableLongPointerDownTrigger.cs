/*
 * Turns a held pointer into one long-press event: a press sets a deadline in real time, and
 * release or leaving the object clears it. Update emits once the deadline passes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace Codex
{
	/// <summary>Emits once a pointer has been held down on the object for IntervalSecond (a long press).</summary>
	public class ObservableLongPointerDownTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		public float IntervalSecond = 0.5f;

		private readonly Subject<Unit> onLongPointerDown = new Subject<Unit>();
		private float? raiseTime;

		private void Update()
		{
			if (raiseTime != null && raiseTime <= Time.realtimeSinceStartup)
			{
				// Cleared before emitting, so one press emits once rather than every frame.
				raiseTime = null;
				onLongPointerDown.OnNext(Unit.Default);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// Real time is not scaled by Time.timeScale, so with IntervalSecond 0.5 a press at
			// 10.0 fires at 10.5 even while the game is paused.
			raiseTime = Time.realtimeSinceStartup + IntervalSecond;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			raiseTime = null;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			raiseTime = null;
		}

		public IObservable<Unit> OnLongPointerDownAsObservable()
		{
			return onLongPointerDown.AsObservable().Where(_ => enabled);
		}

		private void OnDestroy()
		{
			onLongPointerDown.OnCompleted();
		}
	}
}
