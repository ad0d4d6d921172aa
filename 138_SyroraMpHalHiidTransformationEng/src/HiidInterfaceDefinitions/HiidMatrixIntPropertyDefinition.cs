/*
 * Converts chip matrices into jagged integer arrays.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System;
using System.Text.Json;

internal class HiidMatrixIntPropertyDefinition : HiidPropertyDefinition
{
    public override object FromJson(JsonProperty token) => Array.Empty<int[]>();

    /// <summary>
    /// Copies each row of a rectangular double array into an int array, truncating toward zero,
    /// e.g. {{1.9, -2.5}} becomes [[1, -2]].
    /// </summary>
    private static int[][] ToIntJaggedArray(double[,] input)
    {
        int[][] ret = new int[input.GetLength(0)][];
        for (int i = 0; i < input.GetLength(0); i++)
        {
            ret[i] = new int[input.GetLength(1)];
            for (int j = 0; j < input.GetLength(1); j++)
            {
                ret[i][j] = (int)input[i, j];
            }
        }

        return ret;
    }

    /// <summary>
    /// The cast throws InvalidCastException unless the chip value is a double[,].
    /// </summary>
    protected override object ConvertToChipRegisterValue(object chipValue) => ToIntJaggedArray((double[,])chipValue);
}
