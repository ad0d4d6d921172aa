/*
 * Turns any sequence into a DoubleCollection of its positions 0, 1, 2 and so on, one per element,
 * and turns a DoubleCollection back into a plain double array. Null or unset input yields
 * UnsetValue. Input of the wrong type surfaces as an ArgumentException that wraps the cast
 * message.
 */
#region

using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

#endregion

namespace Galmeria.Phoenix.CommonUI;

[ValueConversion(typeof(IEnumerable), typeof(DoubleCollection))]
public class EnumerableIndexesToDoubleCollectionConverter : IValueConverter
{
    #region

    public object? Convert(
        object? value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        try
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            // A null value, for example before data has loaded, is returned as unset above.
            var collection = (IEnumerable)value;
            var points = new DoubleCollection();
            var counter = 0;
            // Only the number of elements matters: three items of any type give 0, 1, 2, and an
            // empty sequence gives an empty collection.
            foreach (var _ in collection)
            {
                points.Add(counter++);
            }

            return points;
        }
        catch (InvalidCastException ex)
        {
            // Only a failed cast is rewrapped, and the message is formatted with the binding
            // culture.
            throw new ArgumentException(
                string.Format(culture, "{0} The argument must implements an IEnumerable.", ex.Message),
                nameof(value));
        }
    }

    public object ConvertBack(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        try
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            var collection = (DoubleCollection)value!;
            // ToArray copies the values into a new double array.
            return collection.ToArray();
        }
        catch (InvalidCastException ex)
        {
            throw new ArgumentException(
                string.Format(culture, "{0} The argument must be a DoubleCollection.", ex.Message),
                nameof(value));
        }
    }

    #endregion
}
