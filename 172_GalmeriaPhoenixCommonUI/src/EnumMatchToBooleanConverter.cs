/*
 * Boolean form of the enum-match converter: a match gives true and anything else false. Inverse
 * flips the result in both directions.
 */
#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

[ValueConversion(typeof(Enum), typeof(bool))]
public class EnumMatchToBooleanConverter : EnumMatchToObjectConverter<bool>
{
    public EnumMatchToBooleanConverter()
    {
        TrueValue = true;
        FalseValue = false;
    }

    public bool Inverse { get; set; }

    public override object? Convert(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        var result = base.Convert(value, targetType, parameter, culture);
        // UnsetValue passes through untouched; any other result is unboxed as a bool and XORed
        // with Inverse, so with Inverse set a match becomes false.
        return result == DependencyProperty.UnsetValue
            ? result
            : (bool)result ^ Inverse;
    }

    public override object? Convert(
        object?[]? values,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        var result = base.Convert(values, targetType, parameter, culture);
        return result == DependencyProperty.UnsetValue
            ? result
            : (bool)result ^ Inverse;
    }

    public override object? ConvertBack(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        // Undoes the inversion before the base runs, so with Inverse set a true reaches the base
        // as false; values that are not bools pass through unchanged.
        return base.ConvertBack(
            value is bool flag ? flag ^ Inverse : value,
            targetType,
            parameter,
            culture);
    }
}
