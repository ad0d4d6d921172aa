/*
 * Keyed cache that maps each key to a lazily filled CacheItem. GetOrAdd works under a cache-wide
 * lock. On a miss it first lets the eviction strategy drop keys, then stores a new item under a
 * copy of the key. Building and copying the payload happen later, in CacheItem.RetrievePayload,
 * outside this lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic.GenericCache;

namespace Galmeria.Phoenix.BusinessLogic.GenericCache
{
    public class GenericCache<TKey, TPayload, TMetadata>
    {
        private readonly IEvictionStrategy<TMetadata> evictionStrategy;
        private readonly Func<TKey, TPayload> factory;
        private readonly Func<TKey, TKey> keyCopyFunc;
        private readonly Func<TPayload, TPayload> payloadCopyFunc;
        private readonly object locker;
        private readonly Dictionary<TKey, CacheItem<TPayload, TMetadata>> content;
        internal GenericCache(Func<TKey, TPayload> factory, Func<TKey, TKey> keyCopyFunc, Func<TPayload, TPayload> payloadCopyFunc, IEvictionStrategy<TMetadata> evictionStrategy)
        {
            locker = new object();
            content = new();
            this.evictionStrategy = evictionStrategy;
            this.factory = factory;
            this.keyCopyFunc = keyCopyFunc;
            this.payloadCopyFunc = payloadCopyFunc;
        }

        public CacheItem<TPayload, TMetadata> GetOrAdd(TKey key)
        {
            lock (locker)
            {
                // Eviction runs only on a miss and before the add, so the strategy counts the
                // existing items without the new one.
                if (!content.TryGetValue(key, out var value))
                {
                    PerformEviction();
                    var keyCopy = keyCopyFunc(key);
                    // The factory closure captures keyCopy, so the payload is built from the same
                    // key object that is stored in the dictionary.
                    value = new CacheItem<TPayload, TMetadata>(() => factory(keyCopy), payloadCopyFunc, evictionStrategy);
                    content.Add(keyCopy, value);
                }

                return value;
            }
        }

        private void PerformEviction()
        {
            // The snapshot is an array because the strategy may return a lazy query over it;
            // enumerating the live dictionary while removing entries would throw.
            var items = content.Select(v => (v.Key, v.Value.Metadata)).ToArray();
            var itemsToEvict = evictionStrategy.GetItemsToEvict(items);
            foreach (var itemToEvict in itemsToEvict)
            {
                content.Remove(itemToEvict);
            }
        }
    }
}
