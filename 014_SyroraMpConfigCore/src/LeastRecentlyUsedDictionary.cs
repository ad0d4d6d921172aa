using System.Collections.Generic;
using System.Linq;
using Param = System.ArgumentException;

namespace Syrora.MpConfig.Core;

/// <summary>
/// A dictionary suited as a cache. If it's size exceeds the given
/// limit the least recently used item is evicted from the cache.
/// </summary>
public class LeastRecentlyUsedDictionary<TKey, TValue>
{
    private readonly int cacheLimit;

    /// <summary>
    /// Gets the number of values stored in the dictionary.
    /// </summary>
    /// <value>The number of values in the dictionary.</value>
    public int Count => this.cache.Count;

    /// <summary>
    /// cache and leastRecentlyUsed always hold the same keys. Timestamps count down, so the newest
    /// entry has the smallest key and Last() is the oldest.
    /// </summary>
    private readonly Dictionary<TKey, TValue> cache = new();
    private readonly SortedList<ulong, TKey> leastRecentlyUsed = new();
    private ulong currentLowestKey = ulong.MaxValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="LeastRecentlyUsedDictionary{TKey, TValue}"/> class.
    /// </summary>
    /// <param name="cacheLimit">The limit of items that the dictionary will contain before items are evicted.</param>
    public LeastRecentlyUsedDictionary(int cacheLimit)
    {
        // A limit of 0 would evict every item right after adding it.
        if (cacheLimit < 1)
        {
            throw new Param("Must be larger than 0.", nameof(cacheLimit));
        }

        this.cacheLimit = cacheLimit;
    }

    /// <summary>
    /// Clears the values in the dictionary and returns all values in the dictionary.
    /// </summary>
    /// <returns>All values before the dictionary is cleared.</returns>
    public IList<TValue> Clear()
    {
        var allValues = this.cache.Values.ToList();
        this.cache.Clear();
        this.leastRecentlyUsed.Clear();
        this.currentLowestKey = ulong.MaxValue;
        return allValues;
    }

    /// <summary>
    /// Adds the specified key and value to the dictionary.
    /// </summary>
    /// <param name="key">The key of the element to add.</param>
    /// <param name="value">The value of the element to add.</param>
    /// <returns>The evicted cache item if the cache limit is exceeded.</returns>
    public (TKey removedKey, TValue removedValue) Add(TKey key, TValue value)
    {
        // Dictionary.Add throws on a duplicate key, so re-adding an existing key fails before the
        // usage list is touched.
        this.cache.Add(key, value);
        this.leastRecentlyUsed.Add(this.currentLowestKey--, key);

        if (this.cache.Count > cacheLimit)
        {
            return this.PruneCache();
        }

        // No eviction gives (default, default). Callers cannot tell this apart from evicting a
        // default key.
        return default;
    }

    /// <summary>
    /// Gets the value associated with the specified key.
    /// </summary>
    /// <param name="key">The key of the value to get.</param>
    /// <param name="value">When this method returns, contains the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter.</param>
    public bool TryGetValue(TKey key, out TValue value)
    {
        if (this.cache.TryGetValue(key, out value))
        {
            this.UpdateTimeStamp(key);
            return true;
        }

        return false;
    }

    private void UpdateTimeStamp(TKey key)
    {
        // IndexOfValue is a linear search, so each hit costs O(n) in the cache size.
        var currentListIndex = this.leastRecentlyUsed.IndexOfValue(key);
        // Index 0 is already the most recent entry, so there is nothing to move.
        if (currentListIndex > 0)
        {
            this.leastRecentlyUsed.RemoveAt(currentListIndex);
            this.leastRecentlyUsed.Add(this.currentLowestKey--, key);
        }
    }

    private (TKey removedKey, TValue removedValue) PruneCache()
    {
        // The largest timestamp belongs to the least recently used entry.
        var leastRecentlyUsedItem = this.leastRecentlyUsed.Last();
        var removedValue = this.cache[leastRecentlyUsedItem.Value];

        this.cache.Remove(leastRecentlyUsedItem.Value);
        this.leastRecentlyUsed.Remove(leastRecentlyUsedItem.Key);

        return (leastRecentlyUsedItem.Value,removedValue);
    }
}
