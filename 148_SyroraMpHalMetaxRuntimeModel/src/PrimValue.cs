/*
 * Parses a bracketed, comma-separated list of numbers into a double array using the invariant
 * culture.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System;
using System.Globalization;

public static class PrimValue
{
    public static double[] Parse(ReadOnlySpan<char> primValue)
    {
        System.Collections.Generic.List<double> parsedValues = new System.Collections.Generic.List<double>();

        // Example: "[1.5,2]" trims to "1.5,2". The comma at 3 gives 1.5, and the slice ",2" loses
        // its comma to give 2, so the result is {1.5, 2}. "[]" gives an empty array.
        primValue = primValue.TrimStart('[').TrimEnd(']');

        while (primValue.Length > 0)
        {
            // With no comma left (-1), the rest is the last number. Brackets between items are
            // stripped after each number.
            var komaPosition = primValue.IndexOf(',');
            var span = komaPosition > 0 ? primValue.Slice(0, komaPosition) : primValue;

            span = span.TrimEnd(']');

            var d = double.Parse(span.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture);

            primValue = primValue.Slice(span.Length).TrimStart(']').TrimStart(',').TrimStart('[');

            parsedValues.Add(d);
        }

        return parsedValues.ToArray();
    }
}
