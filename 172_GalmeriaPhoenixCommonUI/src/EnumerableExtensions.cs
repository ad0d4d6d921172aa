/*
 * Tells whether an untyped sequence is null or has no items, reading a collection's Count and
 * otherwise pulling at most one item.
 */
using System.Collections;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Emptiness of an untyped sequence (e.g. an ItemsSource).
    /// </summary>
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty(this IEnumerable source)
        {
            if (source == null)
            {
                return true;
            }

            if (source is ICollection collection)
            {
                return collection.Count == 0;
            }

            // Any other sequence is probed with a single MoveNext, and its enumerator is disposed
            // if it is disposable.
            var enumerator = source.GetEnumerator();
            try
            {
                return !enumerator.MoveNext();
            }
            finally
            {
                (enumerator as System.IDisposable)?.Dispose();
            }
        }
    }
}
