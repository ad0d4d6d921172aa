/*
 * Wraps an IReactiveList and passes every member straight through to it, except the item-level
 * notifications: ItemChanged and ItemChanging never emit here. Code holding the wrapper still sees
 * adds, removes, moves, resets, count changes and property notifications of the inner list, but
 * not changes inside individual items. All state lives in the inner list, so edits made through
 * the wrapper and edits made directly on the inner list are the same edits.
 */
namespace Syrora.SoundStudio.Data.Utils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Reactive;
    using System.Reactive.Linq;
    using ReactiveUI;
    using Splat;

    internal class ReactiveListItemChangedBlocker<T> : IReactiveList<T>
    {
        /// <summary>
        /// The wrapped list; every read and write goes to it, and the wrapper keeps no copy or
        /// cache.
        /// </summary>
        private readonly IReactiveList<T> inner;

        public ReactiveListItemChangedBlocker(IReactiveList<T> inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Handlers are attached to the inner list's event itself, so they fire for changes made
        /// through any reference to that list.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { this.inner.CollectionChanged += value; }
            remove { this.inner.CollectionChanged -= value; }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanging
        {
            add { this.inner.CollectionChanging += value; }
            remove { this.inner.CollectionChanging -= value; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.inner.PropertyChanged += value; }
            remove { this.inner.PropertyChanged -= value; }
        }

        public event ReactiveUI.PropertyChangingEventHandler PropertyChanging
        {
            add { this.inner.PropertyChanging += value; }
            remove { this.inner.PropertyChanging -= value; }
        }

        public IObservable<T> BeforeItemsAdded
            => this.inner.BeforeItemsAdded;

        public IObservable<IMoveInfo<T>> BeforeItemsMoved
            => this.inner.BeforeItemsMoved;

        public IObservable<T> BeforeItemsRemoved
            => this.inner.BeforeItemsRemoved;

        public IObservable<NotifyCollectionChangedEventArgs> Changed => this.inner.Changed;

        /// <summary>
        /// Setting this changes the inner list, so enabling tracking here turns on item tracking
        /// for the inner list's own ItemChanged subscribers, even though this wrapper still reports
        /// none.
        /// </summary>
        public bool ChangeTrackingEnabled
        {
            get { return this.inner.ChangeTrackingEnabled; }
            set { this.inner.ChangeTrackingEnabled = value; }
        }

        public IObservable<NotifyCollectionChangedEventArgs> Changing => this.inner.Changing;

        /// <summary>
        /// The casts select the ICollection&lt;T&gt; and IList&lt;T&gt; members, since
        /// IReactiveList exposes both generic and non-generic versions of Count, IsReadOnly, Clear,
        /// RemoveAt and the indexer, and a plain call would be ambiguous.
        /// </summary>
        public int Count
            => ((ICollection<T>)this.inner).Count;

        public IObservable<int> CountChanged
            => this.inner.CountChanged;

        public IObservable<int> CountChanging
            => this.inner.CountChanging;

        public bool IsEmpty
            => this.inner.IsEmpty;

        public IObservable<bool> IsEmptyChanged
            => this.inner.IsEmptyChanged;

        public bool IsFixedSize
            => this.inner.IsFixedSize;

        public bool IsReadOnly
            => ((ICollection<T>)this.inner).IsReadOnly;

        public bool IsSynchronized
            => this.inner.IsSynchronized;

        /// <summary>
        /// Observable.Never emits nothing and never completes, so the inner list's item
        /// notifications are cut off here regardless of ChangeTrackingEnabled.
        /// </summary>
        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged
            => Observable.Never<IReactivePropertyChangedEventArgs<T>>();

        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanging
            => Observable.Never<IReactivePropertyChangedEventArgs<T>>();

        public IObservable<T> ItemsAdded
            => this.inner.ItemsAdded;

        public IObservable<IMoveInfo<T>> ItemsMoved
            => this.inner.ItemsMoved;

        public IObservable<T> ItemsRemoved
            => this.inner.ItemsRemoved;

        public IObservable<Unit> ShouldReset
            => this.inner.ShouldReset;

        public object SyncRoot
            => this.inner.SyncRoot;

        /// <summary>
        /// The public indexer is read-only; writing an element requires going through the IList or
        /// IList&lt;T&gt; view.
        /// </summary>
        public T this[int index]
            => ((IList<T>)this.inner)[index];

        object IList.this[int index]
        {
            get { return ((IList<T>)this.inner)[index]; }
            // The cast throws InvalidCastException when value is not a T.
            set { ((IList<T>)this.inner)[index] = (T)value; }
        }

        T IList<T>.this[int index]
        {
            get { return ((IList<T>)this.inner)[index]; }
            set { ((IList<T>)this.inner)[index] = value; }
        }

        public void Add(T item)
            => this.inner.Add(item);

        /// <summary>
        /// The non-generic add forwards the object untyped, leaving the inner list to decide how to
        /// handle a mismatched type.
        /// </summary>
        public int Add(object value)
            => this.inner.Add(value);

        public void AddRange(IEnumerable<T> collection)
            => this.inner.AddRange(collection);

        public void Clear()
            => ((ICollection<T>)this.inner).Clear();

        public bool Contains(object value)
            => this.inner.Contains(value);

        public bool Contains(T item)
            => this.inner.Contains(item);

        public void CopyTo(Array array, int index)
            => this.inner.CopyTo(array, index);

        public void CopyTo(T[] array, int arrayIndex)
            => this.inner.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator()
            => this.inner.GetEnumerator();

        public int IndexOf(object value)
            => this.inner.IndexOf(value);

        public int IndexOf(T item)
            => this.inner.IndexOf(item);

        public void Insert(int index, object value)
            => this.inner.Insert(index, value);

        public void Insert(int index, T item)
            => this.inner.Insert(index, item);

        public void InsertRange(int index, IEnumerable<T> collection)
            => this.inner.InsertRange(index, collection);

        public void RaisePropertyChanged(PropertyChangedEventArgs args)
            => this.inner.RaisePropertyChanged(args);

        public void RaisePropertyChanging(ReactiveUI.PropertyChangingEventArgs args)
            => this.inner.RaisePropertyChanging(args);

        public void Remove(object value)
            => this.inner.Remove(value);

        public bool Remove(T item)
            => this.inner.Remove(item);

        public void RemoveAll(IEnumerable<T> items)
            => this.inner.RemoveAll(items);

        public void RemoveAt(int index)
            => ((IList<T>)this.inner).RemoveAt(index);

        public void RemoveRange(int index, int count)
            => this.inner.RemoveRange(index, count);

        public void Reset()
            => this.inner.Reset();

        public void Sort(Comparison<T> comparison)
            => this.inner.Sort(comparison);

        public void Sort(IComparer<T> comparer = null)
            => this.inner.Sort(comparer);

        public void Sort(int index, int count, IComparer<T> comparer)
            => this.inner.Sort(index, count, comparer);

        /// <summary>
        /// Returns the inner list's token, so disposing it ends suppression on the inner list for
        /// all its observers.
        /// </summary>
        public IDisposable SuppressChangeNotifications()
            => this.inner.SuppressChangeNotifications();

        /// <summary>
        /// Both enumerators come from the inner list, so modifying the list during enumeration
        /// behaves exactly as it does on the inner list.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
            => this.inner.GetEnumerator();
    }
}
