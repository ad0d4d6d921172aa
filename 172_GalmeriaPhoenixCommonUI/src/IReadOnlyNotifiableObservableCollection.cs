/*
 * Read-only list that raises events for collection changes, property changes, each element added
 * or removed, and clears.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IReadOnlyNotifiableObservableCollection<T> : INotifyCollectionChanged, INotifyPropertyChanged, IReadOnlyList<T>, IItemsClearAware<T>, IReadOnlyCollection
    {
        event EventHandler<T> ElementAdded;
        event EventHandler<T> ElementRemoved;

        /// <summary>
        /// Redeclared with new because IReadOnlyList&lt;T&gt; and IReadOnlyCollection both define
        /// Count; this single member removes the ambiguity for callers.
        /// </summary>
        new int Count { get; }
    }
}
