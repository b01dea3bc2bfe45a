// Stand-in for UniRx.CancellationToken: a cancel flag read by coroutines, backed by a disposable.
using System;
using System.Reactive.Disposables;

namespace UniRx
{
    public struct CancellationToken
    {
        public static readonly CancellationToken Empty = new CancellationToken(null);
        public static readonly CancellationToken None = Empty;

        readonly ICancelable source;

        public CancellationToken(ICancelable source)
        {
            this.source = source;
        }

        public bool IsCancellationRequested => source != null && source.IsDisposed;

        public void ThrowIfCancellationRequested()
        {
            if (IsCancellationRequested) throw new OperationCanceledException();
        }
    }
}
