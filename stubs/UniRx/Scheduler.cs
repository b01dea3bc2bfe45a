// Stand-in for UniRx.Scheduler: the main-thread schedulers, whose queues the engine loop runs at
// the start of every frame, on the engine's game clock (or its unscaled clock).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        public static readonly MainThreadScheduler MainThread = new MainThreadScheduler(false);
        public static readonly MainThreadScheduler MainThreadIgnoreTimeScale = new MainThreadScheduler(true);
    }

    public sealed class MainThreadScheduler : IScheduler
    {
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        // The clock is a float sum of frame steps; work due within this of a frame's time runs in it.
        static readonly TimeSpan Tolerance = TimeSpan.FromMilliseconds(1);

        readonly bool ignoreTimeScale;
        readonly List<Item> queue = new List<Item>();
        long nextId;
        int lastFrame;

        internal MainThreadScheduler(bool ignoreTimeScale)
        {
            this.ignoreTimeScale = ignoreTimeScale;
            EngineLoop.FrameStarted += Run;
        }

        public DateTimeOffset Now => Epoch + TimeSpan.FromSeconds(ignoreTimeScale ? Time.unscaledTime : Time.time);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
            => Schedule(state, Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            => Schedule(state, Now + (dueTime < TimeSpan.Zero ? TimeSpan.Zero : dueTime), action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var item = new Item(dueTime, nextId++, () => action(this, state));
            queue.Add(item);
            return item;
        }

        // Runs the work due by now that was queued before this frame's run began; work queued
        // while running waits for the next frame.
        void Run()
        {
            if (Time.frameCount < lastFrame) queue.Clear(); // the engine was reset
            lastFrame = Time.frameCount;
            var now = Now + Tolerance;
            var limit = nextId;
            while (true)
            {
                Item next = null;
                foreach (var item in queue)
                {
                    if (item.Id < limit && item.DueTime <= now && (next == null || item.DueTime < next.DueTime))
                        next = item;
                }
                if (next == null) break;
                queue.Remove(next);
                if (next.IsDisposed) continue;
                try
                {
                    next.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            queue.RemoveAll(i => i.IsDisposed);
        }

        sealed class Item : IDisposable
        {
            readonly Func<IDisposable> action;
            IDisposable result;

            public Item(DateTimeOffset dueTime, long id, Func<IDisposable> action)
            {
                DueTime = dueTime;
                Id = id;
                this.action = action;
            }

            public DateTimeOffset DueTime { get; }
            public long Id { get; }
            public bool IsDisposed { get; private set; }

            public void Invoke()
            {
                var r = action();
                if (IsDisposed) r?.Dispose();
                else result = r;
            }

            public void Dispose()
            {
                IsDisposed = true;
                result?.Dispose();
            }
        }
    }
}
