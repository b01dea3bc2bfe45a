// Stand-in engine internals: the coroutine runner. A coroutine runs to its first yield at once, then
// resumes by what it yielded: null (next frame, after Update), WaitForSeconds (scaled time),
// WaitForEndOfFrame, WaitForFixedUpdate, a Coroutine (when it ends; at once if it has), an AsyncOperation (when done),
// or a nested IEnumerator (run in place; CustomYieldInstruction is one).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            _running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c);
                    return;
                }
                if (c.finished) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) Finish(c);
                    continue;
                }
                var yielded = top.Current;
                c.yieldFrame = Time.frameCount;
                switch (yielded)
                {
                    case WaitForSeconds w:
                        c.wait = Coroutine.Wait.Seconds;
                        c.resumeAt = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    // This wait ends in the single fixed-update phase the stub runs each frame,
                    // unlike Unity, where FixedUpdate keeps its own rate and may run zero or
                    // several times in a frame.
                    case WaitForFixedUpdate _:
                        c.wait = Coroutine.Wait.FixedUpdate;
                        return;
                    case Coroutine other when !other.finished:
                        c.wait = Coroutine.Wait.Coroutine;
                        c.target = other;
                        other.waiters.Add(c);
                        return;
                    case Coroutine _:
                        continue;
                    case AsyncOperation op:
                        c.wait = Coroutine.Wait.Async;
                        c.operation = op;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        c.wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.finished) return;
            c.finished = true;
            _running.Remove(c);
            foreach (var w in c.waiters.ToArray())
                if (!w.finished && w.wait == Coroutine.Wait.Coroutine && w.target == c)
                {
                    w.target = null;
                    w.wait = Coroutine.Wait.NextFrame;
                    Advance(w);
                }
        }

        // Resumes the coroutines whose wait ended, for the frame phase given.
        internal static void Run(Coroutine.Wait phase)
        {
            foreach (var c in _running.ToArray())
            {
                if (c.finished || c.yieldFrame >= Time.frameCount && phase != Coroutine.Wait.EndOfFrame) continue;
                bool ready = phase switch
                {
                    Coroutine.Wait.FixedUpdate => c.wait == Coroutine.Wait.FixedUpdate,
                    Coroutine.Wait.EndOfFrame => c.wait == Coroutine.Wait.EndOfFrame,
                    _ => c.wait == Coroutine.Wait.NextFrame
                         || c.wait == Coroutine.Wait.Seconds && Time.time >= c.resumeAt
                         || c.wait == Coroutine.Wait.Async && c.operation.isDone
                };
                if (ready) Advance(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in _running.Where(c => c.owner == (object)owner && c.routine == routine).ToArray()) Finish(c);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.owner == (object)owner) Finish(coroutine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var c in _running.Where(c => c.owner == (object)owner && c.methodName == methodName).ToArray()) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in _running.Where(c => c.owner == (object)owner).ToArray()) Finish(c);
        }

        internal static void Reset() => _running.Clear();
    }
}
