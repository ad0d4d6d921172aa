/*
 * Extension helpers for numbers. They convert a double to UnsignedDouble, falling back to null or
 * to Zero when conversion fails, convert between nullable bool and nullable int, test inclusive
 * bounds, and linearly remap a value between ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.OneApp.Lib.InternalFramework.Numbers;

public static class Extensions
{
    public static UnsignedDouble? AsUnsigned(this double value)
    {
        try
        {
            var success = UnsignedDouble.TryConvertFromChecked(value, out var unsignedDouble);
            return success ? unsignedDouble : null;

        }
        catch (OverflowException)
        {
            // An OverflowException from the checked conversion yields null here, while
            // AsUnsignedChecked lets it propagate.
            return null;
        }
    }

    public static UnsignedDouble AsUnsignedChecked(this double value)
    {
        var success = UnsignedDouble.TryConvertFromChecked(value, out var unsignedDouble);
        return success ? unsignedDouble! : UnsignedDouble.Zero;
    }

    public static UnsignedDouble AsUnsignedSaturating(this double value)
    {
        var success = UnsignedDouble.TryConvertFromSaturating(value, out var unsignedDouble);
        return success ? unsignedDouble! : UnsignedDouble.Zero;
    }

    public static int? ToInt(this bool? input)
    {
        // Convert.ToInt32 maps true to 1 and false to 0.
        return input.HasValue ? Convert.ToInt32(input) : null;
    }

    public static bool? ToBool(this int? input)
    {
        // Any nonzero value, such as 5 or -1, becomes true; only 0 becomes false.
        return input.HasValue ? Convert.ToBoolean(input) : null;
    }

    public static bool IsBetween<T>(this T value, T from, T to) where T : IComparable<T>
    {
        // Both ends are inclusive; if from is greater than to, no value matches.
        return Comparer<T>.Default.Compare(value, from) >= 0 && Comparer<T>.Default.Compare(value, to) <= 0;
    }

    /// <summary>
    /// Maps a value linearly from the range from..to onto mapFrom..mapTo.
    /// </summary>
    public static float MapToRange(this float value, float from, float to, float mapFrom, float mapTo)
    {
        // Example: 5 mapped from 0..10 onto 100..200 gives 100 + 5 * 100 / 10 = 150, and values
        // outside from..to extrapolate.
        return mapFrom + (value - from) * (mapTo - mapFrom) / (to - from);
    }

    public static double MapToRange(this double value, double from, double to, double mapFrom, double mapTo)
    {
        return mapFrom + (value - from) * (mapTo - mapFrom) / (to - from);
    }
}
