// Own code: element-wise helpers and the linear interpolation the transformation's files call that no part holds.
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal static class AcousticalArrayExtensions
    {
        public static double[] Div(this double[] values, double divisor) => values.Select(value => value / divisor).ToArray();

        public static double[] Add(this double[] values, double[] other) => values.Zip(other, (a, b) => a + b).ToArray();

        /// <summary>
        /// The base raised to each value (power sums: 10^(level/10)).
        /// </summary>
        public static double[] Pow(this double[] exponents, double @base) => exponents.Select(exponent => System.Math.Pow(@base, exponent)).ToArray();

        public static double[] Log10(this double[] values) => values.Select(System.Math.Log10).ToArray();

        public static double[] Multiply(this double[] values, double factor) => values.Select(value => value * factor).ToArray();
    }

    internal static class MathLib
    {
        /// <summary>
        /// The value at x on the line through (x0, y0) and (x1, y1).
        /// </summary>
        public static double LinearInterpolate(double x0, double y0, double x1, double y1, double x) =>
            x1 == x0 ? y0 : y0 + (y1 - y0) * (x - x0) / (x1 - x0);
    }
}
