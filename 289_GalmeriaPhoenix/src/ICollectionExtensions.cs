using System.Collections.Generic;

namespace Galmeria.Phoenix
{
    /// <summary>
    /// Extensions of collections.
    /// </summary>
    public static class ICollectionExtensions
    {
        /// <summary>
        /// True when the collection is null or holds no element.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
