// Stand-in for UniRx.ObservableYieldInstruction<T>: subscribes at once and, yielded from a
// coroutine, keeps it waiting until the stream ends; then holds the last value or the error.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public class ObservableYieldInstruction<T> : IEnumerator<T>
    {
        readonly bool reThrowOnError;
        readonly CancellationToken cancel;
        readonly IDisposable subscription;
        T result;
        bool moveNextDone;

        public ObservableYieldInstruction(IObservable<T> source, bool reThrowOnError, CancellationToken cancel)
        {
            this.reThrowOnError = reThrowOnError;
            this.cancel = cancel;
            subscription = source.Subscribe(
                x => { HasResult = true; result = x; },
                e => { Error = e; IsDone = true; },
                () => IsDone = true);
        }

        public bool HasError => Error != null;
        public bool HasResult { get; private set; }
        public bool IsCanceled { get; private set; }
        public bool IsDone { get; private set; }
        public Exception Error { get; private set; }

        public T Result
        {
            get
            {
                if (HasError) throw Error;
                return result;
            }
        }

        T IEnumerator<T>.Current => result;
        object IEnumerator.Current => null;

        // True while the stream runs (the coroutine waits a frame); rethrows the error if asked to.
        public bool MoveNext()
        {
            if (!IsDone && cancel.IsCancellationRequested)
            {
                IsCanceled = true;
                IsDone = true;
                subscription.Dispose();
            }
            if (!IsDone) return true;
            if (!moveNextDone)
            {
                moveNextDone = true;
                if (HasError && reThrowOnError) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(Error).Throw();
            }
            return false;
        }

        public void Reset() => throw new NotSupportedException();

        public void Dispose() => subscription.Dispose();
    }
}
