/*
 * Interpolates between two curve points, either on a log10 x scale or linearly. Both methods
 * reject reversed x ranges. When the two x values or the two y values match within 0.00001, they
 * return the first y value, which also keeps the formulas from dividing by zero.
 */
using System;

namespace Syrora.MpHal.HearingInstrumentCore.Extensions
{
    public static class MathLib
    {
        /// <summary>
        /// Five fractional digits give a tolerance of 0.00001.
        /// </summary>
        private static readonly DoubleComparer doubleComparer = new DoubleComparer(5);

        public static double LogInterpolate(double previousXValue, double previousYValue, double nextXValue,
            double nextYValue,
            double interpolateAtXValue)
        {
            if (previousXValue > nextXValue) throw new ArgumentException("Invalid range. Check your curve");

            if (doubleComparer.Equals(previousXValue, nextXValue) || doubleComparer.Equals(previousYValue, nextYValue))
            {
                return previousYValue;
            }

            var xIntervalLogNorm = Math.Log10(nextXValue / previousXValue);
            var logNormWantedXFromPrevious = Math.Log10(interpolateAtXValue / previousXValue);
            // This is the fraction of the interval on a log scale. For example, with (100, 0),
            // (10000, 10) and x = 1000, the interval is log10(100) = 2 and the offset is log10(10)
            // = 1. That gives 0.5, so the result is 5.
            var totalLogNorm = logNormWantedXFromPrevious / xIntervalLogNorm;
            return previousYValue * (1 - totalLogNorm) + nextYValue * totalLogNorm;
        }

        /// <summary>
        /// Performs a linear interpolation between the two given values
        /// </summary>
        /// <param name="previousXValue">Previous X value</param>
        /// <param name="previousYValue">Previous Y value</param>
        /// <param name="nextXValue">Next X value</param>
        /// <param name="nextYValue">Next Y value</param>
        /// <param name="interpolateAtXValue">X value to interpolate at</param>
        /// <returns>The interpolated Y value</returns>
        public static double LinearInterpolate(double previousXValue, double previousYValue, double nextXValue, double nextYValue,
            double interpolateAtXValue)
        {
            if (previousXValue > nextXValue) throw new ArgumentException("Invalid range. Check your curve");

            if (doubleComparer.Equals(previousXValue, nextXValue) || doubleComparer.Equals(previousYValue, nextYValue)) return previousYValue;

            // This is the slope of the line. With (0, 0), (10, 20) and x = 5, m is 2 and the
            // result is 10. The x value is not clamped, so a point outside the range is
            // extrapolated.
            var m = (nextYValue - previousYValue) / (nextXValue - previousXValue);
            return (interpolateAtXValue - previousXValue) * m + previousYValue;
        }
    }
}
