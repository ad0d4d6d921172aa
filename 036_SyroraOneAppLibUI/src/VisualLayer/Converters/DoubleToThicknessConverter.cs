/*
 * Scales a numeric binding value into an equal thickness on all four sides. It returns itself as a
 * markup extension, so XAML can create it inline.
 */
using System;
using System.Globalization;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

/// <summary>
/// Turns a number into a uniform Thickness of that number times Multiplier. Other types pass
/// through unchanged.
/// </summary>
public sealed class DoubleToThicknessConverter : IValueConverter, IMarkupExtension
{
    public double Multiplier { get; set; } = 1.0;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only double, int and float are scaled, e.g. 8 with Multiplier 0.5 gives Thickness(4);
        // any other value, null included, is returned as it came.
        object result = value switch
        {
            double v => new Thickness(v * Multiplier),
            int i => new Thickness(i * Multiplier),
            float f => new Thickness(f * Multiplier),
            _ => value
        };

        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();

    public DoubleToThicknessConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        => ProvideValue(serviceProvider);
}
