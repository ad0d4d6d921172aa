/*
 * Element-wise arithmetic extensions for jagged double matrices and double vectors; the vector
 * methods always build and return a new array of the first vector's length.
 */
namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    public static class ArrayExtensions
    {
        public static double[][] Add(this double[][] matrix, double[][] matrix2) {
            var target = matrix.Copy();
            // Sums are read from the original matrix and matrix2, so matrix2 must have at least
            // the shape being iterated.
            target.ForEach((x, y) => target[x][y] = matrix[x][y] + matrix2[x][y]);
            return target;
        }

        public static double[] Subtract(this double[] vector, double[] vector2) {
            // Only the first vector sets the length: a shorter vector2 throws
            // IndexOutOfRangeException, and extra vector2 elements are ignored.
            var n = vector.Length;
            var result = new double[n];
            for (var i = 0; i < n; i++) {
                result[i] = vector[i] - vector2[i];
            }
            return result;
        }
 
        /// <summary>
        /// Example: {1, 2} with delta 0.5 gives {1.5, 2.5}.
        /// </summary>
        public static double[] Add(this double[] vector, double delta) {
            var n = vector.Length;
            var result = new double[n];
            for (var i = 0; i < n; i++) {
                result[i] = vector[i] + delta;
            }
            return result;
        }
    }

}
