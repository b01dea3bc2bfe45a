using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	/// <summary>Emits every frame while a pointer is held down on the object.</summary>
	public class ObservablePressingTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		private readonly Subject<Unit> onPressing = new Subject<Unit>();
		private bool pressing;

		private void Update()
		{
			if (pressing)
			{
				onPressing.OnNext(Unit.Default);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			pressing = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			pressing = false;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			pressing = false;
		}

		public IObservable<Unit> OnPressingAsObservable()
		{
			return onPressing.AsObservable();
		}

		private void OnDestroy()
		{
			onPressing.OnCompleted();
		}
	}
}
