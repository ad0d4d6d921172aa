/*
 * Size-bounded least-recently-used cache: valueCache holds the entries and keyCache orders their
 * keys by recency, with every lookup and add done under one lock. A successful lookup marks its
 * key as most recent, and Add evicts the least recently used key once the count exceeds maxSize.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig.Core;

/// <summary>
/// A cache with key - value pairs. This is solved
/// by sorting a new value into the primary container, and 
/// then to insert the key into the 'key cache' so that we can 
/// keep track of which reference should be removed when the
/// cache is full.
/// </summary>
public class SmallLruCache<TKey, TValue> where TValue : class
{
    private int maxSize;
    private string cacheName;
    private readonly ILoggerFactory loggerFactory;
    private ILogger logger;
    private ILogger Logger => this.logger ??= this.loggerFactory?.CreateLogger<SmallLruCache<TKey, TValue>>();
    private readonly Dictionary<TKey, TValue> valueCache = new();
    private readonly SortedList<ulong, TKey> keyCache = new();
    private object lockObject = new();
    /// <summary>
    /// Ids count down from ulong.MaxValue, so the newest key gets the smallest id and sorts first
    /// in keyCache, while the least recently used key sits last.
    /// </summary>
    private ulong nextId = ulong.MaxValue;

    public SmallLruCache(string cacheName, int cacheSize, ILoggerFactory loggerFactory = null)
    {
        this.maxSize = cacheSize;
        this.cacheName = cacheName;
        this.loggerFactory = loggerFactory;
    }

    public TValue Get(TKey key)
    {
        // A miss returns null; TryGet is needed to tell a miss apart from a stored null value.
        var wasSuccessful = InternalTryGet(key, out var result);
        return result;
    }

    public bool TryGet(TKey key, out TValue value)
    {
        return InternalTryGet(key, out value);
    }

    private bool InternalTryGet(TKey key, out TValue value)
    {
        lock (this.lockObject)
        {
            if (this.valueCache.TryGetValue(key, out value))
            {
                //Sort key cache.
                var index = this.keyCache.IndexOfValue(key);
                // Re-adding the key under a fresh, smaller id moves it to the front, marking it
                // most recently used.
                this.keyCache.RemoveAt(index);
                this.keyCache.Add(this.nextId--, key);
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }
    }

    public bool Add(TKey key, TValue value)
    {
        // A size below 1 turns caching off: nothing is stored and Add returns false.
        if (this.maxSize < 1)
        {
            return false;
        }

        lock (this.lockObject)
        {
            if (this.valueCache.ContainsKey(key))
            {
                // Do nothing as value already exists
                return false;
            }
            else
            {
                this.valueCache.Add(key, value);
            }

            this.keyCache.Add(this.nextId--, key);

            var cachedCount = this.valueCache.Count;
            if (cachedCount > this.maxSize)
            {
                // keyCache and valueCache hold the same number of keys, so index cachedCount - 1
                // is the last, least recently used key. With maxSize 2: add A, add B, get A, add C
                // gives the order C, A, B, and B is evicted.
                var key2Remove = this.keyCache.ElementAt(cachedCount - 1).Value;
                this.LogDebug("Removing object for key '{0}'", key2Remove);
                this.valueCache.Remove(key2Remove);
                this.keyCache.RemoveAt(cachedCount - 1);
            }

            this.LogDebug("Adding object for key '{0}'", key);
        }

        return true;
    }

    private void LogDebug(string logMessage, params object[] logMessageArgs)
    {
        if (this.Logger != null)
        {
            string msg = string.Format(CultureInfo.InvariantCulture, logMessage, logMessageArgs);
            string cName = this.cacheName ?? this.ToString();
            this.Logger?.LogDebug(() => cName + ": " + msg);
        }
    }
}
