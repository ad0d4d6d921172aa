using System;

namespace Galmeria.Phoenix.BusinessLogic.GenericCache
{
    /// <summary>
    /// Evicts the items that have gone the longest without being accessed.
    /// </summary>
    public class EvictOldest : SimpleEvictionStrategyBase<DateTime>
    {
        /// <summary>
        /// The metadata is the time of last access, so the earliest times sort first and are
        /// evicted first.
        /// </summary>
        public EvictOldest(int maxCacheSize = 10, int sizeAfterEviction = int.MaxValue)
            : base(maxCacheSize, sizeAfterEviction)
        {
        }

        public override DateTime GetInitialMetadata()
        {
            // Local time is used, so a clock change or a daylight-saving shift can reorder
            // entries.
            return DateTime.Now;
        }

        public override DateTime UpdateOnAccess(DateTime oldMetadata)
        {
            return DateTime.Now;
        }
    }
}
