// Stand-in for UniRx.Triggers.ObservableEventTrigger: one component that reports all the pointer
// and drag events of its GameObject as streams.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// Handles only these nine pointer and drag events, whereas UniRx's ObservableEventTrigger also
    /// reports select, deselect, move, scroll, submit, cancel and similar events.
    /// </summary>
    public class ObservableEventTrigger : ObservableTriggerBase,
        IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        [NonSerialized] Subject<PointerEventData> click, down, up, enter, exit, beginDrag, drag, endDrag, drop;

        void IPointerClickHandler.OnPointerClick(PointerEventData e) => click?.OnNext(e);
        void IPointerDownHandler.OnPointerDown(PointerEventData e) => down?.OnNext(e);
        void IPointerUpHandler.OnPointerUp(PointerEventData e) => up?.OnNext(e);
        void IPointerEnterHandler.OnPointerEnter(PointerEventData e) => enter?.OnNext(e);
        void IPointerExitHandler.OnPointerExit(PointerEventData e) => exit?.OnNext(e);
        void IBeginDragHandler.OnBeginDrag(PointerEventData e) => beginDrag?.OnNext(e);
        void IDragHandler.OnDrag(PointerEventData e) => drag?.OnNext(e);
        void IEndDragHandler.OnEndDrag(PointerEventData e) => endDrag?.OnNext(e);
        void IDropHandler.OnDrop(PointerEventData e) => drop?.OnNext(e);

        public IObservable<PointerEventData> OnPointerClickAsObservable() => click ?? (click = new Subject<PointerEventData>());
        public IObservable<PointerEventData> OnPointerDownAsObservable() => down ?? (down = new Subject<PointerEventData>());
        public IObservable<PointerEventData> OnPointerUpAsObservable() => up ?? (up = new Subject<PointerEventData>());
        public IObservable<PointerEventData> OnPointerEnterAsObservable() => enter ?? (enter = new Subject<PointerEventData>());
        public IObservable<PointerEventData> OnPointerExitAsObservable() => exit ?? (exit = new Subject<PointerEventData>());
        public IObservable<PointerEventData> OnBeginDragAsObservable() => beginDrag ?? (beginDrag = new Subject<PointerEventData>());
        public IObservable<PointerEventData> OnDragAsObservable() => drag ?? (drag = new Subject<PointerEventData>());
        public IObservable<PointerEventData> OnEndDragAsObservable() => endDrag ?? (endDrag = new Subject<PointerEventData>());
        public IObservable<PointerEventData> OnDropAsObservable() => drop ?? (drop = new Subject<PointerEventData>());

        protected override void RaiseOnCompletedOnDestroy()
        {
            foreach (var s in new[] { click, down, up, enter, exit, beginDrag, drag, endDrag, drop }) s?.OnCompleted();
        }
    }
}
