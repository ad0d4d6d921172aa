namespace Galmeria.Phoenix.CommonUI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Implementation of a read-only notifiable observable collection.
    /// </summary>
    /// <typeparam name="T">Type of elements.</typeparam>
    public class ReadOnlyNotifiableObservableCollection<T> : IReadOnlyNotifiableObservableCollection<T>
    {
        /// <summary>
        /// The items to be wrapped by this class.
        /// </summary>
        private readonly ClearAwareObservableCollection<T> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyNotifiableObservableCollection{T}"/> class.
        /// </summary>
        /// <param name="list">Source list.</param>
        public ReadOnlyNotifiableObservableCollection(ClearAwareObservableCollection<T> list)
        {
            // Stores the reference, not a copy. Changes made through the original list appear here
            // and raise this wrapper's events.
            this.items = list;
            // Calls virtual methods from the constructor, so any override runs before a derived
            // class's constructor body has run.
            this.AddHandlers();
        }

        /// <summary>
        /// Event that is triggered when the collection has changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An event that is raised to notify that all items are cleared.
        /// </summary>
        public event EventHandler<IEnumerable<T>> ItemsCleared
        {
            // Subscriptions go straight to the wrapped list's event. Unlike CollectionChanged and
            // PropertyChanged, they do not pass through the weak event managers used in
            // AddHandlers.
            add { this.items.ItemsCleared += value; }
            remove { this.items.ItemsCleared -= value; }
        }

        /// <summary>
        /// Gets an enumerator for iterating through the collection.
        /// </summary>
        /// <returns>Enumerator for the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator for iterating through the collection.
        /// </summary>
        /// <returns>Enumerator for the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        public int Count => this.items.Count;

        /// <summary>
        /// Gets the element at the given index of the collection.
        /// </summary>
        /// <param name="index">The element index.</param>
        public T this[int index] => this.items[index];

        /// <summary>
        /// An event that is raised to notify that an element is added.
        /// </summary>
        public event EventHandler<T> ElementAdded;

        /// <summary>
        /// An event that is raised to notify that an element is removed.
        /// </summary>
        public event EventHandler<T> ElementRemoved;

        /// <summary>
        /// Adds a handler for a CollectionChanged event.
        /// </summary>
        /// <param name="source">CollectionChanged event source.</param>
        /// <param name="handler">Event handler.</param>
        protected virtual void AddCollectionChangedEventHandler(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler)
        {
            // CollectionChangedEventManager holds the handler weakly, so the wrapped list does not
            // keep this wrapper alive.
            CollectionChangedEventManager.AddHandler(source, handler);
        }

        /// <summary>
        /// Adds a handler for a PropertyChanged event.
        /// </summary>
        /// <param name="source">PropertyChanged event source.</param>
        /// <param name="handler">Event handler.</param>
        protected virtual void AddPropertyChangedEventHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
        {
            // string.Empty subscribes to changes of every property name, not to a single one.
            PropertyChangedEventManager.AddHandler(source, handler, string.Empty);
        }

        /// <summary>
        /// Adds relevant handlers.
        /// </summary>
        private void AddHandlers()
        {
            this.AddCollectionChangedEventHandler(this.items, this.OnCollectionChanged);
            this.AddPropertyChangedEventHandler(this.items, this.OnPropertyChanged);
        }

        /// <summary>
        /// Notifies of collection changes.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-raised first, with this wrapper as sender, so CollectionChanged listeners see the
            // change before any per-element event.
            this.CollectionChanged?.Invoke(this, e);

            // Move and Reset raise neither per-element event, so items dropped by a reset are
            // never reported through ElementRemoved.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    e.NewItems.Cast<T>().ForEach(x => this.ElementAdded?.Invoke(this, x));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    e.OldItems.Cast<T>().ForEach(x => this.ElementRemoved?.Invoke(this, x));
                    break;
                // A replace is reported as removal of the old items followed by addition of the
                // new ones.
                case NotifyCollectionChangedAction.Replace:
                    e.OldItems.Cast<T>().ForEach(x => this.ElementRemoved?.Invoke(this, x));
                    e.NewItems.Cast<T>().ForEach(x => this.ElementAdded?.Invoke(this, x));
                    break;
            }
        }

        /// <summary>
        /// Notifies of property changes.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raised with this wrapper as sender instead of the wrapped list.
            this.PropertyChanged?.Invoke(this, e);
        }
    }
}
