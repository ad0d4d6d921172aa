namespace Galmeria.Phoenix;

/// <summary>
/// Helpers for matrices held as jagged arrays (rows of values).
/// </summary>
public static class DoubleMatrixExtensions
{
    /// <summary>
    /// A matrix of the given size with every cell set to <paramref name="value"/>.
    /// </summary>
    public static double[][] Create(this int rows, int columns, double value = 0)
    {
        var matrix = new double[rows][];
        for (int row = 0; row < rows; row++)
        {
            matrix[row] = Enumerable.Repeat(value, columns).ToArray();
        }

        return matrix;
    }

    /// <summary>
    /// The cell-by-cell sum of two matrices of the same size.
    /// </summary>
    public static double[][] Add(this double[][] matrix, double[][] other)
    {
        return matrix.Select((row, r) => row.Select((value, c) => value + other[r][c]).ToArray()).ToArray();
    }
}
