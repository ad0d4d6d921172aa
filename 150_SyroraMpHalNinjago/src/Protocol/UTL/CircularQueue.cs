using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// A generic, thread-safe, priority-based, circular queue implementation.
    /// </summary>
    public class CircularQueue<TValue>   
    {
        private readonly object @lock = new object();
        private readonly int capacity;
        private readonly bool isPriorityQueue;
        private readonly Action<TValue, int> updatePriority;
        private readonly SortedSet<KeyValuePair<int, int>> orderedIndexes;
        private readonly HashSet<KeyValuePair<int, int>> validIndexes;
        private readonly Dictionary<int, TValue> values;
        private int nextIndex;

        /// <summary>
        /// Gets the count
        /// </summary>
        public int Count => values.Count;

        /// <summary>
        /// Initializes a new instance of the <see cref="CircularQueue{TValue}" /> class.
        /// </summary>
        public CircularQueue(int capacity)
            : this(capacity, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CircularQueue{TValue}" /> class.
        /// </summary>
        public CircularQueue(int capacity, Action<TValue, int> updatePriority)
        {
            // Capacity is limited to 1..255 so indexes run 0..254 and never reach 255.
            if (capacity < 1 || capacity > 255)
            {
                // NOTE: A message may never have ID 255, because 255 is used to identify message of several fragments.
                throw new ArgumentOutOfRangeException(nameof(capacity));
            }

            this.capacity = capacity;
            isPriorityQueue = updatePriority != null;
            this.updatePriority = updatePriority;
            validIndexes = new HashSet<KeyValuePair<int, int>>();
            orderedIndexes = new SortedSet<KeyValuePair<int, int>>(new KeyValuePairValueComparerDescending());
            values = new Dictionary<int, TValue>(capacity);
        }

        /// <summary>
        /// Puts the specified value.
        /// </summary>
        public int Put(TValue value)
        {
            lock (@lock)
            {
                while (values.Count < capacity && values.ContainsKey(nextIndex))
                {
                    nextIndex = (nextIndex + 1) % capacity;
                }

                var index = nextIndex++;
                var key = new KeyValuePair<int, int>(index, 0);
                validIndexes.Add(key);
                orderedIndexes.Add(key);
                // Once the count reaches capacity, nextIndex wraps modulo capacity and the entry
                // at the wrapped index is evicted, so the oldest slot is overwritten. With
                // capacity 3 and keys 0,1,2 stored, nextIndex wraps to 0 and key 0 is removed.
                if (fixNextIndex(validIndexes.Count))
                {
                    // Eviction happens before values.Add so a reused index does not throw a
                    // duplicate-key error; with capacity 1 the entry just added is itself removed
                    // first.
                    removeByIndex(nextIndex);
                }

                values.Add(index, value);
                return index;
            }
        }

        /// <summary>
        /// Tries the take the first item from the queue according to ordering
        /// </summary>
        public bool TryTake(out TValue value)
        {
            value = default;
            // Count is read inside the lock, so a queue emptied by another thread is seen as empty.
            lock (@lock)
            {
                if (Count == 0)
                {
                    return false;
                }

                // Takes the entry with the highest index rather than the earliest inserted. After
                // wrap-around that is not the oldest item.
                var firstItem = orderedIndexes.OrderBy(x => x.Key).LastOrDefault();
                validIndexes.Remove(firstItem);
                orderedIndexes.Remove(firstItem);
                var index = firstItem.Key;
                value = values[index];
                values.Remove(index);
                return true;
            }
        }

        /// <summary>
        /// Enumerates all valid items
        /// </summary>
        public IEnumerable<KeyValuePair<int, TValue>> Enumerate()
        {
            int[] validKeys;
            KeyValuePair<int, TValue>[] validItems;
            lock (@lock)
            {
                validKeys = validIndexes.OrderBy(x => x.Key).Select(p => p.Key).ToArray();
                validItems = validKeys.Select(p => new KeyValuePair<int, TValue>(p, values[p])).ToArray();
            }

            // Keys and values are copied under the lock, so later changes do not affect the result.
            return validItems;
        }

        /// <summary>
        /// Removes the specified index.
        /// </summary>
        public bool Remove(int index)
        {
            // Indexes outside 0..capacity-1 can never be stored, so they return false without
            // taking the lock.
            if (index < 0 || index >= capacity)
            {
                return false;
            }

            lock (@lock)
            {
                var success = removeByIndex(index);
                if (success)
                {
                    orderedIndexes.RemoveWhere(x => x.Key == index);
                }

                return success;
            }
        }

        private bool removeByIndex(int index)
        {
            // An index with no stored entry removes nothing.
            if (!validIndexes.Any(x => x.Key == index))
            {
                return false;
            }

            var keyValuePair = validIndexes.SingleOrDefault(x => x.Key == index);
            var success = validIndexes.Remove(keyValuePair);
            orderedIndexes.RemoveWhere(x => x.Key == keyValuePair.Key);
            success &= values.Remove(keyValuePair.Key);
            return success;
        }

        /// <summary>
        /// Updates the priority.
        /// </summary>
        public void UpdatePriority()
        {
            if (!isPriorityQueue)
            {
                return;
            }

            // Runs under the lock; every stored priority is 0 because Put always stores 0.
            lock (@lock)
            {
                foreach (var key in orderedIndexes)
                {
                    updatePriority.Invoke(values[key.Key], key.Value);
                }
            }
        }

        private bool fixNextIndex(int size)
        {
            // The lock is reentrant, so calling this from Put, which already holds it, does not
            // deadlock.
            lock (@lock)
            {
                if (size >= capacity)
                {
                    nextIndex %= capacity;
                    return true;
                }

                nextIndex %= capacity;
                return false;
            }
        }
    }
}
