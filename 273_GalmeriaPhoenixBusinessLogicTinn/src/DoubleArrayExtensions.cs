using System;
#nullable enable

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// An extra simple "LINQ"-like extensions methods for more readable mathematical operations
    /// on double[] arrays.
    /// </summary>
    public static class DoubleArrayExtensions
    {
        /// <summary>
        /// Create a double array of <paramref name="count"/> with values set to <paramref name="value"/>.
        /// </summary>
        /// <param name="value">Value to set in the new array.</param>
        /// <param name="count">Number of values in the new array.</param>
        /// <returns>Resulting array.</returns>
        /// <exception cref="ArgumentOutOfRangeException">thrown when <paramref name="count"/> is lower than zero.</exception>
        public static double[] Create(double value, int count)
        {
            // A zero count is allowed and gives an empty array.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count), "count cannot be negative");
            }

            var result = new double[count];

            for (var i = 0; i < count; ++i)
            {
                result[i] = value;
            }

            return result;
        }
        /// <summary>
        /// Adds <paramref name="value"/> to each of the elements in <paramref name="source"/>.
        /// </summary>
        /// <param name="source">Array to change.</param>
        /// <param name="value">Value to add to each element in <paramref name="source"/>.</param>
        /// <exception cref="ArgumentNullException">thrown if <paramref name="source"/> is null.</exception>
        public static void AddInPlace(this double[] source, double value)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Changes the caller's array; an empty array is left as it is.
            var count = source.Length;

            for (var index = 0; index < count; ++index)
            {
                source[index] += value;
            }

        }
        /// <summary>
        /// Adds <paramref name="other"/> to <paramref name="source"/> element-wise.
        /// </summary>
        /// <param name="source">Array to change.</param>
        /// <param name="other">Values to add to each element in <paramref name="source"/>.</param>
        /// <exception cref="ArgumentException">thrown if <paramref name="source"/>'s and <paramref name="other"/>'s length aren't equal.</exception>
        public static void AddInPlace(this double[] source, double[] other)
        {
            // Throws on a null array or on a length mismatch before anything is written, so a
            // failed call leaves the source unchanged.
            var count = CheckArrays(source, other);

            for (var index = 0; index < count; ++index)
            {
                source[index] += other[index];
            }
        }
        /// <summary>
        /// Subtracts <paramref name="other"/> from <paramref name="source"/> element-wise.
        /// </summary>
        /// <param name="source">Array to subtract from.</param>
        /// <param name="other">Array to subtract from <paramref name="source"/>.</param>
        /// <returns>New array, element-wise <paramref name="source"/> - <paramref name="other"/>.</returns>
        /// <exception cref="ArgumentException">thrown if <paramref name="source"/>'s and <paramref name="other"/>'s length aren't equal.</exception>
        public static double[] SubtractArray(this double[] source, double[] other)
        {
            // Result is a new array, for example {5, 3} minus {1, 1} gives {4, 2}, and both inputs
            // stay unchanged.
            var count = CheckArrays(source, other);

            var result = new double[count];

            for (var index = 0; index < count; ++index)
            {
                result[index] = source[index] - other[index];
            }

            return result;
        }
        /// <summary>
        /// Performs <paramref name="transformation"/> on each element of <paramref name="source"/> writing the returned values to a new array. 
        /// </summary>
        /// <param name="source">Array to operate on.</param>
        /// <param name="transformation">Function to perform on each element of <paramref name="source"/>.</param>
        /// <returns>A new array with the transformed values.</returns>
        /// <exception cref="ArgumentNullException">thrown when <paramref name="transformation"/> is null.</exception>
        public static double[]? Map(this double[]? source, Func<double, double> transformation)
        {
            // We are considering the outcome of mapping a source array null is a null returning array.
            if (source == null)
            {
                // A null source gives null even when the transformation is null, because that
                // check comes later.
                return null;
            }

            if (transformation == null)
            {
                throw new ArgumentNullException(nameof(transformation));
            }

            var count = source.Length;

            var result = new double[count];

            for (var index = 0; index < count; ++index)
            {
                result[index] = transformation.Invoke(source[index]);
            }

            return result;
        }
        /// <summary>
        /// Checks for nulls and array length discrepancy.
        /// </summary>
        /// <param name="source">The array.</param>
        /// <param name="other"> The array to compare it to.</param>
        /// <returns> The length.</returns>
        private static int CheckArrays(double[] source, double[] other)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            var length = source.Length;

            if (length != other.Length)
            {
                // Arrays of equal length pass even when empty, giving a count of zero.
                throw new ArgumentException("Incompatible array sizes!");
            }

            return length;
        }
    }
}
