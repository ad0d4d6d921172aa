/*
 * Computes how many bits a property needs when packed into a bit stream. Numeric kinds get enough
 * bits to hold the span between their minimum and maximum, scaled by the decimal precision.
 * Booleans take one bit, and strings take either their fixed byte budget or enough bits to index
 * their list of allowed values. BitLength turns a positive count into a bit width using a base-2
 * logarithm plus a correction step.
 */
using System;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal class BitSizeCalculator : IBitSizeCalculator
    {
        private static readonly double factorBaseTwo = 1d / Math.Log(2);

        public int Calculate(PropertyType type, double minValue, double maxValue, int precision, string[] restrictions, int maxBytes)
        {
            switch (type.Kind)
            {
                case KindType.Double:
                case KindType.Int:
                    // Scaling turns decimals into whole steps, e.g. min 0, max 2.55, precision 2
                    // gives factor 100 and span 255, which BitLength sizes as 8 bits.
                    var factor = Math.Pow(10, precision);
                    var valueSpan = Math.Round((maxValue - minValue) * factor);
                    // A zero span, where min equals max, still reserves one bit, since BitLength
                    // of 0 would take the log of zero.
                    if (valueSpan == 0) { return 1; }
                    return BitLength(valueSpan);
                case KindType.Boolean:
                    return 1;
                case KindType.String:
                    if (maxBytes <= 0)
                    {
                        return Calculate(restrictions);
                    }
                    return maxBytes * 8;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }

        public int Calculate(string[] strings)
        {
            var lastIndex = strings.Length - 1;
            // A single allowed value gives index 0, which is raised to 1 so the field still takes
            // one bit; e.g. 4 values give last index 3 and 2 bits.
            if (lastIndex == 0) { lastIndex = 1; }
            return BitLength(lastIndex);
        }

        internal static int BitLength(double valueSpan)
        {
            var log2 = Log2(valueSpan);
            var bits = (int)(1 + log2);
            // Corrects a logarithm that falls just below a whole number: for an exact power such
            // as 8, log2 may come out as 2.999…, giving 3 bits, and 2^3 <= 8 raises it to the
            // needed 4.
            if (Math.Pow(2, bits) <= valueSpan) { bits++; }
            return bits;
        }

        /// <summary>
        /// Calculates log base 2 of supplied value
        /// </summary>
        private static double Log2(double valueSpan)
        {
            // Base e log
            var logBaseE = Math.Log(valueSpan);

            // Base 2 log function
            var log2 = factorBaseTwo * logBaseE;

            return log2;
        }
    }
}
