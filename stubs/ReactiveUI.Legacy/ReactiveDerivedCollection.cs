// Stand-in for the ReactiveUI 6 derived collections (CreateDerivedCollection), which ReactiveUI 20 no longer has.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;

namespace ReactiveUI
{
    /// <summary>
    /// A list kept in step with a source collection: each source item that passes the filter has one derived item.
    /// </summary>
    internal sealed class ReactiveDerivedList<TSource, TValue> : ReactiveList<TValue>, IReactiveDerivedList<TValue>
    {
        /// <summary>
        /// The derived list inherits ReactiveList's working Add, Insert, Remove and indexer setter,
        /// and IsReadOnly stays false, so direct changes to it are accepted. The derived
        /// collections of ReactiveUI 6 throw on such changes.
        /// </summary>
        private readonly IEnumerable<TSource> source;
        private readonly Func<TSource, TValue> selector;
        private readonly Action<TValue> onRemoved;
        private readonly Func<TSource, bool> filter;
        private readonly List<KeyValuePair<TSource, TValue>> pairs = new List<KeyValuePair<TSource, TValue>>();
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

        public ReactiveDerivedList(IEnumerable<TSource> source, Func<TSource, TValue> selector, Action<TValue> onRemoved, Func<TSource, bool> filter, IObservable<object> resetSourceEvent)
        {
            this.source = source;
            this.selector = selector;
            this.onRemoved = onRemoved;
            this.filter = filter ?? (_ => true);
            ChangeTrackingEnabled = true;

            var notifying = source as INotifyCollectionChanged;
            if (notifying != null)
            {
                NotifyCollectionChangedEventHandler handler = (s, e) => Synchronize();
                notifying.CollectionChanged += handler;
                subscriptions.Add(System.Reactive.Disposables.Disposable.Create(() => notifying.CollectionChanged -= handler));
            }

            var reactiveSource = source as IReactiveList<TSource>;
            if (reactiveSource != null && reactiveSource.ChangeTrackingEnabled)
            {
                subscriptions.Add(reactiveSource.ItemChanged.Subscribe(_ => Synchronize()));
            }

            if (resetSourceEvent != null)
            {
                subscriptions.Add(resetSourceEvent.Subscribe(_ => Rebuild()));
            }

            Synchronize();
        }

        public void Dispose()
        {
            subscriptions.ForEach(s => s.Dispose());
            subscriptions.Clear();
        }

        private void Rebuild()
        {
            while (pairs.Count > 0)
            {
                RemovePair(pairs.Count - 1);
            }

            Synchronize();
        }

        private void Synchronize()
        {
            var wanted = source.Where(filter).ToList();

            // Drop the derived items whose source item is gone.
            for (var i = pairs.Count - 1; i >= 0; i--)
            {
                if (!wanted.Contains(pairs[i].Key))
                {
                    RemovePair(i);
                }
            }

            // Add new items and bring existing ones to the source order.
            for (var i = 0; i < wanted.Count; i++)
            {
                var existing = pairs.FindIndex(i, p => EqualityComparer<TSource>.Default.Equals(p.Key, wanted[i]));
                if (existing < 0)
                {
                    var pair = new KeyValuePair<TSource, TValue>(wanted[i], selector(wanted[i]));
                    pairs.Insert(i, pair);
                    Insert(i, pair.Value);
                }
                else if (existing != i)
                {
                    var pair = pairs[existing];
                    pairs.RemoveAt(existing);
                    pairs.Insert(i, pair);
                    Move(existing, i);
                }
            }
        }

        private void RemovePair(int index)
        {
            var value = pairs[index].Value;
            pairs.RemoveAt(index);
            RemoveAt(index);
            onRemoved?.Invoke(value);
        }
    }

    public static class ReactiveCollectionMixins
    {
        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew, TDontCare>(
            this IEnumerable<T> source,
            Func<T, TNew> selector,
            Action<TNew> onRemoved,
            Func<T, bool> filter = null,
            IObservable<TDontCare> resetSourceEvent = null)
        {
            return new ReactiveDerivedList<T, TNew>(source, selector, onRemoved, filter, resetSourceEvent?.Select(x => (object)x));
        }

        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew>(
            this IEnumerable<T> source,
            Func<T, TNew> selector,
            Action<TNew> onRemoved = null,
            Func<T, bool> filter = null)
        {
            return new ReactiveDerivedList<T, TNew>(source, selector, onRemoved, filter, null);
        }
    }
}
