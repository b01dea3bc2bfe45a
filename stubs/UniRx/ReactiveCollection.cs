// Stand-in for UniRx.ReactiveCollection<T>: a list that reports additions, removals and count changes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
        public int Index { get; }
        public T Value { get; }
    }

    public struct CollectionRemoveEvent<T>
    {
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
        public int Index { get; }
        public T Value { get; }
    }

    public struct CollectionReplaceEvent<T>
    {
        public CollectionReplaceEvent(int index, T oldValue, T newValue) { Index = index; OldValue = oldValue; NewValue = newValue; }
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        [NonSerialized] Subject<CollectionAddEvent<T>> add;
        [NonSerialized] Subject<CollectionRemoveEvent<T>> remove;
        [NonSerialized] Subject<CollectionReplaceEvent<T>> replace;
        [NonSerialized] Subject<int> countChanged;
        [NonSerialized] Subject<Unit> reset;

        public ReactiveCollection() { }

        public ReactiveCollection(IEnumerable<T> items)
        {
            foreach (var item in items) Items.Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            add?.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            remove?.OnNext(new CollectionRemoveEvent<T>(index, old));
            countChanged?.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            replace?.OnNext(new CollectionReplaceEvent<T>(index, old, item));
        }

        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            reset?.OnNext(Unit.Default);
            if (before > 0) countChanged?.OnNext(Count);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => add ?? (add = new Subject<CollectionAddEvent<T>>());
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => remove ?? (remove = new Subject<CollectionRemoveEvent<T>>());
        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() => replace ?? (replace = new Subject<CollectionReplaceEvent<T>>());
        public IObservable<Unit> ObserveReset() => reset ?? (reset = new Subject<Unit>());

        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            if (countChanged == null) countChanged = new Subject<int>();
            return notifyCurrentCount ? Observable.Defer(() => Observable.StartWith(countChanged, Count)) : countChanged;
        }

        public void Dispose()
        {
            add?.OnCompleted();
            remove?.OnCompleted();
            replace?.OnCompleted();
            countChanged?.OnCompleted();
            reset?.OnCompleted();
        }
    }
}
