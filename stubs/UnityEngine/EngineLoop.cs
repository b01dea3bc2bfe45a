// Stand-in engine internals, host-facing: the frame loop. Each frame advances the clock by 1/30 s
// (scaled by Time.timeScale for game time) and runs, in order: posted actions, FrameStarted,
// WaitForFixedUpdate coroutines, Start, Update, resumed coroutines and Invokes, LateUpdate, LateFrame,
// WaitForEndOfFrame coroutines, due destructions, FrameEnded. Paced runs keep to the real clock;
// unpaced runs (tests) run frames back to back, except while outside work (a network request) is in
// flight, when they keep to the real clock too so that game time does not race ahead of it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameSeconds = 1f / 30f;

        static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        static double _nextFrameAt;
        static int _outsideWork;
        static bool _quitSent;
        static int _loopThread = -1;

        // Subscribers run every frame before the scripts' Update (UniRx's main-thread scheduler, tweens).
        public static event Action FrameStarted;
        // Subscribers run every frame after the scripts' LateUpdate.
        public static event Action LateFrame;
        // Subscribers run at the very end of every frame, after destructions.
        public static event Action FrameEnded;

        // True: frames keep to the real clock (interactive). False: frames run back to back (tests).
        public static bool Paced { get; set; } = true;

        public static bool QuitRequested { get; private set; }

        public static int OutsideWorkCount => Volatile.Read(ref _outsideWork);

        // True on the thread that runs the frames (or before any frame has run).
        public static bool OnLoopThread => _loopThread < 0 || _loopThread == Environment.CurrentManagedThreadId;

        // Runs the action on the loop's thread at the start of the next frame; callable from any thread.
        public static void Post(Action action) => _posted.Enqueue(action);

        // Marks outside work (e.g. an HTTP request) in flight; call EndOutsideWork from any thread when done.
        public static void BeginOutsideWork() => Interlocked.Increment(ref _outsideWork);
        public static void EndOutsideWork() => Interlocked.Decrement(ref _outsideWork);

        public static void RequestQuit() => QuitRequested = true;

        public static void RunFrame()
        {
            _loopThread = Environment.CurrentManagedThreadId;
            Pace();
            Time.Advance(FrameSeconds);
            Input.BeginFrame();
            for (int n = _posted.Count; n > 0 && _posted.TryDequeue(out var action); n--) Guard(action);
            Raise(FrameStarted);
            Coroutines.Run(Coroutine.Wait.FixedUpdate);
            EngineWorld.RunStarts();
            EngineWorld.RunUpdates("Update");
            Coroutines.Run(Coroutine.Wait.NextFrame);
            Invokes.Run();
            EngineWorld.RunUpdates("LateUpdate");
            Raise(LateFrame);
            Coroutines.Run(Coroutine.Wait.EndOfFrame);
            EngineWorld.RunDestroys();
            Input.EndFrame();
            Raise(FrameEnded);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) RunFrame();
        }

        // Runs frames for that many seconds of unscaled game time.
        public static void RunFor(float seconds) => RunFrames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameSeconds)));

        // Runs frames until the condition holds (checked before each frame) or the timeout (unscaled
        // game seconds) passes; answers whether the condition held.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            float end = Time.unscaledTime + timeoutSeconds;
            while (!QuitRequested)
            {
                if (condition()) return true;
                if (Time.unscaledTime >= end) return false;
                RunFrame();
            }
            return condition();
        }

        // Runs about a second of frames, then on while outside work is in flight (up to the timeout).
        public static void Settle(float seconds = 1f, float timeoutSeconds = 30f)
        {
            RunFor(seconds);
            float end = Time.unscaledTime + timeoutSeconds;
            while (!QuitRequested && Time.unscaledTime < end && (OutsideWorkCount > 0 || !_posted.IsEmpty))
            {
                RunUntil(() => OutsideWorkCount == 0 && _posted.IsEmpty, end - Time.unscaledTime);
                RunFor(0.5f);
            }
        }

        // Sends OnApplicationQuit to the scripts once and saves PlayerPrefs.
        public static void Shutdown()
        {
            if (_quitSent) return;
            _quitSent = true;
            EngineWorld.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // Sends OnApplicationPause(paused) to the scripts, as the device does when the app goes to the background.
        public static void SendApplicationPause(bool paused) => EngineWorld.Broadcast("OnApplicationPause", paused);

        // The app in the background for that many seconds, as on the device: OnApplicationPause(true),
        // no frames while the real-time clock (Time.realtimeSinceStartup) moves on by that time, then
        // OnApplicationPause(false).
        public static void PauseFor(float seconds)
        {
            SendApplicationPause(true);
            Time.realtimeSinceStartup += seconds;
            SendApplicationPause(false);
        }

        // Destroys every object and clears the clock, timers and queues (for tests starting over in one process).
        public static void Reset()
        {
            EngineWorld.Reset();
            Coroutines.Reset();
            Invokes.Reset();
            while (_posted.TryDequeue(out _)) { }
            Time.Reset();
            Input.Reset();
            PhotonNetwork.Reset();
            QuitRequested = false;
            _quitSent = false;
        }

        static void Pace()
        {
            double now = _clock.Elapsed.TotalSeconds;
            if (!Paced && OutsideWorkCount == 0)
            {
                _nextFrameAt = now;
                return;
            }
            if (_nextFrameAt > now) Thread.Sleep(TimeSpan.FromSeconds(_nextFrameAt - now));
            _nextFrameAt = Math.Max(_nextFrameAt, now) + FrameSeconds;
        }

        static void Raise(Action handlers)
        {
            if (handlers == null) return;
            foreach (Action h in handlers.GetInvocationList()) Guard(h);
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
