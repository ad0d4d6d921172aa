using System;
using System.Linq;
using System.Numerics;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Fourier transform of FIR coefficients for the frequency response of a feedback path estimate.
    /// </summary>
    internal static class FeedbackPathEstimateMathLib
    {
        /// <summary>
        /// Discrete Fourier transform of <paramref name="values"/> zero-padded (or cut) to
        /// <paramref name="length"/> points: X[k] = sum x[n] e^(-2 pi i k n / length).
        /// </summary>
        public static Complex[] PaddedFastFourierTransform(double[] values, int length)
        {
            var data = Enumerable.Range(0, length).Select(n => new Complex(n < values.Length ? values[n] : 0, 0)).ToArray();
            if ((length & (length - 1)) != 0)
            {
                return Enumerable.Range(0, length)
                    .Select(k => Enumerable.Range(0, length).Aggregate(Complex.Zero, (sum, n) => sum + data[n] * Complex.FromPolarCoordinates(1, -2 * Math.PI * k * n / length)))
                    .ToArray();
            }

            // Iterative radix-2: bit-reversed order, then butterflies of growing size.
            for (int i = 1, j = 0; i < length; i++)
            {
                int bit = length >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }

                j ^= bit;
                if (i < j)
                {
                    (data[i], data[j]) = (data[j], data[i]);
                }
            }

            for (int size = 2; size <= length; size <<= 1)
            {
                var step = Complex.FromPolarCoordinates(1, -2 * Math.PI / size);
                for (int start = 0; start < length; start += size)
                {
                    var w = Complex.One;
                    for (int k = 0; k < size / 2; k++)
                    {
                        var even = data[start + k];
                        var odd = data[start + k + size / 2] * w;
                        data[start + k] = even + odd;
                        data[start + k + size / 2] = even - odd;
                        w *= step;
                    }
                }
            }

            return data;
        }

        /// <summary>Returns the magnitude of each element in <paramref name="vector"/>.</summary>
        public static double[] Abs(this Complex[] vector)
        {
            return vector.Select(c => c.Magnitude).ToArray();
        }
    }
}
