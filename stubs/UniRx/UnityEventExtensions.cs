// Stand-in for UniRx.UnityEventExtensions: a UnityEvent as a stream (listener added on subscribe,
// removed on dispose).
using System;
using UnityEngine.Events;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return Rx.Create<T>(observer =>
            {
                UnityAction<T> call = observer.OnNext;
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }
    }
}
