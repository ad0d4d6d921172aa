namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// A cell of a matrix: X is the row, Y the column.
    /// </summary>
    internal struct Cell
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Column access and cell iteration for matrices held as jagged arrays (rows of values).
    /// </summary>
    internal static class MatrixExtensions
    {
        public static int ColumnCount(this double[][] matrix)
        {
            return matrix.Length == 0 ? 0 : matrix[0].Length;
        }

        public static double[] GetColumn(this double[][] matrix, int column)
        {
            return matrix.Select(row => row[column]).ToArray();
        }

        public static void SetColumn(this double[][] matrix, double[] values, int column)
        {
            for (int row = 0; row < matrix.Length; row++)
            {
                matrix[row][column] = values[row];
            }
        }

        public static void ForEach(this double[][] matrix, Action<int, int> action)
        {
            for (int row = 0; row < matrix.Length; row++)
            {
                for (int column = 0; column < matrix[row].Length; column++)
                {
                    action(row, column);
                }
            }
        }
    }
}
