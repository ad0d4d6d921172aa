/*
 * Compares sequences regardless of element order by sorting both on a key first, and compares
 * strings treating null and empty alike.
 */
namespace Syrora.MpConfig;

using System;
using System.Collections.Generic;
using System.Linq;

internal static class Comparers
{
    public static bool ArrayEquals<TSource, TKey>(IEnumerable<TSource> left, IEnumerable<TSource> right, Func<TSource, TKey> keySelector, IEqualityComparer<TSource> comparer = null)
    {
        // Exactly one null side means unequal; both null count as equal below.
        if ((left is null) ^ (right is null))
        {
            return false;
        }

        if (left is null)
        {
            return true;
        }

        // Sorting first makes {b, a} equal {a, b}; duplicates still count, and a null comparer
        // means default equality.
        return left.OrderBy(keySelector).SequenceEqual(right.OrderBy(keySelector), comparer);
    }

    public static bool ArrayEquals<TSource>(IEnumerable<TSource> left, IEnumerable<TSource> right)
    {
        return ArrayEquals(left, right, x => x);
    }

    public static bool StringsEqual(string value1, string value2)
    {
        return (string.IsNullOrEmpty(value1) && string.IsNullOrEmpty(value2)) || string.Equals(value1, value2);
    }
}
