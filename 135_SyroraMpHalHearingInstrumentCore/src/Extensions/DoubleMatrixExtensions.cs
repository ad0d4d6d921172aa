/*
 * Helpers for jagged double[][] matrices. They build a matrix filled with one value, walk its
 * indices, add another matrix in place, transpose it, read or write a column, count its rows and
 * columns, and make a deep copy. Rows are copied with the block-copy Copy extension, so every row
 * is its own array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.HearingInstrumentCore.Extensions
{
    public static class DoubleMatrixExtensions
    {
        public static double[][] Create(int rows, int columns, double defaultValue = 0)
        {
            var result = new double[rows][];
            result[0] = Enumerable.Repeat(defaultValue, columns).ToArray();

            if (rows <= 1) return result;

            for (var i = 1; i < rows; i++)
            {
                // Each row after the first is a block copy of row 0, so changing one row never
                // changes another.
                result[i] = result[0].Copy();
            }

            return result;
        }

        /// <summary>
        /// The action gets only the row and column indices, not the value, and each row is walked
        /// to its own length.
        /// </summary>
        public static void ForEach(this double[][] matrix, Action<int, int> action)
        {
            for (var i = 0; i < matrix.Length; i++)
            {
                for (var j = 0; j < matrix[i].Length; j++)
                {
                    action(i, j);
                }
            }
        }

        /// <summary>
        /// Makes a matrix add where the 'toAdd'-matrix is added to this
        /// </summary>
        /// <param name="thisMatrix">This matrix</param>
        /// <param name="toAdd">Matrix to add to this matrix</param>
        public static void Add(this double[][] thisMatrix, double[][] toAdd)
        {
            // The loops follow thisMatrix's shape, so toAdd must have at least as many rows and
            // columns. Only thisMatrix is changed.
            for (int i = 0, rows = thisMatrix.Length; i < rows; i++)
            {
                for (int j = 0, columns = thisMatrix[i].Length; j < columns; j++)
                {
                    thisMatrix[i][j] += toAdd[i][j];
                }
            }
        }

        /// <summary>
        /// Makes a new transposed copy of a matrix,
        /// rows are columns and columns are rows in the result 
        /// </summary>
        /// <param name="matrix">Matrix to transpose</param>
        /// <returns>Transposed matrix</returns>
        public static double[][] Transpose(this double[][] matrix)
        {
            var rowsCount = matrix.Length;
            // The column count comes from the last row. For example, a 2x3 matrix gives 3 result
            // rows of 2 values each.
            var columnsCount = matrix[matrix.Length - 1].Length;

            var result = new double[columnsCount][];
            for (int j = columnsCount - 1; j >= 0; j--)
            {
                var innerArr = new double[rowsCount];
                result[j] = innerArr;
                for (int i = rowsCount - 1; i >= 0; i--)
                {
                    innerArr[i] = matrix[i][j];
                }
            }
            return result;
        }

        /// <summary>
        /// Rows are read lazily, only while the caller enumerates the result.
        /// </summary>
        public static IEnumerable<double> GetColumn(this double[][] matrix, int columnIndex)
        {
            var cnt = matrix.Length;
            for (int i = 0; i < cnt; i++)
            {
                yield return matrix[i][columnIndex];
            }
        }

        public static void SetColumn(this double[][] matrix, double[] vector, int columnIndex,
            Func<double, double, int, double> valueFunc = null)
        {
            var cnt = vector.Length;
            for (int i = 0; i < cnt; i++)
            {
                // valueFunc gets the current cell, the vector value and the row index, so (old, v,
                // i) => old + v adds instead of overwriting. Rows past the vector's length stay
                // untouched.
                matrix[i][columnIndex] = valueFunc == null ? vector[i] : valueFunc(matrix[i][columnIndex], vector[i], i);
            }
        }

        public static int RowCount(this double[][] matrix)
        {
            return matrix.Length;
        }

        public static int ColumnCount(this double[][] matrix)
        {
            // The count comes from the first row, or is 0 for a matrix with no rows.
            return matrix.Any() ? matrix.First().Length : 0;
        }

        public static double[][] Copy(this double[][] source)
        {
            // An empty matrix throws instead of returning an empty copy.
            if (!source.Any()) throw new ArgumentOutOfRangeException(nameof(source));
            var destination = new double[source.Length][];
            for (var i = 0; i < source.Length; ++i)
            {
                destination[i] = source[i].Copy();
            }
            return destination;
        }
    }
}
