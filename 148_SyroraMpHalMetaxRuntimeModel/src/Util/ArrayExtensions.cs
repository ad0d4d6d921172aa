using System;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.Util
{
    public static class ArrayExtensions
    {
        public static double[,] ToMultidimensionalDoubleArray(this Array source)
        {
            ArgumentNullException.ThrowIfNull(source, nameof(source));

            int rows = source.Length;
            // The first row fixes the column count, so source needs at least one row, and every
            // row needs at least that many elements. Extra elements in longer rows are dropped.
            int columns = ((Array)source.GetValue(0)).Length;
            var result = new double[rows, columns];

            for (int i = 0; i < rows; i++)
            {
                double[] subArray = ((Array)source.GetValue(i)).ToDoubleArray();
                for (int j = 0; j < columns; j++)
                {
                    result[i, j] = subArray[j];
                }
            }
            return result;
        }

        public static double[] ToDoubleArray(this Array source)
        {
            ArgumentNullException.ThrowIfNull(source, nameof(source));

            return source.Cast<object>().Select(o => Convert.ToDouble(o, CultureInfo.InvariantCulture)).ToArray();
        }

        public static T[,] ToMultidimensionalArray<T>(this T[][] source)
        {
            ArgumentNullException.ThrowIfNull(source, nameof(source));

            var result = new T[source.Length, source[0].Length];
            for (int i = 0; i < source.Length; i++)
            {
                for (int j = 0; j < source[0].Length; j++)
                {
                    result[i, j] = source[i][j];
                }
            }
            return result;
        }

        public static T[][] ToJaggedArray<T>(this T[,] source)
        {
            ArgumentNullException.ThrowIfNull(source, nameof(source));

            int rows = source.GetLength(0);
            int columns = source.GetLength(1);
            // Each row gets a new array of the column count, so a [2,3] source yields two arrays
            // of length 3.
            var result = new T[rows][];
            for (int i = 0; i < rows; i++)
            {
                result[i] = new T[columns];
                for (int j = 0; j < columns; j++)
                {
                    result[i][j] = source[i, j];
                }
            }
            return result;
        }
    }
}
