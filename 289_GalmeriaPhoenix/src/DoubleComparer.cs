namespace Galmeria.Phoenix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides functions to compare doubles with a certain precision
    /// </summary>
    public class DoubleComparer : IEqualityComparer<double>, IComparer<double>
    {
        private const int DefaultFractionalDigits = 3;

        private readonly int fractionalDigits;
        /// <summary>
        /// This initial value only matters for the tolerance constructor, which overwrites it
        /// anyway; fractionalDigits then stays 0.
        /// </summary>
        private readonly double tolerance = 0.001; // DefaultFractionalDigits

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleComparer" /> class.
        /// </summary>
        /// <param name="fractionalDigits">Number of significant fractional digits</param>
        /// <remarks>3 fractional digit (default) = 10 ^ -3</remarks>
        public DoubleComparer(int fractionalDigits = DefaultFractionalDigits)
        {
            this.fractionalDigits = fractionalDigits;

            // Example: 3 digits gives 1 / 10^3 = 0.001, and 2 digits gives 0.01.
            this.tolerance = 1 / Math.Pow(10, this.fractionalDigits);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleComparer" /> class.
        /// </summary>
        /// <param name="tolerance">Maximum difference below which two values are considered equal</param>
        public DoubleComparer(double tolerance)
        {
            this.tolerance = tolerance;
        }

        /// <summary>
        /// Determines whether two values are NearlyEqual based on the tolerance applied to this instance.
        /// </summary>
        /// <param name="x">First value</param>
        /// <param name="y">Second value</param>
        /// <returns>True if the values are NearlyEqual otherwise false</returns>
        public bool Equals(double x, double y)
        {
            // Strict less-than: with tolerance 0.001, 1.0 and 1.001 can come out unequal. NaN is
            // never equal to anything, NaN included.
            return Math.Abs(x - y) < tolerance;
        }

        /// <summary>
        /// Determines whether two values are NearlyEqual based on the tolerance applied to this instance.
        /// </summary>
        /// <param name="x">First array</param>
        /// <param name="y">Second arrray</param>
        /// <returns>True if the values are NearlyEqual otherwise false</returns>
        public bool Equals(double[] x, double[] y)
        {
            // The same reference, including both null, counts as equal.
            if (x == y)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Lengths must match before elements are compared pairwise, so y[i] stays in range.
            return x.Length == y.Length && !x.Where((t, i) => !this.Equals(t, y[i])).Any();
        }

        /// <summary>
        /// Determines whether two values are NearlyEqual based on the tolerance applied to this instance.
        /// </summary>
        /// <param name="x">First array</param>
        /// <param name="y">Second arrray</param>
        /// <returns>True if the values are NearlyEqual otherwise false</returns>
        public bool Equals(double[][] x, double[][] y)
        {
            if (x == y)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Each row is compared with the double[] overload, so null rows only match null rows.
            return x.Length == y.Length && !x.Where((t, i) => !this.Equals(t, y[i])).Any();
        }

        /// <summary>
        /// Gets the hashcode for the parsed value
        /// </summary>
        /// <param name="obj">Value as object</param>
        /// <returns></returns>
        public int GetHashCode(double obj)
        {
            // The hash ignores the tolerance, so values that count as equal can hash differently;
            // don't rely on this comparer as a dictionary key comparer.
            return obj.GetHashCode();
        }

        /// <summary>
        /// Compares x to y
        /// </summary>
        /// <param name="x">First value</param>
        /// <param name="y">Second value</param>
        /// <returns>A negative number if x less than y, 0 if equal, a positive number if x is greater than y
        /// Double.NaN is treated as the smallest number.</returns>
        public int Compare(double x, double y)
        {
            // Values within the tolerance sort as equal before any ordering is tried.
            if (this.Equals(x, y))
            {
                return 0;
            }

            if (x < y)
            {
                return -1;
            }

            if (x > y)
            {
                return 1;
            }

            // Reached only when some comparison involved NaN, which makes every < and > false; NaN
            // sorts below every number, and two NaNs compare equal.
            if (double.IsNaN(x))
            {
                if (!double.IsNaN(y))
                {
                    return -1;
                }
                return 0;
            }

            // Here y is NaN and x is not, so x sorts above it.
            return 1;
        }
    }
}
