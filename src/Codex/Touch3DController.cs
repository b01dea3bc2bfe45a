using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace Codex
{
	/// <summary>A full-screen touch catcher behind the UI: reports drags (delta) and presses (position) for the 3D views.</summary>
	public class Touch3DController : MonoBehaviour, IPointerDownHandler, IDragHandler
	{
		private readonly Subject<Vector2> onDrag = new Subject<Vector2>();
		private readonly Subject<Vector2> onPointerDown = new Subject<Vector2>();

		public void OnDrag(PointerEventData eventData)
		{
			onDrag.OnNext(eventData.delta);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			onPointerDown.OnNext(eventData.position);
		}

		public IObservable<Vector2> OnDragAsObservable()
		{
			return onDrag.AsObservable();
		}

		public IObservable<Vector2> OnPointerDownAsObservable()
		{
			return onPointerDown.AsObservable();
		}
	}
}
