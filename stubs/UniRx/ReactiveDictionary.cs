// Stand-in for UniRx.ReactiveDictionary<TKey, TValue>: a dictionary that reports additions,
// removals, replacements and count changes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public struct DictionaryAddEvent<TKey, TValue>
    {
        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }
        public TKey Key { get; }
        public TValue Value { get; }
    }

    public struct DictionaryRemoveEvent<TKey, TValue>
    {
        public DictionaryRemoveEvent(TKey key, TValue value) { Key = key; Value = value; }
        public TKey Key { get; }
        public TValue Value { get; }
    }

    public struct DictionaryReplaceEvent<TKey, TValue>
    {
        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue) { Key = key; OldValue = oldValue; NewValue = newValue; }
        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }
    }

    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDisposable
    {
        readonly Dictionary<TKey, TValue> inner;
        [NonSerialized] Subject<DictionaryAddEvent<TKey, TValue>> add;
        [NonSerialized] Subject<DictionaryRemoveEvent<TKey, TValue>> remove;
        [NonSerialized] Subject<DictionaryReplaceEvent<TKey, TValue>> replace;
        [NonSerialized] Subject<int> countChanged;

        public ReactiveDictionary()
        {
            inner = new Dictionary<TKey, TValue>();
        }

        public ReactiveDictionary(Dictionary<TKey, TValue> source)
        {
            inner = source;
        }

        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                if (inner.TryGetValue(key, out var old))
                {
                    inner[key] = value;
                    replace?.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, old, value));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public int Count => inner.Count;
        public ICollection<TKey> Keys => inner.Keys;
        public ICollection<TValue> Values => inner.Values;
        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            inner.Add(key, value);
            add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
            countChanged?.OnNext(Count);
        }

        public bool Remove(TKey key)
        {
            if (!inner.TryGetValue(key, out var old)) return false;
            inner.Remove(key);
            remove?.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, old));
            countChanged?.OnNext(Count);
            return true;
        }

        /// <summary>
        /// Sends no reset event, and the class has no ObserveReset. UniRx's Clear also reports on a
        /// reset stream before the count change.
        /// </summary>
        public void Clear()
        {
            var before = Count;
            inner.Clear();
            if (before > 0) countChanged?.OnNext(Count);
        }

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => inner.GetEnumerator();

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item);
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).CopyTo(array, index);
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && Remove(item.Key);
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => inner.GetEnumerator();

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => add ?? (add = new Subject<DictionaryAddEvent<TKey, TValue>>());
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => remove ?? (remove = new Subject<DictionaryRemoveEvent<TKey, TValue>>());
        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => replace ?? (replace = new Subject<DictionaryReplaceEvent<TKey, TValue>>());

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
        }
    }

    public static class ReactiveDictionaryExtensions
    {
        public static ReactiveDictionary<TKey, TValue> ToReactiveDictionary<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
            => new ReactiveDictionary<TKey, TValue>(dictionary);
    }
}
