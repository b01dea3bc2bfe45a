// Stand-in for UniRx.Observable, part 2: UniRx's own operators (no System.Reactive twin, or a
// different shape there).
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default);

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);

        public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));

        // Runs the action for each item; the result gives one Unit when the source completes.
        public static IObservable<Unit> ForEachAsync<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Rx.Create<Unit>(observer => source.Subscribe(
                x =>
                {
                    try { onNext(x); }
                    catch (Exception e) { observer.OnError(e); }
                },
                observer.OnError,
                () => { observer.OnNext(Unit.Default); observer.OnCompleted(); }));
        }

        public static IObservable<Unit> ForEachAsync<T>(this IObservable<T> source, Action<T, int> onNext)
        {
            return Rx.Defer(() =>
            {
                var index = 0;
                return ForEachAsync(source, x => onNext(x, index++));
            });
        }

        // Completes every source, then gives each one's last value (default if it gave none) in order.
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            return Rx.Create<T[]>(observer =>
            {
                var values = new T[sources.Length];
                var remaining = sources.Length;
                if (remaining == 0)
                {
                    observer.OnNext(values);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var subscriptions = new CompositeDisposable();
                var failed = false;
                for (var i = 0; i < sources.Length && !failed; i++)
                {
                    var index = i;
                    subscriptions.Add(sources[i].Subscribe(
                        x => values[index] = x,
                        e => { failed = true; observer.OnError(e); },
                        () =>
                        {
                            if (--remaining > 0) return;
                            observer.OnNext(values);
                            observer.OnCompleted();
                        }));
                }
                return subscriptions;
            });
        }

        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources) => WhenAll(new List<IObservable<T>>(sources).ToArray());

        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) => Rx.Select(WhenAll<Unit>(sources), _ => Unit.Default);

        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources) => WhenAll(new List<IObservable<Unit>>(sources).ToArray());

        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) => Rx.Catch<T, Exception>(source, _ => Rx.Empty<T>());

        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> onError) where TException : Exception
        {
            return Rx.Catch<T, TException>(source, e =>
            {
                onError(e);
                return Rx.Empty<T>();
            });
        }

        public static IObservable<T> OnErrorRetry<T>(this IObservable<T> source) => Rx.Retry(source);

        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError) where TException : Exception
            => OnErrorRetry(source, onError, int.MaxValue, TimeSpan.Zero);

        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, TimeSpan delay) where TException : Exception
            => OnErrorRetry(source, onError, int.MaxValue, delay);

        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount) where TException : Exception
            => OnErrorRetry(source, onError, retryCount, TimeSpan.Zero);

        // Calls onError on each failure and subscribes again (after the delay) until retryCount
        // subscriptions have failed; then the last error goes on.
        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount, TimeSpan delay) where TException : Exception
        {
            return Rx.Defer(() =>
            {
                var failures = 0;
                IObservable<T> attempt = null;
                attempt = Rx.Catch<T, TException>(source, e =>
                {
                    onError(e);
                    if (++failures >= retryCount) return Rx.Throw<T>(e);
                    // Subscribes again right inside the error callback. UniRx's OnErrorRetry puts
                    // each new subscription on the current-thread scheduler instead.
                    var again = Rx.Defer(() => attempt);
                    return delay == TimeSpan.Zero ? again : Rx.DelaySubscription(again, delay, Scheduler.MainThread);
                });
                return attempt;
            });
        }

        // Lets each item through, then drops items until dueTime has passed on the loop's clock.
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Defer(() =>
            {
                DateTimeOffset? openAt = null;
                return Rx.Where(source, _ =>
                {
                    var now = Scheduler.MainThread.Now;
                    if (openAt.HasValue && now < openAt.Value) return false;
                    openAt = now + dueTime;
                    return true;
                });
            });
        }


        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);


        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe)
        {
            return Rx.Defer(() =>
            {
                onSubscribe();
                return source;
            });
        }

        // Calls the action when the subscriber disposes before the source has ended.
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel)
        {
            return Rx.Create<T>(observer =>
            {
                var ended = false;
                var subscription = source.Subscribe(
                    observer.OnNext,
                    e => { ended = true; observer.OnError(e); },
                    () => { ended = true; observer.OnCompleted(); });
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    subscription.Dispose();
                    if (!ended)
                    {
                        ended = true;
                        onCancel();
                    }
                });
            });
        }

        // Subscribes again after each completion, but stops when a pass gave no item.
        public static IObservable<T> RepeatSafe<T>(this IObservable<T> source)
        {
            return Rx.Defer(() =>
            {
                var gotItem = true;
                return Rx.While(() => gotItem, Rx.Defer(() =>
                {
                    gotItem = false;
                    return Rx.Do(source, _ => gotItem = true);
                }));
            });
        }

        public static IDisposable SubscribeWithState<T, S>(this IObservable<T> source, S state, Action<T, S> onNext)
            => source.Subscribe(x => onNext(x, state));

        public static IDisposable SubscribeWithState<T, S>(this IObservable<T> source, S state, Action<T, S> onNext, Action<Exception, S> onError)
            => source.Subscribe(x => onNext(x, state), e => onError(e, state));

        public static IDisposable SubscribeWithState<T, S>(this IObservable<T> source, S state, Action<T, S> onNext, Action<Exception, S> onError, Action<S> onCompleted)
            => source.Subscribe(x => onNext(x, state), e => onError(e, state), () => onCompleted(state));
    }
}
