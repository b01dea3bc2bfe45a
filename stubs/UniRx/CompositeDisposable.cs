// Stand-in for UniRx.CompositeDisposable: a bag of disposables disposed together.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace UniRx
{
    /// <summary>
    /// No lock guards the list here, unlike UniRx's version, which takes one in each of these
    /// members.
    /// </summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
    {
        readonly List<IDisposable> items = new List<IDisposable>();

        public CompositeDisposable() { }

        public CompositeDisposable(params IDisposable[] disposables)
        {
            items.AddRange(disposables);
        }

        public CompositeDisposable(IEnumerable<IDisposable> disposables)
        {
            items.AddRange(disposables);
        }

        public bool IsDisposed { get; private set; }
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (IsDisposed) item.Dispose();
            else items.Add(item);
        }

        /// <summary>
        /// A null item gives false here, while UniRx's Remove throws ArgumentNullException.
        /// </summary>
        public bool Remove(IDisposable item)
        {
            if (IsDisposed || !items.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        // Disposes the items but stays usable, unlike Dispose.
        public void Clear()
        {
            var old = items.ToArray();
            items.Clear();
            foreach (var d in old) d.Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) => items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => new List<IDisposable>(items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
