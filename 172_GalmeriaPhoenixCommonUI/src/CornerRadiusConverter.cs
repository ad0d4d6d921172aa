#region

using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
///     This converter is used for converting a <see cref="CornerRadius" /> into a partial <see cref="CornerRadius" />.
///     It allows you to easily change the top left, bottom left, top right or bottom right to whatever you like and simply bind that.
/// </summary>
/// <example>
///     <code>
///     <Window.Resources>
///     <converters:CornerRadiusConverter x:Key="cornerRadiusConverter" />
///     </Window.Resources>
///     <Border CornerRadius="{Binding BorderCornerRadius, Converter={StaticResource cornerRadiusConverter}, ConverterParameter='0, Auto, 0, 0'}" />
///     </code>
/// </example>
[ValueConversion(typeof(CornerRadius), typeof(CornerRadius))]
public class CornerRadiusConverter : IValueConverter, IMultiValueConverter
{
    #region

    /// <summary>
    /// The value must be a CornerRadius; other types throw an InvalidCastException.
    /// </summary>
    public object? Convert(
        object value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        if (value == null)
        {
            throw new ArgumentException(
                "CornerRadius to convert must not be null.",
                "value");
        }

        var v = (CornerRadius)value;
        var param = parameter as string;
        // Without a parameter the radius passes through unchanged.
        if (string.IsNullOrWhiteSpace(param))
        {
            return value;
        }

        // Order is top-left, top-right, bottom-right, bottom-left; extra parts are ignored.
        var pp = param.Split(',', ';');
        if (pp.Length < 4)
        {
            throw new ArgumentException("Invalid converter parameter:" + param);
        }

        // Any part that fails to parse keeps the original corner, so "0, Auto, 0, 0" zeroes all
        // corners but top-right.
        if (!double.TryParse(pp[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var newTopLeft))
        {
            newTopLeft = v.TopLeft;
        }

        if (!double.TryParse(pp[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var newTopRight))
        {
            newTopRight = v.TopRight;
        }

        if (!double.TryParse(pp[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var newBottomRight))
        {
            newBottomRight = v.BottomRight;
        }

        if (!double.TryParse(pp[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var newBottomLeft))
        {
            newBottomLeft = v.BottomLeft;
        }

        return new CornerRadius(
            newTopLeft,
            newTopRight,
            newBottomRight,
            newBottomLeft);
    }

    /// <summary>
    ///     Returns the value unchanged.
    /// </summary>
    /// <param name="value">
    ///     The value that is produced by the binding target.
    /// </param>
    /// <param name="targetType">
    ///     The type to convert to.
    /// </param>
    /// <param name="parameter">
    ///     The converter parameter to use.
    /// </param>
    /// <param name="culture">
    ///     The culture to use in the converter.
    /// </param>
    /// <returns>
    ///     A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public object? ConvertBack(
        object value,
        Type targetType,
        object? parameter,
        CultureInfo culture) { return value; }

    /// <summary>
    ///     Converts the given values into a <see cref="CornerRadius" />.
    /// </summary>
    /// <param name="values">
    ///     The values to convert. This can be 1, 2, or 4. 1 value indicates a uniform
    ///     <see cref="CornerRadius" />,
    /// </param>
    /// <param name="targetType">Unused</param>
    /// <param name="parameter">The corner radius to convert to.</param>
    /// <param name="culture">Unused.</param>
    public object? Convert(
        object[] values,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        // Compares the array itself with Unset, which never matches; each element is checked
        // below.
        if (values == DependencyProperty.UnsetValue)
        {
            return DependencyProperty.UnsetValue;
        }

        if (values == null)
        {
            throw new ArgumentException(
                "Array of values to convert must not be null.",
                "values");
        }

        if (values.Length > 0)
        {
            // Any Unset element makes the whole result Unset, keeping partial bindings from
            // throwing.
            var t = values.Any(v => v == DependencyProperty.UnsetValue);
            if (t)
            {
                return DependencyProperty.UnsetValue;
            }
        }

        // Zero values or three values fall through to the exception.
        CornerRadius cornerRadius;
        if (values.Length == 1)
        {
            var v = ConvertToDouble(values[0]);
            cornerRadius = new CornerRadius(v);
        }
        else if (values.Length == 2)
        {
            var tl = ConvertToDouble(values[0]);
            var br = ConvertToDouble(values[1]);
            // Two values pair opposite corners: 4 and 8 give top-left 4, top-right 8, bottom-right
            // 4, bottom-left 8.
            cornerRadius = new CornerRadius(tl, br, tl, br);
        }
        else if (values.Length == 4)
        {
            var tl = ConvertToDouble(values[0]);
            var tr = ConvertToDouble(values[1]);
            var br = ConvertToDouble(values[2]);
            var bl = ConvertToDouble(values[3]);
            cornerRadius = new CornerRadius(tl, tr, br, bl);
        }
        else
        {
            throw new ArgumentException(
                "You must provide 1, 2, or 4 values in order to specify a Corner Radius",
                "values");
        }

        return cornerRadius;
    }

    public object?[] ConvertBack(
        object value,
        Type[] targetTypes,
        object? parameter,
        CultureInfo culture) { throw new NotImplementedException(); }

    #endregion

    #region Methods

    /// <summary>
    /// Invariant culture, so the string "2.5" always reads as two and a half.
    /// </summary>
    private static double ConvertToDouble(
        object value) {
        try
        {
            return System.Convert.ToDouble(
                value,
                CultureInfo.InvariantCulture);
        }
        catch (FormatException ex)
        {
            // The inner exception is kept; the message adds the source type and value.
            throw new FormatException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "The {0} value '{1}' is not recognized as a valid Double value.",
                    value.GetType().Name,
                    value),
                ex);
        }
        catch (InvalidCastException ex)
        {
            throw new InvalidCastException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Conversion of the {0} value '{1}' to a Double is not supported.",
                    value.GetType().Name,
                    value),
                ex);
        }
    }

    #endregion
}
