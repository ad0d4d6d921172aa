using System;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Division and comparison helpers for logged counter values.
    /// </summary>
    internal static class NumericExtensions
    {
        private const double Tolerance = 1e-9;

        /// <summary>
        /// Divides, or gives null when the divisor is zero.
        /// </summary>
        public static double? SafeDiv(this double dividend, double divisor) => divisor == 0 ? null : dividend / divisor;

        public static double? SafeDiv(this ulong dividend, double divisor) => ((double)dividend).SafeDiv(divisor);

        public static double? SafeDiv(this int dividend, double divisor) => ((double)dividend).SafeDiv(divisor);

        /// <summary>
        /// Equality within a small tolerance.
        /// </summary>
        public static bool Equal(this double value, double other) => Math.Abs(value - other) < Tolerance;
    }
}
