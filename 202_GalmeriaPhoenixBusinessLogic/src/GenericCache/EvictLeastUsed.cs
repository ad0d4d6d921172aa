namespace Galmeria.Phoenix.BusinessLogic.GenericCache
{
    /// <summary>
    /// Evicts the items that have been accessed the fewest times.
    /// </summary>
    public class EvictLeastUsed : SimpleEvictionStrategyBase<int>
    {
        /// <summary>
        /// The metadata is an access count, so entries accessed the fewest times sort first and are
        /// evicted first.
        /// </summary>
        public EvictLeastUsed(int maxCacheSize = 10, int sizeAfterEviction = int.MaxValue)
            : base(maxCacheSize, sizeAfterEviction)
        {
        }

        public override int GetInitialMetadata()
        {
            return 0;
        }

        /// <summary>
        /// Can overflow after int.MaxValue accesses, turning negative and making the entry look
        /// least used.
        /// </summary>
        public override int UpdateOnAccess(int oldMetadata)
        {
            return oldMetadata + 1;
        }
    }
}
