using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Syrora.SoundStudio.Observables
{
    /// <summary>
    /// List operations on observable collections, each item change raising its own notification.
    /// </summary>
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                collection.Add(item);
            }
        }

        /// <summary>Inserts each item at its place in a collection sorted by <paramref name="comparison"/>.</summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items, Comparison<T> comparison)
        {
            foreach (var item in items.ToList())
            {
                var index = 0;
                while (index < collection.Count && comparison(collection[index], item) <= 0)
                {
                    index++;
                }

                collection.Insert(index, item);
            }
        }

        public static int RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> predicate)
        {
            var removed = collection.Where(predicate).ToList();
            foreach (var item in removed)
            {
                collection.Remove(item);
            }

            return removed.Count;
        }

        /// <summary>Sorts in place by moving items, so bound views keep their item containers.</summary>
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sorted = collection.ToList();
            sorted.Sort(comparison);
            for (var i = 0; i < sorted.Count; i++)
            {
                var current = collection.IndexOf(sorted[i]);
                if (current != i)
                {
                    collection.Move(current, i);
                }
            }
        }
    }
}
