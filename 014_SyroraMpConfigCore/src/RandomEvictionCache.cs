/*
 * Size-bounded key/value store whose reads and adds all run under one lock; once an add pushes the
 * count past the limit, one key chosen at random is dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig.Core;

/// <summary>
/// A cache with key - value pairs. When the cache is full
/// a randomly chosen entry is evicted.
/// </summary>
public class RandomEvictionCache<TKey, TValue> where TValue : class
{
    private ILogger Logger { get; }
    private readonly Dictionary<TKey, TValue> valueCache = new();
    private readonly int maxSize;
    private readonly string cacheName;
    private readonly object lockObject = new();
    private readonly Random random;

    public RandomEvictionCache(string cacheName, int cacheSize, ILoggerFactory loggerFactory = null)
    {
        this.maxSize = cacheSize;
        this.random = new Random();
        this.cacheName = cacheName;
        this.Logger = loggerFactory?.CreateLogger<RandomEvictionCache<TKey, TValue>>();
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        lock (this.lockObject)
        {
            return this.valueCache.TryGetValue(key, out value);
        }
    }

    public bool Add(TKey key, TValue value)
    {
        lock (this.lockObject)
        {
            // An existing key is left untouched and Add returns false, so values are never
            // replaced.
            if (this.valueCache.ContainsKey(key))
            {
                return false;
            }
            else
            {
                this.valueCache.Add(key, value);
            }

            if (this.valueCache.Count > this.maxSize)
            {
                // Next(0, maxSize) gives an index from 0 to maxSize - 1 among the maxSize + 1
                // keys; with maxSize 3 the fourth add removes the key at position 0, 1 or 2 of the
                // dictionary's enumeration.
                var index = this.random.Next(0, this.maxSize);

                var key2Remove = this.valueCache.Keys.ElementAt(index);
                this.valueCache.Remove(key2Remove);
                LogDebug("Removing object for key '{0}'", key2Remove);
            }
        }

        return true;
    }

    private void LogDebug(string logMessage, params object[] logMessageArgs)
    {
        if (this.Logger != null)
        {
            // Formatting and the name fallback happen only when a logger factory was supplied.
            string msg = string.Format(CultureInfo.InvariantCulture, logMessage, logMessageArgs);
            string cName = this.cacheName ?? this.ToString();
            this.Logger.LogDebug(() => cName + ": " + msg);
        }
    }
}
