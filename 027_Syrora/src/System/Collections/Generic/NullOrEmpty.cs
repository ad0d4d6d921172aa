/*
 * True for a null collection or one whose Count is zero.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Collections.Generic
{
    public static class NullOrEmpty
    {
        public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this IReadOnlyCollection<T>? input) => input is null || input.Count == 0;
    }
}
