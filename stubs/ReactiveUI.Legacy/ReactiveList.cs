// Stand-in for the ReactiveUI 6 ReactiveList<T>, which ReactiveUI 20 no longer has.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    /// <summary>
    /// A list that reports its changes as observables and as collection events.
    /// </summary>
    public class ReactiveList<T> : IReactiveList<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly Dictionary<object, IDisposable> itemSubscriptions = new Dictionary<object, IDisposable>();
        private readonly Subject<T> beforeItemsAdded = new Subject<T>();
        private readonly Subject<IMoveInfo<T>> beforeItemsMoved = new Subject<IMoveInfo<T>>();
        private readonly Subject<T> beforeItemsRemoved = new Subject<T>();
        private readonly Subject<NotifyCollectionChangedEventArgs> changed = new Subject<NotifyCollectionChangedEventArgs>();
        private readonly Subject<NotifyCollectionChangedEventArgs> changing = new Subject<NotifyCollectionChangedEventArgs>();
        private readonly Subject<IReactivePropertyChangedEventArgs<T>> itemChanged = new Subject<IReactivePropertyChangedEventArgs<T>>();
        /// <summary>
        /// Nothing here ever pushes to this subject, so ItemChanging stays silent even with change
        /// tracking on, whereas ReactiveUI 6 feeds it for tracked items that report property
        /// changing.
        /// </summary>
        private readonly Subject<IReactivePropertyChangedEventArgs<T>> itemChanging = new Subject<IReactivePropertyChangedEventArgs<T>>();
        private readonly Subject<T> itemsAdded = new Subject<T>();
        private readonly Subject<IMoveInfo<T>> itemsMoved = new Subject<IMoveInfo<T>>();
        private readonly Subject<T> itemsRemoved = new Subject<T>();
        private readonly Subject<Unit> shouldReset = new Subject<Unit>();
        private bool changeTrackingEnabled;
        private int suppressionCount;

        public ReactiveList()
        {
        }

        public ReactiveList(IEnumerable<T> initialContents)
        {
            if (initialContents != null)
            {
                items.AddRange(initialContents);
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public IObservable<T> BeforeItemsAdded => beforeItemsAdded;

        public IObservable<IMoveInfo<T>> BeforeItemsMoved => beforeItemsMoved;

        public IObservable<T> BeforeItemsRemoved => beforeItemsRemoved;

        public IObservable<NotifyCollectionChangedEventArgs> Changed => changed;

        public IObservable<NotifyCollectionChangedEventArgs> Changing => changing;

        public IObservable<int> CountChanged => changed.Select(_ => Count).DistinctUntilChanged();

        public IObservable<int> CountChanging => changing.Select(_ => Count);

        public IObservable<bool> IsEmptyChanged => changed.Select(_ => IsEmpty).DistinctUntilChanged();

        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => itemChanged;

        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanging => itemChanging;

        public IObservable<T> ItemsAdded => itemsAdded;

        public IObservable<IMoveInfo<T>> ItemsMoved => itemsMoved;

        public IObservable<T> ItemsRemoved => itemsRemoved;

        public IObservable<Unit> ShouldReset => shouldReset;

        public bool ChangeTrackingEnabled
        {
            get { return changeTrackingEnabled; }
            set
            {
                if (changeTrackingEnabled == value)
                {
                    return;
                }

                changeTrackingEnabled = value;
                if (value)
                {
                    items.ForEach(Track);
                }
                else
                {
                    foreach (var subscription in itemSubscriptions.Values)
                    {
                        subscription.Dispose();
                    }

                    itemSubscriptions.Clear();
                }
            }
        }

        public int Count => items.Count;

        public bool IsEmpty => items.Count == 0;

        public bool IsReadOnly => false;

        public bool IsFixedSize => false;

        public bool IsSynchronized => false;

        public object SyncRoot => this;

        public T this[int index]
        {
            get { return items[index]; }
            set { SetItem(index, value); }
        }

        object IList.this[int index]
        {
            get { return items[index]; }
            set { SetItem(index, (T)value); }
        }

        public void Add(T item)
        {
            Insert(items.Count, item);
        }

        public int Add(object value)
        {
            Add((T)value);
            return items.Count - 1;
        }

        public void AddRange(IEnumerable<T> collection)
        {
            InsertRange(items.Count, collection);
        }

        public void Insert(int index, T item)
        {
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);
            RaiseChanging(args);
            if (Notifying)
            {
                beforeItemsAdded.OnNext(item);
            }

            items.Insert(index, item);
            Track(item);
            if (Notifying)
            {
                itemsAdded.OnNext(item);
            }

            RaiseChanged(args);
        }

        public void Insert(int index, object value)
        {
            Insert(index, (T)value);
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            foreach (var item in collection.ToList())
            {
                Insert(index++, item);
            }
        }

        public bool Remove(T item)
        {
            var index = items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            RemoveAt(index);
            return true;
        }

        public void Remove(object value)
        {
            if (value is T)
            {
                Remove((T)value);
            }
        }

        public void RemoveAt(int index)
        {
            var item = items[index];
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index);
            RaiseChanging(args);
            if (Notifying)
            {
                beforeItemsRemoved.OnNext(item);
            }

            items.RemoveAt(index);
            Untrack(item);
            if (Notifying)
            {
                itemsRemoved.OnNext(item);
            }

            RaiseChanged(args);
        }

        public void RemoveAll(IEnumerable<T> itemsToRemove)
        {
            foreach (var item in itemsToRemove.ToList())
            {
                Remove(item);
            }
        }

        public void RemoveRange(int index, int count)
        {
            for (var i = 0; i < count; i++)
            {
                RemoveAt(index);
            }
        }

        public void Move(int oldIndex, int newIndex)
        {
            var item = items[oldIndex];
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex);
            var moveInfo = new MoveInfo(new[] { item }, oldIndex, newIndex);
            RaiseChanging(args);
            if (Notifying)
            {
                beforeItemsMoved.OnNext(moveInfo);
            }

            items.RemoveAt(oldIndex);
            items.Insert(newIndex, item);
            if (Notifying)
            {
                itemsMoved.OnNext(moveInfo);
            }

            RaiseChanged(args);
        }

        public void Clear()
        {
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            RaiseChanging(args);
            var removed = items.ToList();
            if (Notifying)
            {
                removed.ForEach(beforeItemsRemoved.OnNext);
            }

            items.Clear();
            removed.ForEach(Untrack);
            if (Notifying)
            {
                removed.ForEach(itemsRemoved.OnNext);
            }

            RaiseChanged(args);
        }

        public void Reset()
        {
            if (Notifying)
            {
                shouldReset.OnNext(Unit.Default);
            }

            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Sort(Comparison<T> comparison)
        {
            items.Sort(comparison);
            Reset();
        }

        public void Sort(IComparer<T> comparer = null)
        {
            items.Sort(comparer ?? Comparer<T>.Default);
            Reset();
        }

        public void Sort(int index, int count, IComparer<T> comparer)
        {
            items.Sort(index, count, comparer);
            Reset();
        }

        public IDisposable SuppressChangeNotifications()
        {
            suppressionCount++;
            return Disposable.Create(() =>
            {
                suppressionCount--;
                if (suppressionCount == 0)
                {
                    Reset();
                }
            });
        }

        public bool Contains(T item) => items.Contains(item);

        public bool Contains(object value) => value is T && items.Contains((T)value);

        public int IndexOf(T item) => items.IndexOf(item);

        public int IndexOf(object value) => value is T ? items.IndexOf((T)value) : -1;

        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

        public void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        public void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        public void RaisePropertyChanging(PropertyChangingEventArgs args)
        {
            PropertyChanging?.Invoke(this, args);
        }

        private bool Notifying => suppressionCount == 0;

        private void SetItem(int index, T value)
        {
            var old = items[index];
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index);
            RaiseChanging(args);
            if (Notifying)
            {
                beforeItemsRemoved.OnNext(old);
                beforeItemsAdded.OnNext(value);
            }

            items[index] = value;
            Untrack(old);
            Track(value);
            if (Notifying)
            {
                itemsRemoved.OnNext(old);
                itemsAdded.OnNext(value);
            }

            RaiseChanged(args);
        }

        private void RaiseChanging(NotifyCollectionChangedEventArgs args)
        {
            if (!Notifying)
            {
                return;
            }

            CollectionChanging?.Invoke(this, args);
            changing.OnNext(args);
        }

        private void RaiseChanged(NotifyCollectionChangedEventArgs args)
        {
            if (!Notifying)
            {
                return;
            }

            CollectionChanged?.Invoke(this, args);
            changed.OnNext(args);
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            RaisePropertyChanged(new PropertyChangedEventArgs("Item[]"));
        }

        private void Track(T item)
        {
            var notifying = item as INotifyPropertyChanged;
            if (!changeTrackingEnabled || notifying == null || itemSubscriptions.ContainsKey(item))
            {
                return;
            }

            PropertyChangedEventHandler handler = (sender, e) =>
            {
                if (Notifying)
                {
                    itemChanged.OnNext(new ReactivePropertyChangedEventArgs<T>(item, e.PropertyName));
                }
            };
            notifying.PropertyChanged += handler;
            itemSubscriptions[item] = Disposable.Create(() => notifying.PropertyChanged -= handler);
        }

        private void Untrack(T item)
        {
            IDisposable subscription;
            if (item != null && !items.Contains(item) && itemSubscriptions.TryGetValue(item, out subscription))
            {
                subscription.Dispose();
                itemSubscriptions.Remove(item);
            }
        }

        private sealed class MoveInfo : IMoveInfo<T>
        {
            public MoveInfo(IEnumerable<T> movedItems, int from, int to)
            {
                MovedItems = movedItems;
                From = from;
                To = to;
            }

            public IEnumerable<T> MovedItems { get; }

            public int From { get; }

            public int To { get; }
        }
    }
}
