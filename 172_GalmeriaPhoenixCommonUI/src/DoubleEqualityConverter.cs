/*
 * Multi-binding converter that reports whether two bound doubles lie within a tolerance of each
 * other. The tolerance comes from the converter parameter or from DefaultTolerance. Anything other
 * than exactly two doubles throws, and the converter cannot convert back.
 */
#region

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

public class DoubleEqualityConverter : IMultiValueConverter
{
    private const double DefaultTolerance = 5e-323;

    #region

    public object? Convert(
        object[]? values,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (values == null)
        {
            throw new ArgumentNullException(nameof(values));
        }

        double a, b, c;

        if ((values.Length == 2) &&
            (values[0] is double) &&
            (values[1] is double))
        {
            a = (double)values[0];
            b = (double)values[1];
        }
        else
        {
            throw new ArgumentException(
                $"{nameof(values)}: expected exactly two elements of double type.");
        }

        // A ConverterParameter written as text in XAML arrives as a string, not a double, so it
        // throws here.
        if (parameter is double)
        {
            c = (double)parameter;
        }
        else if (parameter == null)
        {
            c = DefaultTolerance;
        }
        else
        {
            throw new ArgumentException(
                $"parameter should be of type {typeof(double).Name}");
        }

        // The tolerance's sign is dropped and the bound is inclusive: 1.0 and 1.5 with a tolerance
        // of -0.5 count as equal.
        return Math.Abs(a - b) <= Math.Abs(c);
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture) { throw new NotSupportedException(); }

    #endregion
}
