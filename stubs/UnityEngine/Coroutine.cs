// Stand-in for the engine's UnityEngine.Coroutine: the handle StartCoroutine returns; yielding it
// waits until that coroutine ends. It also holds the runner's state for that coroutine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, FixedUpdate, Coroutine, Async }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool finished;
        internal Wait wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal Coroutine target;
        internal AsyncOperation operation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }
    }
}
