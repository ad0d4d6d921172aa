/*
 * Immutable struct whose inclusive ends are compared through IComparable<T>. The default value has
 * null ends, so it is empty and contains nothing.
 */
namespace GALMERIA.RemoteAssistance.Common
{
    using System;

    /// <summary>
    /// An inclusive range of versions (or other comparable values); <see cref="Empty"/> has no ends.
    /// </summary>
    public readonly struct Range<T> where T : class, IComparable<T>
    {
        public static Range<T> Empty => default;

        public Range(T single)
            : this(single, single)
        {
        }

        public Range(T from, T to)
        {
            From = from;
            To = to;
        }

        public T From { get; }

        public T To { get; }

        public bool IsEmpty => From == null || To == null;

        public bool Contains(T value)
        {
            // For example, [1.0, 2.0] contains 1.0 and 2.0 but not 2.1. A null value, an empty
            // range, or a range with From greater than To always gives false.
            return !IsEmpty && value != null && From.CompareTo(value) <= 0 && To.CompareTo(value) >= 0;
        }

        public override string ToString()
        {
            return IsEmpty ? "[]" : $"[{From}, {To}]";
        }
    }
}
