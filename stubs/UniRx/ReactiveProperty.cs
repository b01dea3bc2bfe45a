// Stand-in for UniRx's ReactiveProperty family: a value that pushes itself to subscribers on
// subscription and whenever it changes.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        [UnityEngine.SerializeField] T value;
        [NonSerialized] bool hasValue;
        [NonSerialized] bool isDisposed;
        [NonSerialized] Subject<T> publisher;
        [NonSerialized] IDisposable sourceConnection;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
            hasValue = true;
        }

        // Follows the source (keeping its last value when it ends); no value until the source gives one.
        public ReactiveProperty(IObservable<T> source)
        {
            sourceConnection = source.Subscribe(SetValue, e => publisher?.OnError(e));
        }

        public ReactiveProperty(IObservable<T> source, T initialValue) : this(initialValue)
        {
            sourceConnection = source.Subscribe(SetValue, e => publisher?.OnError(e));
        }

        public bool HasValue => hasValue;

        public T Value
        {
            get => value;
            set => SetValue(value);
        }

        void SetValue(T newValue)
        {
            if (hasValue && EqualityComparer<T>.Default.Equals(value, newValue)) return;
            SetValueAndForceNotify(newValue);
        }

        public void SetValueAndForceNotify(T newValue)
        {
            value = newValue;
            hasValue = true;
            if (!isDisposed) publisher?.OnNext(newValue);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isDisposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            if (publisher == null) publisher = new Subject<T>();
            var subscription = publisher.Subscribe(observer);
            if (hasValue) observer.OnNext(value);
            return subscription;
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            sourceConnection?.Dispose();
            var p = publisher;
            publisher = null;
            p?.OnCompleted();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    // A property that only follows its source.
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        readonly ReactiveProperty<T> inner;

        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            inner = new ReactiveProperty<T>(source);
        }

        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue)
        {
            inner = new ReactiveProperty<T>(source, initialValue);
        }

        public T Value => inner.Value;
        public bool HasValue => inner.HasValue;
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
        public override string ToString() => inner.ToString();
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    public static class ReactivePropertyExtensions
    {
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) => new ReactiveProperty<T>(source);

        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source, T initialValue) => new ReactiveProperty<T>(source, initialValue);

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue) => new ReadOnlyReactiveProperty<T>(source, initialValue);
    }
}
