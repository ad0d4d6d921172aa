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

        /// <summary>
        /// Adds the items to the collection one by one, in their order (174's fine-tuning assistant and demo troubleshooting fill
        /// their observable collections so).
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
