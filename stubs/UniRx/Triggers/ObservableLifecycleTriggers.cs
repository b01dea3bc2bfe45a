// Stand-in for UniRx's lifecycle triggers: components added on demand that report a GameObject's
// Awake, Start, Update, OnEnable/OnDisable and OnDestroy.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableAwakeTrigger : ObservableTriggerBase
    {
        protected override void RaiseOnCompletedOnDestroy() { }
    }

    public class ObservableStartTrigger : ObservableTriggerBase
    {
        protected override void RaiseOnCompletedOnDestroy() { }
    }

    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        [NonSerialized] Subject<Unit> update;

        void Update() => update?.OnNext(Unit.Default);

        public IObservable<Unit> UpdateAsObservable() => update ?? (update = new Subject<Unit>());

        protected override void RaiseOnCompletedOnDestroy() => update?.OnCompleted();
    }

    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        [NonSerialized] Subject<Unit> onEnable;
        [NonSerialized] Subject<Unit> onDisable;

        void OnEnable() => onEnable?.OnNext(Unit.Default);
        void OnDisable() => onDisable?.OnNext(Unit.Default);

        public IObservable<Unit> OnEnableAsObservable() => onEnable ?? (onEnable = new Subject<Unit>());
        public IObservable<Unit> OnDisableAsObservable() => onDisable ?? (onDisable = new Subject<Unit>());

        protected override void RaiseOnCompletedOnDestroy()
        {
            onEnable?.OnCompleted();
            onDisable?.OnCompleted();
        }
    }

    // Carries what AddTo ties to the object; disposes it on destroy, also when the object is
    // destroyed before it was ever active (the engine sends no OnDestroy then).
    [DisallowMultipleComponent]
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        [NonSerialized] bool awoken;
        [NonSerialized] bool calledDestroy;
        [NonSerialized] Subject<Unit> onDestroy;
        [NonSerialized] CompositeDisposable disposablesOnDestroy;
        [NonSerialized] IDisposable inactiveWatch;

        public bool IsActivated => awoken;
        public bool IsCalledOnDestroy => calledDestroy;

        void Awake() => awoken = true;

        void OnDestroy() => ForceRaiseOnDestroy();

        public void ForceRaiseOnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            inactiveWatch?.Dispose();
            disposablesOnDestroy?.Dispose();
            if (onDestroy == null) return;
            onDestroy.OnNext(Unit.Default);
            onDestroy.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (calledDestroy || this == null) return Observable.ReturnUnit();
            WatchWhileInactive();
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy || this == null)
            {
                disposable.Dispose();
                return;
            }
            WatchWhileInactive();
            (disposablesOnDestroy ?? (disposablesOnDestroy = new CompositeDisposable())).Add(disposable);
        }

        void WatchWhileInactive()
        {
            if (awoken || inactiveWatch != null) return;
            inactiveWatch = FrameEvents.Every(FrameCountType.EndOfFrame, () =>
            {
                if (this == null) ForceRaiseOnDestroy();
                else if (awoken) { inactiveWatch.Dispose(); inactiveWatch = null; }
            });
        }
    }
}
