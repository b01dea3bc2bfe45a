// Stand-in for UniRx.Triggers.ObservableTriggerBase: the base of the trigger components; reports
// its own Awake, Start and OnDestroy, and completes the subclass's streams on destroy.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        [NonSerialized] bool calledAwake;
        [NonSerialized] Subject<Unit> awake;
        [NonSerialized] bool calledStart;
        [NonSerialized] Subject<Unit> start;
        [NonSerialized] bool calledDestroy;
        [NonSerialized] Subject<Unit> onDestroy;

        void Awake()
        {
            calledAwake = true;
            Fire(awake);
        }

        void Start()
        {
            calledStart = true;
            Fire(start);
        }

        void OnDestroy()
        {
            calledDestroy = true;
            Fire(onDestroy);
            RaiseOnCompletedOnDestroy();
        }

        // Each gives one Unit when the message comes (at once if it already came).
        public IObservable<Unit> AwakeAsObservable() => calledAwake ? Observable.ReturnUnit() : awake ?? (awake = new Subject<Unit>());
        public IObservable<Unit> StartAsObservable() => calledStart ? Observable.ReturnUnit() : start ?? (start = new Subject<Unit>());
        public IObservable<Unit> OnDestroyAsObservable() => calledDestroy || this == null ? Observable.ReturnUnit() : onDestroy ?? (onDestroy = new Subject<Unit>());

        protected abstract void RaiseOnCompletedOnDestroy();

        static void Fire(Subject<Unit> subject)
        {
            if (subject == null) return;
            subject.OnNext(Unit.Default);
            subject.OnCompleted();
        }
    }
}
