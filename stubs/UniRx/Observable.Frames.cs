// Stand-in for UniRx.Observable, part 3: sources and operators counted in engine frames.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Gives 0, 1, 2, ... once a frame, from the next frame on.
        public static IObservable<long> EveryUpdate() => EveryFrame(FrameCountType.Update);

        /// <summary>
        /// Same source as EveryUpdate here, while UniRx counts this in the dispatcher object's own
        /// Update, among the scripts' updates.
        /// </summary>
        public static IObservable<long> EveryGameObjectUpdate() => EveryFrame(FrameCountType.Update);

        /// <summary>
        /// Counts on the engine loop's late-frame event, while UniRx waits for WaitForEndOfFrame,
        /// which comes after rendering.
        /// </summary>
        public static IObservable<long> EveryEndOfFrame() => EveryFrame(FrameCountType.EndOfFrame);

        static IObservable<long> EveryFrame(FrameCountType type)
        {
            return Rx.Create<long>(observer =>
            {
                var count = 0L;
                return FrameEvents.Every(type, () => observer.OnNext(count++));
            });
        }

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
            => DelayFrame(Rx.Return(Unit.Default), 1, frameCountType);

        // Gives 0 after dueTimeFrameCount frames.
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
            => DelayFrame(Rx.Return(0L), dueTimeFrameCount, frameCountType);

        // Gives 0, 1, 2, ... every intervalFrameCount frames.
        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Create<long>(observer =>
            {
                var frames = 0;
                var count = 0L;
                return FrameEvents.Every(frameCountType, () =>
                {
                    if (++frames < intervalFrameCount) return;
                    frames = 0;
                    observer.OnNext(count++);
                });
            });
        }

        // Passes each item and the completion on frameCount frames after they came; errors at once.
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            if (frameCount < 0) throw new ArgumentOutOfRangeException(nameof(frameCount));
            if (frameCount == 0) return source;
            return Rx.Create<T>(observer =>
            {
                var ticks = 0L;
                var pending = new Queue<(long at, Action send)>();
                var frames = FrameEvents.Every(frameCountType, () =>
                {
                    ticks++;
                    while (pending.Count > 0 && pending.Peek().at <= ticks) pending.Dequeue().send();
                });
                var subscription = source.Subscribe(
                    x => pending.Enqueue((ticks + frameCount, () => observer.OnNext(x))),
                    observer.OnError,
                    () => pending.Enqueue((ticks + frameCount, observer.OnCompleted)));
                return new CompositeDisposable(frames, subscription);
            });
        }

        // Gives the selected value at once, then again whenever it differs at a frame; ends when the
        // watched engine object is destroyed.
        public static IObservable<P> ObserveEveryValueChanged<S, P>(this S source, Func<S, P> propertySelector, FrameCountType frameCountType = FrameCountType.Update)
            where S : class
        {
            return Rx.Create<P>(observer =>
            {
                var comparer = EqualityComparer<P>.Default;
                P last;
                try { last = propertySelector(source); }
                catch (Exception e) { observer.OnError(e); return Disposable.Empty; }
                observer.OnNext(last);
                return FrameEvents.Every(frameCountType, () =>
                {
                    // A plain C# source is held strongly here and never ends the stream, where
                    // UniRx watches it through a weak reference and completes once it is
                    // collected.
                    if (source is UnityEngine.Object o && o == null)
                    {
                        observer.OnCompleted();
                        return;
                    }
                    P current;
                    try { current = propertySelector(source); }
                    catch (Exception e) { observer.OnError(e); return; }
                    if (comparer.Equals(last, current)) return;
                    last = current;
                    observer.OnNext(current);
                });
            });
        }
    }
}
