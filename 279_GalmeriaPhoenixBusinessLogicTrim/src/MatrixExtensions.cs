/*
 * Element-wise operations on jagged double matrices: each writes into the result of Copy() and
 * returns that matrix.
 */
using System;
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    internal static class MatrixExtensions
    {
        public static double[][] ClipBelow(this double[][] matrix, double[][] lowLimit)
        {
            var result = matrix.Copy();
            // Raises each cell to at least its limit, e.g. 3 with limit 5 becomes 5. lowLimit
            // needs an entry for every index of the matrix.
            result.ForEach((i, j) => result[i][j] = Math.Max(result[i][j], lowLimit[i][j]));
            return result;
        }
        
        public static double[][] ClipAbove(this double[][] matrix, double[][] upLimit)
        {
            var result = matrix.Copy();
            result.ForEach((i, j) => result[i][j] = Math.Min(result[i][j], upLimit[i][j]));
            return result;
        }

        public static double[][] Round(this double[][] matrix, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
        {
            var res = matrix.Copy();
            // Midpoints round away from zero by default, so 2.5 gives 3 and -2.5 gives -3. Passing
            // ToEven would give 2 and -2.
            res.ForEach((i, j) => res[i][j] = Math.Round(res[i][j], midpointRounding));
            return res;
        }
    }
}
