// Stand-in for UniRx's subjects: UniRx-named wrappers over System.Reactive's subjects.
using System;
using Rx = System.Reactive.Subjects;

namespace UniRx
{
    public interface ISubject<TSource, TResult> : IObserver<TSource>, IObservable<TResult> { }

    public interface ISubject<T> : ISubject<T, T> { }

    public abstract class SubjectAdapter<T> : ISubject<T>, IDisposable
    {
        readonly Rx.SubjectBase<T> inner;

        protected SubjectAdapter(Rx.SubjectBase<T> inner)
        {
            this.inner = inner;
        }

        public bool HasObservers => inner.HasObservers;
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    public sealed class Subject<T> : SubjectAdapter<T>
    {
        public Subject() : base(new Rx.Subject<T>()) { }
    }

    // Keeps the last value and hands it to everyone once completed, late subscribers included.
    public sealed class AsyncSubject<T> : SubjectAdapter<T>
    {
        /// <summary>
        /// Reading Value before the subject completes blocks here, because System.Reactive's
        /// GetResult waits for completion, whereas UniRx's AsyncSubject throws at once.
        /// </summary>
        readonly Rx.AsyncSubject<T> subject;

        public AsyncSubject() : this(new Rx.AsyncSubject<T>()) { }

        AsyncSubject(Rx.AsyncSubject<T> subject) : base(subject)
        {
            this.subject = subject;
        }

        public bool IsCompleted => subject.IsCompleted;
        public T Value => subject.GetResult();
    }

    public sealed class BehaviorSubject<T> : SubjectAdapter<T>
    {
        readonly Rx.BehaviorSubject<T> subject;

        public BehaviorSubject(T value) : this(new Rx.BehaviorSubject<T>(value)) { }

        BehaviorSubject(Rx.BehaviorSubject<T> subject) : base(subject)
        {
            this.subject = subject;
        }

        public T Value => subject.Value;
    }

    public sealed class ReplaySubject<T> : SubjectAdapter<T>
    {
        public ReplaySubject() : base(new Rx.ReplaySubject<T>()) { }
        public ReplaySubject(int bufferSize) : base(new Rx.ReplaySubject<T>(bufferSize)) { }
    }
}
