using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    /// <summary>
    /// Input levels of the gain map rows, soft (row 0) to very loud (row 3).
    /// </summary>
    internal enum ConfigLevel
    {
        Soft = 0,
        Moderate = 1,
        Loud = 2,
        VeryLoud = 3,
    }

    internal static class LegalizerArrayExtensions
    {
        public static double[] Round(this double[] vector, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
        {
            // Works on a copy, so the caller's vector is left unchanged.
            return vector.Select(v => Math.Round(v, midpointRounding)).ToArray();
        }

        public static int RowCount(this double[][] matrix)
        {
            return matrix.Length;
        }

        public static int ColumnCount(this double[][] matrix)
        {
            return matrix.Length == 0 ? 0 : matrix[0].Length;
        }

        public static double GetColumnAverage(this double[][] matrix, int column)
        {
            return matrix.Average(row => row[column]);
        }
    }
}
