/*
 * Holds sound file entries in a list that many threads can read and change without locks. The
 * field always points to a complete immutable list, so readers and enumerators work on a stable
 * snapshot. Add and Remove build a new list and swap it in with compare-and-exchange, retrying if
 * another thread swapped first. After each swap, CollectionChanged is raised on the thread that
 * made the change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.Threading;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Pages.AddSound
{
    public sealed class ThreadsafeSoundCollection : IReadOnlyList<SoundFileLogic>, INotifyCollectionChanged
    {
        /// <summary>
        /// Replaced as a whole, never changed in place; an enumeration keeps seeing the snapshot it
        /// started with.
        /// </summary>
        private ImmutableList<SoundFileLogic> items;

        public ThreadsafeSoundCollection()
        {
            items = ImmutableList<SoundFileLogic>.Empty;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<SoundFileLogic> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public int Count => items.Count;

        /// <summary>
        /// Count and the indexer each read the latest snapshot, so two calls can see different
        /// lists if a write happens between them.
        /// </summary>
        public SoundFileLogic this[int index] => items[index];

        public void Add(SoundFileLogic item)
        {
            while (true)
            {
                var current = items;
                var updated = current.Add(item);
                // The swap succeeds only if no other thread replaced the list since it was read;
                // otherwise the loop retries with the newer list.
                if (Interlocked.CompareExchange(ref items, updated, current) == current)
                {
                    break;
                }
            }

            // Raised once per call, after the loop, on the caller's thread.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { item }));
        }

        public void Remove(SoundFileLogic item)
        {
            while (true)
            {
                var current = items;
                // Removing an item that is not present returns the same list, so the swap still
                // succeeds and the Remove event is still raised.
                var updated = current.Remove(item);
                if (Interlocked.CompareExchange(ref items, updated, current) == current)
                {
                    break;
                }
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new[] { item }));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
