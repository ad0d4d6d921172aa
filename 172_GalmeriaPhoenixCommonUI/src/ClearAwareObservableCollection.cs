/*
 * Wraps a Collection<T> behind a ReaderWriterLockSlim so several threads can read and change it,
 * and raises WPF-style notifications after each change. Every mutator changes the list under the
 * write lock, releases it, then raises PropertyChanged for Count and/or "Item[]", and finally
 * CollectionChanged. Clear also raises ItemsCleared with the removed items before its Reset. Each
 * PropertyChanged raise bumps a change counter, and enumeration hands out a copied snapshot that
 * is rebuilt only when that counter has moved. CollectionChanged handlers are stored together with
 * the dispatcher of the thread that subscribed them, and they run on that thread.
 * BlockMultipleCollectionChangedEvents mutes CollectionChanged during a batch and ends it with a
 * single Reset.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Thread = System.Threading.Thread;
using ReaderWriterLockSlim = System.Threading.ReaderWriterLockSlim;

namespace Galmeria.Phoenix.CommonUI;

public class ClearAwareObservableCollection<T> : INotifyCollectionChanged, INotifyPropertyChanged, IList<T>, ICollection, IItemsClearAware<T>, IDisposable
{
    /// <summary>
    /// Used only when a handler subscribes, to find the dispatcher of the subscribing thread. When
    /// it is null, handlers run on whichever thread raises the event.
    /// </summary>
    private readonly IDispatcher dispatcher;
    /// <summary>
    /// Guards both the wrapped list and the handler dictionary. Notifications are always raised
    /// after it has been released.
    /// </summary>
    private readonly ReaderWriterLockSlim locker;
    private readonly Collection<T> collection;
    /// <summary>
    /// Maps each subscribed handler to a delegate that invokes it on the right thread. Because
    /// Dictionary.Add is used, subscribing the same handler instance twice throws ArgumentException
    /// rather than registering it twice.
    /// </summary>
    private readonly Dictionary<NotifyCollectionChangedEventHandler, Action<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>> events;

    /// <summary>
    /// An immutable copy of the items, tagged with the counter value that was current when it was
    /// taken.
    /// </summary>
    private class Snapshot
    {
        public List<T> Items { get; }
        public int SnapshotId { get; }
        /// <summary>
        /// The empty snapshot has id 0, which is also the counter's start value, so a fresh empty
        /// collection enumerates without copying.
        /// </summary>
        public Snapshot()
        {
            Items = new List<T>();
        }
        public Snapshot(List<T> items, int snapshotId)
        {
            Items = items;
            SnapshotId = snapshotId;
        }
    }

    /// <summary>
    /// Replaced and never mutated, so an enumerator already handed out keeps walking the old list.
    /// </summary>
    private Snapshot snapshot;
    /// <summary>
    /// Incremented by OnCountChanged and OnItemsChanged. Add calls both, so one Add moves it by 2.
    /// A snapshot whose id differs from this value is stale.
    /// </summary>
    private int currentId;

    public ClearAwareObservableCollection(IDispatcher dispatcher)
    {
        this.dispatcher = dispatcher;
        locker = new ReaderWriterLockSlim();
        collection = new Collection<T>();
        events = new Dictionary<NotifyCollectionChangedEventHandler, Action<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>>();
        snapshot = new Snapshot();
    }

    /// <summary>
    /// Replaces the empty list made by the chained constructor. The snapshot gets id 0, so the
    /// first enumeration reuses it. A null enumerable throws in ToList.
    /// </summary>
    public ClearAwareObservableCollection(IEnumerable<T> enumerable, IDispatcher dispatcher) : this(dispatcher)
    {
        collection = new Collection<T>(enumerable.ToList());
        snapshot = new Snapshot(collection.ToList(), currentId);
    }

    /// <summary>
    /// Raised only by Clear, on the calling thread, with an array of the removed items. It is not
    /// muted by BlockMultipleCollectionChangedEvents.
    /// </summary>
    public event EventHandler<IEnumerable<T>> ItemsCleared;

    #region INotifyCollectionChanged

    public event PropertyChangedEventHandler PropertyChanged;

    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
        add
        {
            // Looked up before taking the lock and captured per handler, so each handler is bound
            // to its own subscriber's thread rather than the raiser's.
            var currentThreadDispatcher = dispatcher?.FromThread(Thread.CurrentThread);

            locker.EnterWriteLock();
            try
            {
                if (currentThreadDispatcher == null)
                {
                    events.Add(value, (handler, e) => handler.Invoke(this, e));
                }
                else
                {
                    events.Add(value, (handler, e) =>
                    {
                        // Runs inline when the raising thread owns that dispatcher. Otherwise the
                        // call is queued at Normal priority and runs later, so the handler may see
                        // the list after further changes.
                        if (currentThreadDispatcher.CheckAccess())
                        {
                            handler.Invoke(this, e);
                        }
                        else
                        {
                            currentThreadDispatcher.InvokeAsync(() => handler.Invoke(this, e),
                                DispatcherPriority.Normal);
                        }
                    });
                }
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }

        remove
        {
            locker.EnterWriteLock();
            try
            {
                // Removing a handler that was never added does nothing.
                events.Remove(value);
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }
    }

    #endregion

    #region IList

    public bool IsReadOnly => false;

    public IEnumerator<T> GetEnumerator()
    {
        // Enumerating a copy means the list can change during a foreach without invalidating the
        // enumerator. Changes made after the refresh are not seen.
        RefreshSnapshot();
        return snapshot.Items.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(T item)
    {
        int index;

        locker.EnterWriteLock();
        try
        {
            collection.Add(item);
            index = collection.Count - 1;
        }
        finally
        {
            locker.ExitWriteLock();
        }

        // Count and item notifications go out before CollectionChanged, and each is raised outside
        // the lock.
        OnCountChanged();
        OnItemsChanged();
        // The index is read under the lock, so it is the one used for this item.
        OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
    }

    public void Clear()
    {
        T[] itemsToClear;

        locker.EnterWriteLock();
        try
        {
            // Copies the items before clearing. With three items, ItemsCleared receives a
            // three-element array.
            itemsToClear = new T[collection.Count];
            Array.Copy(collection.ToArray(), itemsToClear, collection.Count);
            collection.Clear();
        }
        finally
        {
            locker.ExitWriteLock();
        }

        OnCountChanged();
        OnItemsChanged();
        ItemsCleared?.Invoke(this, itemsToClear);
        // A Reset carries no items, so ItemsCleared is the only way listeners learn what was
        // removed.
        OnCollectionChanged(NotifyCollectionChangedAction.Reset);
    }

    public bool Contains(T item)
    {
        locker.EnterReadLock();
        try
        {
            return collection.Contains(item);
        }
        finally
        {
            locker.ExitReadLock();
        }
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        locker.EnterReadLock();
        try
        {
            collection.CopyTo(array, arrayIndex);
        }
        finally
        {
            locker.ExitReadLock();
        }
    }

    #endregion

    #region ICollection

    public object SyncRoot
    {
        get
        {
            locker.EnterReadLock();
            try
            {
                return ((ICollection)collection).SyncRoot;
            }
            finally
            {
                locker.ExitReadLock();
            }
        }
    }

    public bool IsSynchronized
    {
        get
        {
            locker.EnterReadLock();
            try
            {
                return ((ICollection)collection).IsSynchronized;
            }
            finally
            {
                locker.ExitReadLock();
            }
        }
    }

    #endregion

    #region ICollection

    public void CopyTo(System.Array array, int index)
    {
        locker.EnterReadLock();
        try
        {
            ((ICollection)collection).CopyTo(array, index);
        }
        finally
        {
            locker.ExitReadLock();
        }
    }

    #endregion

    #region ICollection<T>

    public bool Remove(T item)
    {
        bool result;
        int index;

        locker.EnterWriteLock();
        try
        {
            // The position is read before removal because the Remove notification must report
            // where the item was.
            index = collection.IndexOf(item);
            result = collection.Remove(item);
        }
        finally
        {
            locker.ExitWriteLock();
        }

        OnCountChanged();
        OnItemsChanged();
        OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);

        return result;
    }

    #endregion

    #region IList<T>

    public void RemoveAt(int index)
    {
        T item;

        locker.EnterWriteLock();
        try
        {
            // Reading the item first lets the Remove notification carry it. An out-of-range index
            // throws here, before any notification.
            item = collection[index];
            collection.RemoveAt(index);
        }
        finally
        {
            locker.ExitWriteLock();
        }

        OnCountChanged();
        OnItemsChanged();
        OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
    }

    public int IndexOf(T item)
    {
        locker.EnterReadLock();
        try
        {
            return collection.IndexOf(item);
        }
        finally
        {
            locker.ExitReadLock();
        }
    }

    public void Insert(int index, T item)
    {
        locker.EnterWriteLock();
        try
        {
            // An index equal to Count appends. Larger values throw before any notification.
            collection.Insert(index, item);
        }
        finally
        {
            locker.ExitWriteLock();
        }

        OnCountChanged();
        OnItemsChanged();
        OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
    }

    public int Count
    {
        get
        {
            locker.EnterReadLock();
            try
            {
                return collection.Count;
            }
            finally
            {
                locker.ExitReadLock();
            }
        }
    }

    public T this[int index]
    {
        get
        {
            locker.EnterReadLock();
            try
            {
                return collection[index];
            }
            finally
            {
                locker.ExitReadLock();
            }
        }
        set
        {
            T item;

            locker.EnterWriteLock();
            try
            {
                item = collection[index];
                collection[index] = value;
            }
            finally
            {
                locker.ExitWriteLock();
            }

            // A replace leaves Count unchanged, so only "Item[]" is raised.
            OnItemsChanged();
            OnCollectionChanged(NotifyCollectionChangedAction.Replace, item, value, index);
        }
    }

    #endregion

    #region Locker

    /// <summary>
    /// When false, all three OnCollectionChanged overloads return early. PropertyChanged and
    /// ItemsCleared still fire.
    /// </summary>
    private bool collectionChangedEventEnabled = true;

    /// <summary>
    /// Mutes CollectionChanged for its lifetime. Dispose unmutes it and raises one Reset.
    /// </summary>
    private class BlockMultipleCollectionChanged : IDisposable
    {
        private readonly ClearAwareObservableCollection<T> collection;

        public BlockMultipleCollectionChanged(ClearAwareObservableCollection<T> collection)
        {
            this.collection = collection;
            this.collection.collectionChangedEventEnabled = false;
        }
        public void Dispose()
        {
            collection.collectionChangedEventEnabled = true;
            collection.OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }
    }

    /// <summary>
    /// Example: an action that adds five items raises ten PropertyChanged events but only one
    /// Reset. The using block sends the Reset even if the action throws.
    /// </summary>
    public void BlockMultipleCollectionChangedEvents(Action action)
    {
        using (new BlockMultipleCollectionChanged(this))
        {
            action();
        }
    }

    #endregion

    private void RefreshSnapshot()
    {
        // Checked without the lock. The copy itself is taken under the write lock.
        if (snapshot.SnapshotId == currentId)
        {
            return;
        }
        locker.EnterWriteLock();
        try
        {
            // Tags the copy with the counter it reflects, so the next call can tell whether it is
            // still current.
            var id = currentId;
            snapshot = new Snapshot(collection.ToList(), id);
        }
        finally
        {
            locker.ExitWriteLock();
        }
    }

    private void OnCollectionChanged(NotifyCollectionChangedAction action)
    {
        if (!collectionChangedEventEnabled)
        {
            return;
        }
        var args = new NotifyCollectionChangedEventArgs(action);
        foreach (var handler in CopyHandlers())
        {
            handler.Value(handler.Key, args);
        }
    }

    /// <summary>
    /// Copied under the lock, so handlers may subscribe or unsubscribe while the copy is called.
    /// </summary>
    private List<KeyValuePair<NotifyCollectionChangedEventHandler, Action<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>>> CopyHandlers()
    {
        locker.EnterReadLock();
        try
        {
            return events.ToList();
        }
        finally
        {
            locker.ExitReadLock();
        }
    }

    private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
    {
        if (!collectionChangedEventEnabled)
        {
            return;
        }
        var args = new NotifyCollectionChangedEventArgs(action, item, index);
        foreach (var handler in CopyHandlers())
        {
            handler.Value(handler.Key, args);
        }
    }

    private void OnCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
    {
        if (!collectionChangedEventEnabled)
        {
            return;
        }
        // This method takes oldItem before newItem, but the Replace constructor of
        // NotifyCollectionChangedEventArgs expects newItem first, hence the swapped order here.
        var args = new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index);
        foreach (var handler in CopyHandlers())
        {
            handler.Value(handler.Key, args);
        }
    }

    private void OnCountChanged()
    {
        currentId++;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
    }

    private void OnItemsChanged()
    {
        currentId++;
        // "Item[]" is the property name WPF bindings listen to for indexer changes.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
    }

    public void Dispose()
    {
        // After this, any member that takes the lock throws ObjectDisposedException.
        locker.Dispose();
    }
}
