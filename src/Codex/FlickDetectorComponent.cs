using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace Codex
{
	/// <summary>Reports a horizontal flick on the object: a drag of at least MinDistance pixels.</summary>
	public class FlickDetectorComponent : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		public float MinDistance = 50f;

		private readonly Subject<FlickDirection> onFlick = new Subject<FlickDirection>();
		private Vector2 startPosition;

		public void OnBeginDrag(PointerEventData eventData)
		{
			startPosition = eventData.position;
		}

		public void OnDrag(PointerEventData eventData)
		{
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			float dx = eventData.position.x - startPosition.x;
			if (Mathf.Abs(dx) < MinDistance)
			{
				return;
			}
			// Flicking to the left brings the next page in from the right.
			onFlick.OnNext(dx < 0 ? FlickDirection.FLICK_RIGHT : FlickDirection.FLICK_LEFT);
		}

		public IObservable<FlickDirection> FlickAsObservable()
		{
			return onFlick.AsObservable();
		}
	}
}
