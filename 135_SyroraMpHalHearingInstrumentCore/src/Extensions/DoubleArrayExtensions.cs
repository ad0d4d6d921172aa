using System;
using System.Linq;

namespace Syrora.MpHal.HearingInstrumentCore.Extensions
{
    public static class DoubleArrayExtensions
    {
        /// <summary>
        /// Makes a new, cheap copy of the given array (memory-block copy)
        /// </summary>
        /// <param name="doubleArray">
        /// Array to make a copy of
        /// </param>
        /// <returns>
        /// A copy of the array
        /// </returns>
        public static double[] Copy(this double[] doubleArray)
        {
            var result = new double[doubleArray.Length];
            // BlockCopy counts bytes, so the length is multiplied by sizeof(double).
            Buffer.BlockCopy(doubleArray, 0, result, 0, doubleArray.Length * sizeof(double));
            return result;
        }

        /// <summary>
        /// Gives evenly spaced values from start to stop, both included. For example, 0 to 10 with
        /// 5 items gives 0, 2.5, 5, 7.5, 10.
        /// </summary>
        public static double[] LinSpace(int start, int stop, int numberOfArrayItems)
        {
            if (stop == start) return Enumerable.Repeat((double)start, numberOfArrayItems).ToArray();

            var step = (stop - start) / ((numberOfArrayItems - 1) * 1.0);
            var result = new double[numberOfArrayItems];
            // The endpoints are set directly so that stop is exact and free of rounding from step.
            result[0] = start;
            result[numberOfArrayItems - 1] = stop;

            for (var i = 1; i < numberOfArrayItems - 1; i++)
            {
                result[i] = i * step + start;
            }

            return result;
        }
    }
}
