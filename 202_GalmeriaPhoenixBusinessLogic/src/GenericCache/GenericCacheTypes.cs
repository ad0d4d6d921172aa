using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.GenericCache
{
    /// <summary>
    /// Policy deciding which cache items expire first.
    /// </summary>
    public enum ExpiryPolicy
    {
        /// <summary>
        /// The oldest items expire first.
        /// </summary>
        Oldest,

        /// <summary>
        /// The least used items expire first.
        /// </summary>
        LeastUsed
    }

    /// <summary>
    /// Strategy deciding which cache items are evicted, based on metadata kept per item.
    /// </summary>
    /// <typeparam name="TMetadata">Type of the metadata kept per item.</typeparam>
    public interface IEvictionStrategy<TMetadata>
    {
        /// <summary>
        /// Returns the metadata of a newly added item.
        /// </summary>
        TMetadata GetInitialMetadata();

        /// <summary>
        /// Returns the metadata of an item after it has been accessed.
        /// </summary>
        /// <param name="oldMetadata">metadata before the access</param>
        TMetadata UpdateOnAccess(TMetadata oldMetadata);

        /// <summary>
        /// Returns the keys of the items to evict.
        /// </summary>
        /// <param name="items">the cached items with their metadata</param>
        IEnumerable<TKey> GetItemsToEvict<TKey>(IReadOnlyList<(TKey Key, TMetadata Metadata)> items);
    }
}
