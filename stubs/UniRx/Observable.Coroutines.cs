// Stand-in for UniRx.Observable, part 4: the bridge between streams and engine coroutines, which
// run on the MainThreadDispatcher.
using System;
using System.Collections;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Runs the coroutine on subscription; gives one Unit when it ends (or one per yield if asked).
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
            => FromCoroutine<Unit>((observer, cancel) => Unitize(coroutine(), observer, cancel, publishEveryYield));

        public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine, bool publishEveryYield = false)
            => FromCoroutine<Unit>((observer, cancel) => Unitize(coroutine(cancel), observer, cancel, publishEveryYield));

        // The coroutine reports to the observer itself.
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
            => FromCoroutine<T>((observer, cancel) => coroutine(observer));

        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return Rx.Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                var routine = Guard(coroutine(observer, new CancellationToken(cancel)), observer, cancel);
                var running = MainThreadDispatcher.StartCoroutine(routine);
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    cancel.Dispose();
                    MainThreadDispatcher.StopCoroutine(running);
                });
            });
        }

        public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false)
            => FromCoroutine<Unit>((observer, cancel) => Unitize(coroutine, observer, cancel, publishEveryYield));

        // Steps the coroutine until it ends or is cancelled; its exceptions go to the observer.
        static IEnumerator Guard<T>(IEnumerator routine, IObserver<T> observer, ICancelable cancel)
        {
            while (!cancel.IsDisposed)
            {
                bool moved;
                try
                {
                    moved = routine.MoveNext();
                }
                catch (Exception e)
                {
                    if (!cancel.IsDisposed) observer.OnError(e);
                    yield break;
                }
                if (!moved) yield break;
                yield return routine.Current;
            }
        }

        static IEnumerator Unitize(IEnumerator routine, IObserver<Unit> observer, CancellationToken cancel, bool publishEveryYield)
        {
            while (!cancel.IsCancellationRequested && routine.MoveNext())
            {
                if (publishEveryYield) observer.OnNext(Unit.Default);
                yield return routine.Current;
            }
            if (cancel.IsCancellationRequested) yield break;
            if (!publishEveryYield) observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
            => new ObservableYieldInstruction<T>(source, true, CancellationToken.Empty);

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, CancellationToken cancel)
            => new ObservableYieldInstruction<T>(source, true, cancel);

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError)
            => new ObservableYieldInstruction<T>(source, throwOnError, CancellationToken.Empty);

        public static ObservableYieldInstruction<Unit> ToYieldInstruction(this IEnumerator coroutine)
            => ToYieldInstruction(ToObservable(coroutine));

        // Subscribes now; the returned coroutine ends when the stream does, after handing its last
        // value to onResult (or its error to onError; with no onError the error is thrown there,
        // where the engine logs it).
        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, CancellationToken cancel = default(CancellationToken))
            => StartAsCoroutine(source, null, null, cancel);

        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult, CancellationToken cancel = default(CancellationToken))
            => StartAsCoroutine(source, onResult, null, cancel);

        // The error handler alone; its exception type is taken from the handler's declared
        // parameter, so a handler written without a type still goes to onResult.
        public static Coroutine StartAsCoroutine<T, TException>(this IObservable<T> source, Action<TException> onError, CancellationToken cancel = default(CancellationToken))
            where TException : Exception
            => StartAsCoroutine(source, null, e => onError(e as TException ?? throw e), cancel);

        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult, Action<Exception> onError, CancellationToken cancel = default(CancellationToken))
        {
            var instruction = new ObservableYieldInstruction<T>(source, false, cancel);
            return MainThreadDispatcher.StartCoroutine(WaitFor(instruction, onResult, onError));
        }

        static IEnumerator WaitFor<T>(ObservableYieldInstruction<T> instruction, Action<T> onResult, Action<Exception> onError)
        {
            while (instruction.MoveNext()) yield return null;
            if (instruction.IsCanceled) yield break;
            if (instruction.HasError)
            {
                if (onError == null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(instruction.Error).Throw();
                onError(instruction.Error);
            }
            else if (instruction.HasResult)
            {
                onResult?.Invoke(instruction.Result);
            }
        }
    }
}
