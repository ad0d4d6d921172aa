/*
 * Adds a transpose extension for jagged arrays, used to swap the two dimensions of simulation
 * formula outputs.
 */
namespace Syrora.MpHal.DeviceSimulationManager
{
    internal static class ExtensionLibrary
    {
        public static T[][] Transpose<T>(this T[][] mat)
        {
            int rows = mat.Length;
            // The column count comes from the first row, so an empty outer array throws here.
            int cols = mat[0].Length;

            T[][] result = new T[cols][];
            for (int c = 0; c < cols; c++)
            {
                result[c] = new T[rows];
                for (int r = 0; r < rows; r++)
                {
                    result[c][r] = mat[r][c];
                }
            }

            return result;
        }
    }
}
