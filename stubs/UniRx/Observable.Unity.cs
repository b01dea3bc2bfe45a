// Stand-in for UniRx.Observable, part 5: operators tied to engine objects and to the main thread.
using System;
using System.Collections;
using UniRx.Triggers;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Subscribes again after each completion until the target is destroyed, which also ends
        // the current pass.
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            if (target == null) return Rx.Empty<T>();
            return Rx.TakeUntil(Rx.While(() => target != null, source), target.OnDestroyAsObservable());
        }

        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
            => target == null ? Rx.Empty<T>() : RepeatUntilDestroy(source, target.gameObject);

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target)
            => target == null ? Rx.Empty<T>() : Rx.TakeUntil(source, target.OnDestroyAsObservable());

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
            => target == null ? Rx.Empty<T>() : TakeUntilDestroy(source, target.gameObject);

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
            => target == null ? Rx.Empty<T>() : Rx.TakeUntil(source, target.OnDisableAsObservable());

        // Everything already runs on the loop's thread; these pass items on at the loop's next frame
        // start, as UniRx's dispatcher did.
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Rx.ObserveOn(source, Scheduler.MainThread);

        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source) => Rx.SubscribeOn(source, Scheduler.MainThread);

        // Runs the coroutine for each item (UniRx's coroutine forms of SelectMany).
        public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<IEnumerator> coroutine, bool publishEveryYield = false)
            => Rx.SelectMany(source, _ => FromCoroutine(coroutine, publishEveryYield));

        public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, IEnumerator coroutine, bool publishEveryYield = false)
            => SelectMany(source, () => coroutine, publishEveryYield);

        public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<T, IEnumerator> coroutine)
            => Rx.SelectMany(source, x => FromCoroutine(() => coroutine(x)));
    }
}
