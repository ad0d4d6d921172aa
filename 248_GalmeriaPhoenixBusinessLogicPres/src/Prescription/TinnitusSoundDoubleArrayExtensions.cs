/*
 * Element-wise helpers for double arrays: filling, averaging, adding, subtracting, transforming
 * and limiting from below. The InPlace methods and LimitFromBottom write into the source array,
 * while Create, AddArray, SubtractArray and Map return new arrays. Two-array operations go through
 * CheckArrays, which rejects null arrays and unequal lengths; the ranged Average goes through
 * CheckArrayIndices.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    public static class TinnitusSoundDoubleArrayExtensions
    {
        #region double array functionality

        public static double[] Create(double value, int count)
        {
            // A count of zero returns an empty array; only a negative count throws.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count), "count cannot be negative");
            }

            var result = new double[count];
            for (var i = 0; i < count; i++)
            {
                result[i] = value;
            }

            return result;
        }

        /// <summary>
        /// Averages the inclusive range after CheckArrayIndices clamps it to the array. Example:
        /// {1, 2, 3, 4} with lowIndex -2 and highIndex 1 averages elements 0 and 1, giving 1.5.
        /// </summary>
        public static double Average(this double[] source, int lowIndex, int highIndex)
        {
            CheckArrayIndices(source, ref lowIndex, ref highIndex);

            var sum = 0.0;
            for (var i = lowIndex; i <= highIndex; i++)
            {
                sum += source[i];
            }

            return sum / (highIndex - lowIndex + 1);
        }

        /// <summary>
        /// Throws on null and on an empty array instead of dividing by zero.
        /// </summary>
        public static double Average(this double[] source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            var length = source.Length;

            if (length == 0)
            {
                throw new ArgumentException("Empty array in Average", nameof(source));
            }

            var sum = 0.0;
            for (var i = 0; i < length; i++)
            {
                sum += source[i];
            }

            return sum / length;
        }

        /// <summary>
        /// Shifts every element by value; an empty array is left as it is.
        /// </summary>
        public static void AddInPlace(this double[] source, double value)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            var sourceLength = source.Length;
            for (var i = 0; i < sourceLength; i++)
            {
                source[i] += value;
            }
        }

        public static void AddInPlace(this double[] source, double[] other)
        {
            var sourceLength = CheckArrays(source, other);
            for (var i = 0; i < sourceLength; i++)
            {
                source[i] += other[i];
            }
        }

        /// <summary>
        /// Unlike AddInPlace, leaves both inputs unchanged and returns a new array of the shared
        /// length.
        /// </summary>
        public static double[] AddArray(this double[] source, double[] other)
        {
            var sourceLength = CheckArrays(source, other);
            var result = new double[sourceLength];
            for (var i = 0; i < sourceLength; i++)
            {
                result[i] = source[i] + other[i];
            }

            return result;
        }

        public static double[] SubtractArray(this double[] source, double[] other)
        {
            var sourceLength = CheckArrays(source, other);
            var result = new double[sourceLength];
            for (var i = 0; i < sourceLength; i++)
            {
                result[i] = source[i] - other[i];
            }

            return result;
        }

        /// <summary>
        /// Removes other from source element by element, changing source.
        /// </summary>
        public static void SubtractInPlace(this double[] source, double[] other)
        {
            var sourceLength = CheckArrays(source, other);
            for (var i = 0; i < sourceLength; i++)
            {
                source[i] -= other[i];
            }
        }

        /// <summary>
        /// Unlike the other helpers, a null source returns null instead of throwing; a null
        /// transformation throws only when source is not null.
        /// </summary>
        public static double[] Map(this double[] source, Func<double, double> transformation)
        {
            if (source == null)
            {
                return null;
            }

            if (transformation == null)
            {
                throw new ArgumentNullException(nameof(transformation));
            }

            var sourceLength = source.Length;
            var result = new double[sourceLength];
            for (var i = 0; i < sourceLength; i++)
            {
                result[i] = transformation(source[i]);
            }

            return result;
        }

        /// <summary>
        /// Raises each element of source to at least the matching minimum, in place, like an
        /// element-wise Math.Max.
        /// </summary>
        public static void LimitFromBottom(this double[] source, double[] minValues)
        {
            var sourceLength = CheckArrays(source, minValues);
            for (var i = 0; i < sourceLength; i++)
            {
                if (source[i] < minValues[i])
                {
                    source[i] = minValues[i];
                }
            }
        }

        /// <summary>
        /// Rejects a null or empty array, a lowIndex at or past the end, and a negative highIndex.
        /// Otherwise it clamps a negative lowIndex to 0 and a too-large highIndex to the last
        /// index, writing the clamped values back through ref.
        /// </summary>
        private static void CheckArrayIndices(double[] source, ref int lowIndex, ref int highIndex)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            var length = source.Length;
            if (length == 0)
            {
                throw new ArgumentException("The source array is empty", nameof(source));
            }

            if (lowIndex >= length)
            {
                throw new ArgumentOutOfRangeException(nameof(lowIndex), "Indices are out of range");
            }

            if (highIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(highIndex), "Indices are out of range");
            }

            if (lowIndex < 0)
            {
                lowIndex = 0;
            }

            if (highIndex >= length)
            {
                highIndex = length - 1;
            }
        }

        /// <summary>
        /// Returns the shared length so callers can loop without a second length check; the
        /// length-mismatch exception names no parameter.
        /// </summary>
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

            var sourceLength = source.Length;

            if (sourceLength != other.Length)
            {
                throw new ArgumentException("Incompatible array sizes!");
            }

            return sourceLength;
        }

        #endregion double array functionality
    }
}
