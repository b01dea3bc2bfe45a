// Stand-in for UniRx's small disposables: Disposable.Create/Empty, SerialDisposable, SingleAssignmentDisposable.
using System;
using System.Reactive.Disposables;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;

        public static IDisposable Create(Action dispose) => System.Reactive.Disposables.Disposable.Create(dispose);
    }

    // Holds one disposable at a time; setting a new one disposes the old one.
    public sealed class SerialDisposable : ICancelable
    {
        IDisposable current;

        public bool IsDisposed { get; private set; }

        public IDisposable Disposable
        {
            get => current;
            // The value is swapped here without the lock that UniRx's version takes.
            set
            {
                if (IsDisposed) { value?.Dispose(); return; }
                var old = current;
                current = value;
                old?.Dispose();
            }
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            var old = current;
            current = null;
            old?.Dispose();
        }
    }

    // Takes its disposable once, possibly after being disposed itself.
    public sealed class SingleAssignmentDisposable : ICancelable
    {
        IDisposable current;

        public bool IsDisposed { get; private set; }

        public IDisposable Disposable
        {
            get => current;
            set
            {
                // Once a value is set this throws even after Dispose, where UniRx disposes the
                // late value and returns.
                if (current != null) throw new InvalidOperationException("Disposable is already set");
                if (IsDisposed) { value?.Dispose(); return; }
                current = value;
            }
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            current?.Dispose();
        }
    }
}
