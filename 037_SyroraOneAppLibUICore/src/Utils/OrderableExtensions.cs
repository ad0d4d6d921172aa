namespace Syrora.OneApp.Lib.UI.Core.Utils;

/// <summary>
/// Extensions for <see cref="IEnumerable{TResult}"/>
/// Provides extension methods for working with orderable sequences
///
/// Note:
/// When we order a <see cref="IEnumerable{TResult}"/>
/// it will be ordered by the property the call has made, which may not form correspondence as
/// OrderByDescending(p => p.MyEnum) =/= OrderByDescending(p => p.MyInt)
/// The following extension method will bring the IEnumerable to the order of the
/// second <see cref="IEnumerable{TKey}"/> 
/// </summary>
public static class OrderableExtensions
{
    /// <summary>
    /// Lazily walks items once, yielding them in expectedOrder. Items whose keys are not listed
    /// come last. Example: keys [C, A, B] with order [A, B] give A and B, then the buffered C.
    /// </summary>
    public static IEnumerable<TResult> OrderAlike<TResult, TKey>
    (
        this IEnumerable<TResult> items,
        IEnumerable<TKey> expectedOrder,
        Func<TResult, TKey> keySelector)
    {
        var notOrderedItems = new Dictionary<TKey, TResult>();
        // Null items are removed before any key is read.
        using var itemEnumerator = items.Where(x => x is not null).GetEnumerator();
        foreach (TKey key in expectedOrder)
        {
            if (notOrderedItems.TryGetValue(key, out var missingItem))
            {
                notOrderedItems.Remove(key);
                yield return missingItem;
                continue;
            }

            // Items passed over while searching for a key are buffered for later keys. A key
            // missing from items buffers all remaining items.
            while (itemEnumerator.MoveNext())
            {
                var item = itemEnumerator.Current;
                var itemKey = keySelector(item);
                
                // An item with a null key is dropped and never yielded.
                if (itemKey is null)
                {
                    continue;
                }
                
                if (itemKey.Equals(key))
                {
                    yield return item;
                    break;
                }

                // Add throws if two buffered items share a key.
                notOrderedItems.Add(itemKey, item);
            }
        }

        foreach (var item in notOrderedItems)
        {
            yield return item.Value;
        }

        notOrderedItems.Clear();

        while (itemEnumerator.MoveNext())
        {
            yield return itemEnumerator.Current;
        }
    }
}
