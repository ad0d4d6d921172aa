#region

using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

#endregion

namespace Galmeria.Phoenix.CommonUI;

// References
// http://stackoverflow.com/questions/7332262/animate-color-on-mouseover-wpf
public class ColorInterpolationConverter : IMultiValueConverter
{
    public Color Color1 { get; set; }
    public Color Color2 { get; set; }

    /// <summary>
    ///     Converts a value.
    /// </summary>
    /// <param name="values">
    ///     The values produced by the binding source.
    /// </param>
    /// <param name="targetType">
    ///     The type of the binding target property.
    /// </param>
    /// <param name="parameter">
    /// </param>
    /// <param name="culture">
    ///     The culture to use in the converter.
    /// </param>
    /// <returns>
    ///     A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public object Convert(
        object[] values,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (values.Contains(DependencyProperty.UnsetValue))
        {
            return DependencyProperty.UnsetValue;
        }

        // Expects current, minimum and maximum index in that order; each must convert to an Int32
        // or Convert throws.
        var curIndex = System.Convert.ToInt32(
            values[0],
            CultureInfo.InvariantCulture);
        var minIndex = System.Convert.ToInt32(
            values[1],
            CultureInfo.InvariantCulture);
        var maxIndex = System.Convert.ToInt32(
            values[2],
            CultureInfo.InvariantCulture);
        // With min 0, max 4 and current 1 the factor is 0.25, so the result is three quarters
        // Color1 and one quarter Color2.
        var factor = CalculateFactor(curIndex, minIndex, maxIndex);
        var r = (Color1.ScR * (1 - factor)) + (Color2.ScR * factor);
        var g = (Color1.ScG * (1 - factor)) + (Color2.ScG * factor);
        var b = (Color1.ScB * (1 - factor)) + (Color2.ScB * factor);
        // Alpha is always fully opaque; the alpha of Color1 and Color2 is not used.
        return new SolidColorBrush(Color.FromScRgb(1f, r, g, b));
    }

    private static float CalculateFactor(
        int curIndex,
        int minIndex,
        int maxIndex)
    {
        // Checked before the minimum, so when min equals max the result is 1 and the division by
        // zero below is never reached.
        if (curIndex >= maxIndex)
        {
            return 1;
        }

        if (curIndex <= minIndex)
        {
            return 0;
        }

        // Only reached when min < cur < max, so the result lies strictly between 0 and 1.
        return (float)(curIndex - minIndex) / (float)(maxIndex - minIndex);
    }

    /// <summary>
    ///     Converts a value.
    /// </summary>
    /// <param name="value">
    ///     The value that is produced by the binding target.
    /// </param>
    /// <param name="targetTypes">
    ///     The array of types to convert to. The array length indicates the number and types of values that are
    ///     suggested for the method to return.
    /// </param>
    /// <param name="parameter">
    /// </param>
    /// <param name="culture">
    ///     The culture to use in the converter.
    /// </param>
    /// <returns>
    ///     An array of values that have been converted from the target value back to the source values.
    /// </returns>
    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture) { throw new NotImplementedException(); }
}
