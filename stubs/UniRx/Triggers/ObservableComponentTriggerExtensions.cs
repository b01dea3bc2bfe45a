// Stand-in for UniRx's trigger extensions (XxxAsObservable on components and GameObjects): each
// adds the matching trigger component on first use and reads its stream. (The game defines its
// own UniRx.Triggers.ObservableTriggerExtensions class, so these live under another name.)
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public static class ObservableComponentTriggerExtensions
    {
        public static IObservable<Unit> AwakeAsObservable(this Component component) => Trigger<ObservableAwakeTrigger>(component)?.AwakeAsObservable() ?? Observable.ReturnUnit();
        public static IObservable<Unit> StartAsObservable(this Component component) => Trigger<ObservableStartTrigger>(component)?.StartAsObservable() ?? Observable.ReturnUnit();
        public static IObservable<Unit> UpdateAsObservable(this Component component) => Trigger<ObservableUpdateTrigger>(component)?.UpdateAsObservable() ?? Observable.Empty<Unit>();
        public static IObservable<Unit> OnEnableAsObservable(this Component component) => Trigger<ObservableEnableTrigger>(component)?.OnEnableAsObservable() ?? Observable.Empty<Unit>();
        public static IObservable<Unit> OnDisableAsObservable(this Component component) => Trigger<ObservableEnableTrigger>(component)?.OnDisableAsObservable() ?? Observable.Empty<Unit>();
        public static IObservable<Unit> OnDestroyAsObservable(this Component component) => Trigger<ObservableDestroyTrigger>(component)?.OnDestroyAsObservable() ?? Observable.ReturnUnit();
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) => Trigger<ObservableDestroyTrigger>(gameObject)?.OnDestroyAsObservable() ?? Observable.ReturnUnit();

        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) => Trigger<ObservablePointerClickTrigger>(component)?.OnPointerClickAsObservable() ?? Observable.Empty<PointerEventData>();
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component) => Trigger<ObservablePointerDownTrigger>(component)?.OnPointerDownAsObservable() ?? Observable.Empty<PointerEventData>();
        public static IObservable<PointerEventData> OnDragAsObservable(this UIBehaviour component) => Trigger<ObservableDragTrigger>(component)?.OnDragAsObservable() ?? Observable.Empty<PointerEventData>();
        public static IObservable<PointerEventData> OnEndDragAsObservable(this UIBehaviour component) => Trigger<ObservableEndDragTrigger>(component)?.OnEndDragAsObservable() ?? Observable.Empty<PointerEventData>();

        // The trigger on the component's GameObject, added if missing; null for a destroyed target.
        static T Trigger<T>(Component component) where T : Component
            => component == null ? null : Trigger<T>(component.gameObject);

        static T Trigger<T>(GameObject gameObject) where T : Component
        {
            if (gameObject == null) return null;
            var trigger = gameObject.GetComponent<T>();
            if (trigger == null) trigger = gameObject.AddComponent<T>();
            return trigger;
        }
    }
}
