/*
 * Holds an ordered pair of comparable values with value equality: the constructor swaps its
 * arguments when needed so From is not greater than To, and Equals, hashing and both operators
 * compare the two ends.
 */
using System.Collections.Generic;

namespace System
{
    public readonly struct Range<T> : IEquatable<Range<T>> where T : IComparable
    {
        public Range(T point1, T point2)
        {
            // Example: Range(7, 3) stores From 3 and To 7, so it equals Range(3, 7).
            if (point1.CompareTo(point2) <= 0)
            {
                From = point1;
                To = point2;
            }
            else
            {
                From = point2;
                To = point1;
            }
        }

        public T From { get; }
        public T To { get; }

        public override bool Equals(object? obj) 
            => obj is Range<T> range 
            && Equals(range);

        public bool Equals(Range<T> other) 
            => EqualityComparer<T>.Default.Equals(From, other.From) && 
               EqualityComparer<T>.Default.Equals(To, other.To);

        public override int GetHashCode() 
            => HashCode.Combine(From, To);

        public static bool operator ==(Range<T> a, Range<T> b)
            => a.Equals(b);

        public static bool operator !=(Range<T> a, Range<T> b)
            => !a.Equals(b);
    }
}
