/*
 * Compares doubles with an absolute tolerance of 10 to the power of minus fractionalDigits. It
 * offers equality for single values, arrays and jagged arrays, plus an ordering that treats near
 * values as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.HearingInstrumentCore
{
    public class DoubleComparer : IEqualityComparer<double>, IComparer<double>
    {
        private const int DefaultFractionalDigits = 3;
        private readonly double tolerance;

        public DoubleComparer(int fractionalDigits = DefaultFractionalDigits)
        {
            // With the default of 3 digits the tolerance is 0.001, so 1.0 and 1.0005 compare
            // equal.
            tolerance = 1d / Math.Pow(10, fractionalDigits);
        }

        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) < tolerance;
        }

        public bool Equals(double[] x, double[] y)
        {
            return !x
                .Where((t, i) => !Equals(t, y[i]))
                .Any();
        }

        /// <summary>
        /// Each row is compared with the double[] overload, one element at a time.
        /// </summary>
        public bool Equals(double[][] x, double[][] y)
        {
            return !x
                .Where((t, i) => !Equals(t, y[i]))
                .Any();
        }

        public int GetHashCode(double obj)
        {
            return obj.GetHashCode();
        }

        public int Compare(double x, double y)
        {
            if (Equals(x, y)) return 0;

            if (x < y) return -1;

            if (x > y) return 1;

            // This is reached only when the two values are not ordered, that is when one or both
            // are NaN. A NaN x against a number gives -1, two NaNs give 0, and a number x against
            // a NaN y gives 1.
            if (double.IsNaN(x))
            {
                if (!double.IsNaN(y)) return -1;
                else return 0;
            }

            return 1;
        }
    }
}
