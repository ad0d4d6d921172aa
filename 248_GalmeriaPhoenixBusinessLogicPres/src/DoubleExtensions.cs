using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// "Returns minimum value"
        /// </summary>
        /// <param name="list">"list of values" </param>
        /// <returns>"A reference to the minimum value."</returns>
        public static double Min(this DoubleComparer comparer, params double[] list)
        {
            // Comparisons go through the comparer, so values it treats as equal keep the earlier
            // one. The first element always wins a tie.
            if (comparer is null)
            {
                throw new PrescriptionException("Min - Cannot use method when arg comparer is null");
            }

            if (list.IsNullOrEmpty())
            {
                throw new PrescriptionException("Min - Cannot get minimum of null/empty list");
            }

            var current = list[0];
            // Only a Compare result of exactly -1 counts as smaller. A comparer that returns other
            // negative numbers would never pick a new minimum.
            return list.Aggregate(current, (current1, v) => comparer.Compare(v, current1) == -1 ? v : current1);
        }

        /// <summary>
        /// "Returns maximum value"
        /// </summary>
        /// <param name="list">"list of values" </param>
        /// <returns>"A reference to the maximum value."</returns>
        public static double Max(this DoubleComparer comparer, params double[] list)
        {
            if (comparer is null)
            {
                throw new PrescriptionException("Max - Cannot use method when arg comparer is null");
            }

            if (list.IsNullOrEmpty())
            {
                throw new PrescriptionException("Max - Cannot get minimum of null/empty list");
            }

            var current = list[0];
            // Only a Compare result of exactly 1 counts as larger, the same as in Min.
            return list.Aggregate(current, (current1, v) => comparer.Compare(v, current1) == 1 ? v : current1);
        }

        /// <summary>
        /// These checks rely on the comparer returning exactly -1, 0 or 1.
        /// </summary>
        public static bool IsLessThan(this DoubleComparer comparer, double a, double b) => comparer.Compare(a, b) == -1;

        public static bool IsLessOrEqualTo(this DoubleComparer comparer, double a, double b) => comparer.Compare(a, b) <= 0;

        public static bool IsGreaterThan(this DoubleComparer comparer, double a, double b) => comparer.Compare(a, b) == 1;

        /// <summary>
        /// A regular round to an integer value.
        /// Warning: Beware using this method to round dB values. This is likely to introduce an error.
        /// </summary>
        /// <param name="value">The value to round.</param>
        /// <param name="midpointRounding">Defines how midpoint values are handled during rounding.</param>
        public static double Round(this double value, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
        {
            return Math.Round(value, midpointRounding);
        }

        /// <summary>
        /// Special rounding method for dB values.
        /// </summary>
        /// <remarks>
        /// Due to floating point inaccuracy a human readable dB value may be stored slightly off its intended value.
        /// The value is therefore first rounded to 10 decimals, then shifted by 1000 dB and rounded to an integer,
        /// so that midpoints are rounded upwards for values above -1000 dB.
        /// </remarks>
        public static double DbRound(this double value)
        {
            // Rounding to 10 decimals first turns values such as 2.4999999999999996 into 2.5.
            // Adding 1000 keeps values above -1000 positive, so AwayFromZero rounds midpoints
            // upward, for example -2.5 gives 997.5, then 998, then -2.
            var scaled_1000 = Math.Round(value, 10, MidpointRounding.AwayFromZero) + 1000;
            // Below -1000 dB the shifted value is negative and midpoints round downward, for
            // example -1002.5 gives -1003.
            return Math.Round(scaled_1000, MidpointRounding.AwayFromZero) - 1000;
        }
    }
}
