// Stand-in for the engine's UnityEngine.AsyncOperation: a loading step a coroutine can yield on.
// Stand-ins that load something set isDone/progress (internal setters) when their work ends.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool _isDone;

        public bool isDone
        {
            get => _isDone;
            internal set
            {
                if (_isDone == value) return;
                _isDone = value;
                if (value)
                {
                    progress = 1f;
                    completed?.Invoke(this);
                }
            }
        }

        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
