// Stand-in for UniRx.Observable, part 1: the Rx operators, each forwarded to System.Reactive
// (time-based ones on the engine loop's scheduler, never on thread-pool timers).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Factories

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Defer<T>(Func<IObservable<T>> factory) => Rx.Defer(factory);
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();
        public static IObservable<T> Empty<T>(T witness) => Rx.Empty<T>();
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error);
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source, CurrentThreadScheduler.Instance);

        // Runs the function on the loop's next frame (UniRx ran it on a worker; here all is one thread).
        public static IObservable<T> Start<T>(Func<T> function) => Rx.Start(function, Scheduler.MainThread);
        public static IObservable<Unit> Start(Action action) => Rx.Start(() => { action(); return Unit.Default; }, Scheduler.MainThread);

        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Scheduler.MainThread);
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Rx.Timer(dueTime, period, Scheduler.MainThread);
        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler) => Rx.Timer(dueTime, scheduler);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, Scheduler.MainThread);

        // Combining

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new IObservable<T>[seconds.Length + 1];
            all[0] = first;
            seconds.CopyTo(all, 1);
            return Rx.Merge(all);
        }

        public static IObservable<T> Concat<T>(params IObservable<T>[] sources) => Rx.Concat(sources);
        public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources) => Rx.Concat(sources);
        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new IObservable<T>[seconds.Length + 1];
            all[0] = first;
            seconds.CopyTo(all, 1);
            return Rx.Concat(all);
        }

        public static IObservable<R> CombineLatest<A, B, R>(this IObservable<A> left, IObservable<B> right, Func<A, B, R> selector) => Rx.CombineLatest(left, right, selector);
        public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources) => Rx.CombineLatest(sources);
        public static IObservable<R> Zip<A, B, R>(this IObservable<A> left, IObservable<B> right, Func<A, B, R> selector) => Rx.Zip(left, right, selector);
        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) => Rx.Zip(sources);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, params T[] values) => Rx.StartWith(source, values);

        // Projection and filtering

        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, int, R> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, int, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, IObservable<R> other) => Rx.SelectMany(source, other);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IEnumerable<R>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<R> SelectMany<T, C, R>(this IObservable<T> source, Func<T, IObservable<C>> selector, Func<T, C, R> resultSelector) => Rx.SelectMany(source, selector, resultSelector);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator) => Rx.Scan(source, accumulator);
        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source) => Rx.DefaultIfEmpty(source);
        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source, T defaultValue) => Rx.DefaultIfEmpty(source, defaultValue);
        public static IObservable<T[]> ToArray<T>(this IObservable<T> source) => Rx.ToArray(source);
        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source) => Rx.ToList(source);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeUntil<T, U>(this IObservable<T> source, IObservable<U> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);

        // UniRx's First/Last/Single are streams of one item, not blocking calls.
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.FirstOrDefaultAsync(source);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstOrDefaultAsync(source, predicate);
        public static IObservable<T> Last<T>(this IObservable<T> source) => Rx.LastAsync(source);
        public static IObservable<T> Last<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.LastAsync(source, predicate);
        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source) => Rx.LastOrDefaultAsync(source);
        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.LastOrDefaultAsync(source, predicate);

        // Side effects, errors, repetition, sharing

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => Rx.Do(source, onNext, onError);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => Rx.Do(source, onNext, onCompleted);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => Rx.Do(source, onNext, onError, onCompleted);
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> handler) where TException : Exception => Rx.Catch(source, handler);
        public static IObservable<T> Catch<T>(this IObservable<T> source, IObservable<T> second) => Rx.Catch(source, second);
        public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat(source);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static System.Reactive.Subjects.IConnectableObservable<T> Publish<T>(this IObservable<T> source) => Rx.Publish(source);
        public static System.Reactive.Subjects.IConnectableObservable<T> Publish<T>(this IObservable<T> source, T initialValue) => Rx.Publish(source, initialValue);
        public static IObservable<T> RefCount<T>(this System.Reactive.Subjects.IConnectableObservable<T> source) => Rx.RefCount(source);

        // Time, on the loop's scheduler

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, Scheduler.MainThread);
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Throttle(source, dueTime, Scheduler.MainThread);
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, Scheduler.MainThread);
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) => Rx.Sample(source, interval, Scheduler.MainThread);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan) => Rx.Buffer(source, timeSpan, Scheduler.MainThread);
    }
}
