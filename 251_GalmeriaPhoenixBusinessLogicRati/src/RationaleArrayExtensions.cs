using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

/// <summary>
/// Array and table helpers of the rationale wrappers. A table (double[][]) is row-major; a
/// spectrum table has the frequencies in row 0 and the values in row 1.
/// </summary>
internal static class RationaleArrayExtensions
{
    public static Spectrum From2DimArray(this double[][] table)
    {
        return new Spectrum { Frequencies = table[0], Values = table[1] };
    }

    public static double[][] To2DimArray(this Spectrum spectrum)
    {
        return new[] { spectrum.Frequencies, spectrum.Values };
    }

    public static TResult[] ToSelectArray<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
    {
        return source.Select(selector).ToArray();
    }

    public static TResult[] ToSelectArray<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, int, TResult> selector)
    {
        return source.Select(selector).ToArray();
    }

    /// <summary>count evenly spaced values from start to stop, both included.</summary>
    public static double[] LinSpace(this int start, int stop, int count)
    {
        return DoubleArrayExtensions.LinSpace(start, stop, count);
    }

    public static double[] Subtract(this double[] vector, double[] other)
    {
        return vector.Zip(other, (a, b) => a - b).ToArray();
    }

    public static double[][] Subtract(this double[][] table, double[][] other)
    {
        return table.Zip(other, (a, b) => a.Subtract(b)).ToArray();
    }

    public static int FindIndex<T>(this IEnumerable<T> source, Predicate<T> match)
    {
        var index = 0;
        foreach (var item in source)
        {
            if (match(item))
            {
                return index;
            }

            index++;
        }

        return -1;
    }

    public static double[] GetColumn(this double[][] table, int column)
    {
        return table.Select(row => row[column]).ToArray();
    }

    /// <summary>
    /// Every value rounded to the given decimals, after the optional transformation.
    /// </summary>
    public static double[][] Round(this double[][] table, int decimals, Func<double, double> transformation, MidpointRounding rounding)
    {
        return table.Select(row => row.Select(value => Math.Round(transformation == null ? value : transformation(value), decimals, rounding)).ToArray()).ToArray();
    }
}

internal static class DoubleMatrixExtensions
{
    /// <summary>A rows x columns table with every value set.</summary>
    public static double[][] Create(int rows, int columns, double value)
    {
        return Enumerable.Range(0, rows).Select(_ => Enumerable.Repeat(value, columns).ToArray()).ToArray();
    }
}

internal static class DoubleArrayExtensions
{
    /// <summary>count evenly spaced values from start to stop, both included (exact end points).</summary>
    public static double[] LinSpace(int start, int stop, int count)
    {
        if (count == 1 || stop == start)
        {
            return Enumerable.Repeat((double)start, count).ToArray();
        }

        var step = (stop - start) / (double)(count - 1);
        var result = Enumerable.Range(0, count).Select(i => start + (i * step)).ToArray();
        result[count - 1] = stop;
        return result;
    }
}
