/*
 * Converts a bound object to its runtime Type, or to null when the value is null. ConvertBack
 * throws, so it works in one direction only.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

public sealed class InstanceToTypeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value?.GetType();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException("One way converter");
    }
}
