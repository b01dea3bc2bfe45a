// Stand-in for UniRx's uGUI event triggers: components that turn the event system's pointer and
// drag calls on their GameObject into streams. Each handles only its own event, so it does not
// take other events (a drag, say) away from the objects above it.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public abstract class ObservableEventDataTrigger : ObservableTriggerBase
    {
        [NonSerialized] Subject<PointerEventData> subject;

        protected void Raise(PointerEventData eventData) => subject?.OnNext(eventData);

        protected IObservable<PointerEventData> Stream() => subject ?? (subject = new Subject<PointerEventData>());

        protected override void RaiseOnCompletedOnDestroy() => subject?.OnCompleted();
    }

    public class ObservablePointerClickTrigger : ObservableEventDataTrigger, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => Raise(eventData);
        public IObservable<PointerEventData> OnPointerClickAsObservable() => Stream();
    }

    public class ObservablePointerDownTrigger : ObservableEventDataTrigger, IPointerDownHandler
    {
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => Raise(eventData);
        public IObservable<PointerEventData> OnPointerDownAsObservable() => Stream();
    }

    public class ObservableDragTrigger : ObservableEventDataTrigger, IDragHandler
    {
        void IDragHandler.OnDrag(PointerEventData eventData) => Raise(eventData);
        public IObservable<PointerEventData> OnDragAsObservable() => Stream();
    }

    public class ObservableEndDragTrigger : ObservableEventDataTrigger, IEndDragHandler
    {
        void IEndDragHandler.OnEndDrag(PointerEventData eventData) => Raise(eventData);
        public IObservable<PointerEventData> OnEndDragAsObservable() => Stream();
    }
}
