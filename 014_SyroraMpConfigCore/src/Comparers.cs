using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Provides static methods to compare objects, arrays, lists etc.
/// </summary>
public static class Comparers
{
    /// <summary>
    /// Compares two list of the same type
    /// </summary>
    public static bool ArrayEquals<TSource, TKey>(
        IEnumerable<TSource>? left,
        IEnumerable<TSource>? right,
        Func<TSource, TKey> keySelector,
        IEqualityComparer<TSource>? comparer = null)
    {
        // Exactly one null gives false, and both null give true. Otherwise both sides are sorted
        // by key and compared pairwise, so order is ignored but duplicates count: {2,1,1} equals
        // {1,1,2} but not {1,2,2}.
        return !((left == null) ^ (right == null)) && (left == null || Enumerable.SequenceEqual(left.OrderBy(keySelector), right.OrderBy(keySelector), comparer));
    }

    /// <summary>
    /// Compares two list of the same type
    /// </summary>
    public static bool ArrayEquals<TSource>(IEnumerable<TSource>? left, IEnumerable<TSource>? right)
    {
        return ArrayEquals(left, right, x => x);
    }

    /// <summary>
    /// Compares two strings whether they are equal. 
    /// </summary>
    /// <remarks>
    /// To be used whenever string.Equals() or Convert.ToString() == Convert.ToString() would be used in the MPConfigProcess to prevent IndexOutOfRangeException.
    /// In the test framework, the MPConfigProcess is not present and IndexOutOfRangeExceptions may occur.
    /// </remarks>
    public static bool StringsEqual(string? value1, string? value2)
    {
        // Null and empty strings count as equal; anything else needs an ordinal, case-sensitive
        // match.
        return (string.IsNullOrEmpty(value1) && string.IsNullOrEmpty(value2)) || string.Equals(value1, value2);
    }
}
