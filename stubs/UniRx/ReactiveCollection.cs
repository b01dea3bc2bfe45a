// Stand-in for UniRx.ReactiveCollection<T>: a list that reports its count changes.
using System;
using System.Collections.ObjectModel;

namespace UniRx
{
    /// <summary>
    /// Reports only count changes, and a set through the indexer reports nothing. UniRx's class
    /// also has add, remove, move, replace and reset streams.
    /// </summary>
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        [NonSerialized] Subject<int> countChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            countChanged?.OnNext(Count);
        }

        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            if (before > 0) countChanged?.OnNext(Count);
        }

        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            if (countChanged == null) countChanged = new Subject<int>();
            return notifyCurrentCount ? Observable.Defer(() => Observable.StartWith(countChanged, Count)) : countChanged;
        }

        public void Dispose()
        {
            countChanged?.OnCompleted();
        }
    }
}
