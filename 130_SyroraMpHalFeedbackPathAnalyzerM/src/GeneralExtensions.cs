using System;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    public static class GeneralExtensions
    {
        /// <summary>Divides each element of <paramref name="dividend"/> by the corresponding element of <paramref name="divisor"/>.</summary>
        /// <exception cref="ArgumentException">Thrown when the vector dimensions do not match.</exception>
        /// <param name="dividend">The vector which is divided by the divisor.</param>
        /// <param name="divisor">The vector of divisors.</param>
        public static void Divide(this Complex[] dividend, Complex[] divisor)
        {
            if (dividend.Length != divisor.Length)
            {
                throw new ArgumentException("Vector dimensions do not match.", nameof(dividend));
            }

            for (int ci = 0; ci < dividend.Length; ci++)
            {
                dividend[ci] = Complex.Divide(dividend[ci], divisor[ci]);
            }
        }

        /// <summary>Divides each element in <paramref name="dividend"/> by <paramref name="divisor"/>.</summary>
        /// <param name="dividend">The vector which is divided by the divisor.</param>
        /// <param name="divisor">The divisor.</param>
        public static void Divide(this Complex[] dividend, Complex divisor)
        {
            for (int ci = 0; ci < dividend.Length; ci++)
            {
                dividend[ci] = Complex.Divide(dividend[ci], divisor);
            }
        }

        /// <summary>Returns the real part of each element in <paramref name="vector"/>.</summary>
        /// <param name="vector">The collection to project.</param>
        /// <returns>A <see cref="double"/> vector consisting of the real part of each element in the <paramref name="vector"/>.</returns>
        public static double[] GetReal(this Complex[] vector)
        {
            return vector.Select(c => c.Real).ToArray();
        }

        /// <summary>Returns the imaginary part of each element in <paramref name="vector"/>.</summary>
        /// <param name="vector">The collection to project.</param>
        /// <returns>A <see cref="double"/> vector consisting of the imaginary part of each element in the <paramref name="vector"/>.</returns>
        public static double[] GetImaginary(this Complex[] vector)
        {
            return vector.Select(c => c.Imaginary).ToArray();
        }

        /// <summary>Constructs a complex vector from a double vector by filling 0-values to the imaginary part of the complex numbers.</summary>
        /// <param name="vector">The double vector to convert.</param>
        /// <param name="length">The vector dimension of the output. Default value is 0, which does not zero-pad the vector.</param>
        /// <returns>The <see cref="Complex"/> vector constructed from <paramref name="vector"/>.</returns>
        public static Complex[] GetComplexVector(this double[] vector, int length = 0)
        {
            if (length == 0)
            {
                length = vector.Length;
            }

            // Example: [1, 2] with length 4 gives 1, 2, 0, 0, all with zero imaginary part.
            return Enumerable.Range(0, length).Select(n => new Complex(n < vector.Length ? vector[n] : 0, 0)).ToArray();
        }

        /// <summary>Returns the magnitude of each element in <paramref name="vector"/>.</summary>
        /// <param name="vector">The vector to project.</param>
        /// <returns>A <see cref="double"/> vector consisting of the magnitude of each element in <paramref name="vector"/>.</returns>
        public static double[] Abs(this Complex[] vector)
        {
            return vector.Select(c => c.Magnitude).ToArray();
        }
    }
}
