using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace System.Collections.Generic
{
    public static partial class Extensions
    {
        /// <summary>
        /// Enumeration stops at the first item, so at most one element is pulled from a lazy
        /// source.
        /// </summary>
        public static bool IsNullOrEmpty([NotNullWhen(false)] this System.Collections.IEnumerable source)
        {
            if (source is null)
                return true;
            foreach (var item in source)
                return false;
            return true;
        }

        /// <summary>
        /// The index is zero-based and counts items in enumeration order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action) =>
            source.Select((value, index) => (value, index)).ForEach(v => action(v.value, v.index));

        /// <summary>
        /// Iterates an IEnumerable, running the <paramref name="action"/> function for each.
        /// Asynchronous lambdas (such as the one passed into Task.Run) should not be used here since
        /// ForEach does not await the lambda. Instead, use ForEachAsync.
        /// Example: <code>myList.ForEach(async (item) => await Task.Delay(2000));</code>
        /// This example will will run a ton of Delay tasks in parallel.
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="action">The function that is called for each item</param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Iterates an IEnumerable asynchronously, awaiting the <paramref name="task"/> function for each.
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="task">The function that is called for each item</param>
        public static async Task ForEachAsync<T>(this IEnumerable<T> source, Func<T, Task> task)
        {
            foreach (var item in source)
                await task(item);
        }

        /// <summary>
        /// Iterates an IEnumerable asynchronously, running the <paramref name="task"/> function for each.
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="task">The function that is called for each item</param>
        public static Task ForEachParallelAsync<T>(this IEnumerable<T> source, Func<T, Task> task)
            => Task.WhenAll(source.Select(task));

        /// <summary>
        /// Iterates an IEnumerable asynchronously, running the <paramref name="task"/> function for each in
        /// parallel, and returning an array of all the task values
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="task">The function that is called for each item</param>
        public static Task<TResult[]> ForEachParallelAsync<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> task)
            => Task.WhenAll(source.Select(task));

        /// <summary>
        /// Unwrap a generic IEnumerable of Nullable types and retrieve a new IEnumerable of the such (nullable shells removed)
        /// Only include filled out values
        /// </summary>
        public static IEnumerable<T> WithValue<T>(this IEnumerable<T?> source) where T : struct
        {
            return source
                .Where(x => x.HasValue)
                .Select(x => x!.Value);
        }
        /// <summary>
        /// Unwrap a generic IEnumerable of Nullable types and retrieve a new IEnumerable of the such (nullable shells removed)
        /// Only include filled out values
        /// </summary>
        public static IEnumerable<T> WithValue<T>(this IEnumerable<T> source) where T : class
        {
            return source
                .Where(x => x is not null)
                .Select(x => x!);
        }

        /// <summary>
        /// Calculate the set difference between two IEnumerables using a <paramref name="keySelector"/> to determine equality
        /// </summary>
        public static IEnumerable<T> ExceptBy<T, TKey>(this IEnumerable<T> source, IEnumerable<T> other, Func<T, TKey> keySelector)
        {
            // Every element of other is checked for each source element, so other is enumerated
            // once per source element. Pass a materialised collection. Duplicates within source
            // are all kept, and source order is preserved.
            return source.Where(sourceElement => !other.Any(otherElement =>
                keySelector(sourceElement).Equals(keySelector(otherElement))));
        }

        /// <summary>
        /// Try to select from IEnumerable, and if selection throws exception, then just return default value
        /// </summary>
        public static IEnumerable<TResult> TrySelect<T, TResult>(
            this IEnumerable<T> source,
            Func<T, TResult> selector,
            TResult defaultValue = null) where TResult : class
        {
            // This is lazy, so the selector runs again, with exceptions swallowed again, on every
            // enumeration.
            return source.Select(value =>
            {
                try
                {
                    return selector(value);
                }
                catch
                {
                    return defaultValue;
                }
            });
        }

        /// <summary>
        /// Iterate an enumerable awaiting selector of each item and return a new IEnumerable
        /// </summary>
        public static async Task<IEnumerable<TResult>> SelectAsync<T, TResult>(
            this IEnumerable<T> source,
            Func<T, Task<TResult>> selector)
        {
            // Items are awaited one after another, so no two selectors overlap and the results
            // keep source order.
            var resultList = new List<TResult>();
            await source.ForEachAsync(async x => resultList.Add(await selector(x)));
            return resultList;
        }

        /// <summary>
        /// Call select on a Task of IEnumerable
        /// </summary>
        public static async Task<IEnumerable<TResult>> SelectAsync<T, TResult>(
            this Task<IEnumerable<T>> source,
            Func<T, TResult> selector)
        {
            var ex = await source;
            return ex.Select(selector);
        }

        /// <summary>
        /// Pop the first element in a list and return that element
        /// </summary>
        public static T PopFirst<T>(this IList<T> source) where T : class?
        {
            // An empty list yields null, which looks the same as a stored null first item.
            if (source.None())
                return null;

            var first = source[0];
            // RemoveAt(0) shifts every remaining item down by one.
            source.RemoveAt(0);
            return first;
        }

        /// <summary>
        /// Like the IEnumerable.Range[Func[Int32, T]] but with C# ranges / Enumerables (use LINQ together with this method for transforms)
        /// </summary>
        public static IEnumerable<long> Range(long from, long to)
        {
            // Both bounds are inclusive, so Range(2, 4) yields 2, 3, 4. When from is greater than
            // to, nothing is yielded.
            for (var i = from; i <= to; i++)
                yield return i;
        }

        /// <summary>
        /// Add up the time spans in an IEnumerable through a selector, since .Sum doesn't handle time spans properly
        /// </summary>
        public static TimeSpan Sum<T>(this IEnumerable<T> source, Func<T, TimeSpan> selector)
        {
            // Starting from TimeSpan.Zero makes an empty source sum to zero. Going past
            // TimeSpan.MaxValue throws OverflowException.
            return source.Aggregate(TimeSpan.Zero, (x, y) => x.Add(selector(y)));
        }

        /// <summary>
        /// Replace an item in a List and return the list with the replaced item
        /// </summary>
        public static List<T> ReplaceAt<T>(this List<T> target, int index, T value)
        {
            // The change is made to a copy, so target itself is left unchanged. The index must be
            // within 0..Count-1, or RemoveAt throws.
            var list = new List<T>(target);
            list.RemoveAt(index);
            list.Insert(index, value);

            return list;
        }

        /// <summary>
        /// Used to create a type from a source of enumerable items
        /// </summary>
        /// <typeparam name="TResult">The result type to create</typeparam>
        /// <typeparam name="TSource">The source type in the enumerable items</typeparam>
        /// <param name="source">The IEnumerable items that is the creation source</param>
        /// <param name="creator">The function that creates the result type, from the source data</param>
        public static TResult To<TResult, TSource>(this IEnumerable<TSource> source,
            Func<IEnumerable<TSource>, TResult> creator)
        {
            return creator(source);
        }

        public static bool Exists<T>(this T[] source, Predicate<T> match) => Array.Exists(source, match);
        /// <summary>
        /// When nothing matches, this returns default(T). For value types that cannot be told apart
        /// from a matching default element.
        /// </summary>
        public static T? Find<T>(this T[] source, Predicate<T> match) => Array.Find(source, match);
    }
}
