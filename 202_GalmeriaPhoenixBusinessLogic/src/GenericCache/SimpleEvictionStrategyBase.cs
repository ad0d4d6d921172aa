/*
 * Eviction policy that ranks items by comparable metadata. Once the count reaches maxCacheSize, it
 * picks the lowest-ranked keys to drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.GenericCache
{
    public abstract class SimpleEvictionStrategyBase<TMetadata> : IEvictionStrategy<TMetadata>
        where TMetadata : IComparable<TMetadata>
    {
        private readonly int maxCacheSize;

        private readonly int sizeAfterEviction;

        public abstract TMetadata GetInitialMetadata();

        public abstract TMetadata UpdateOnAccess(TMetadata oldMetadata);

        protected SimpleEvictionStrategyBase(int maxCacheSize, int sizeAfterEviction)
        {
            this.maxCacheSize = maxCacheSize;
            // Clamped below maxCacheSize so each eviction removes at least one item; with the
            // default int.MaxValue and a maximum of 10, it becomes 9.
            this.sizeAfterEviction = sizeAfterEviction >= maxCacheSize ? maxCacheSize - 1 : sizeAfterEviction;
        }

        public IEnumerable<TKey> GetItemsToEvict<TKey>(IReadOnlyList<(TKey Key, TMetadata Metadata)> items)
        {
            if (items.Count < maxCacheSize)
            {
                return new TKey[0];
            }
            
            // Ascending order puts the smallest metadata first. For example, 10 items with a
            // target of 9 evict the single lowest. The result is lazy, so items must stay
            // unchanged until it has been enumerated.
            return items.OrderBy(it => it.Metadata).Take(items.Count - sizeAfterEviction).Select(it => it.Key);
        }
    }
}
