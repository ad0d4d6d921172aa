/*
 * Equality comparer that treats two variables as equal when they share a Path and either both lack
 * values or hold the same primitive values in the same order. GetHashCode hashes only those
 * values. Values of every rank are flattened through GetPrimValues into one sequence before
 * comparing or hashing.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Util;

#pragma warning disable CS1591
/// <summary>
/// Compares (and calculates hashcodes) for variables based on the contained processed primitive values
/// </summary>
public class VariableComparer : IEqualityComparer<IVariable>
{
    public bool Equals(IVariable x, IVariable y)
    {
        if (x.Path != y.Path)
            return false;

        bool xHasValues = x.HasValue();
        bool yHasValues = y.HasValue();
        // When at least one side has no value, the two are equal only if neither has one.
        if (!xHasValues || !yHasValues)
            return xHasValues == yHasValues;

        var xValues = GetPrimValues(x);
        var yValues = GetPrimValues(y);

        return xValues.SelectMany(ja => ja).SequenceEqual(yValues.SelectMany(ja => ja));
    }

    public int GetHashCode(IVariable obj)
    {
        if (!obj.HasValue())
            return 0;

        // Folds the element hashes left to right with multiplier 911, so the order of the values
        // changes the hash.
        return GetPrimValues(obj)
            .SelectMany(ja => ja)
            .Select(v => v.GetHashCode())
            .Aggregate((d, d1) => d * 911 + d1);
    }

    private static double[][] GetPrimValues(IVariable variable)
    {
        switch (variable.Dimensions.Length)
        {
            case 0:
                var singleValue = variable.ToPrimValue();
                // Wrapping scalars and lists as jagged arrays lets Equals and GetHashCode flatten
                // every rank the same way.
                return [[singleValue]];
            case 1:
                var values = variable.ToPrimList();
                return [values];
            case 2:
                var table = variable.ToPrimTable();
                int rows = table.GetLength(0);
                int columns = table.GetLength(1);

                double[][] result = new double[rows][];
                // Copies the rectangular table into row arrays; each row is filled from column 0
                // upward, so flattening yields row-major order.
                for (int row = rows - 1; row >= 0; row--)
                {
                    var array = new double[columns];
                    result[row] = array;

                    for (int col = 0; col < columns; col++)
                    {
                        array[col] = table[row, col];
                    }
                }

                return result;
            default:
                throw new ArgumentOutOfRangeException(nameof(variable), "The Dimension rank is not recognized.");
        }
    }
}
#pragma warning restore CS1591
