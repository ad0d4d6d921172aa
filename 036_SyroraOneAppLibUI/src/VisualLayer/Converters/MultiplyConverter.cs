/*
 * Scales numeric binding values by Multiplier and divides them back on the return path. Inputs
 * that are not double, int or float pass through unchanged, and the instance serves as its own
 * markup value.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

public sealed class MultiplyConverter : IValueConverter, IMarkupExtension
{
    public double Multiplier { get; set; } = 1.0f;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Int and float inputs are widened to double, so 4 with a Multiplier of 0.5 returns the
        // boxed double 2.0, not an int.
        object result = value switch
        {
            double v => v * Multiplier,
            int i => i * Multiplier,
            float f => f * Multiplier,
            _ => value
        };

        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A Multiplier of 0 makes this floating-point division yield infinity or NaN instead of
        // throwing.
        object result = value switch
        {
            double v => v / Multiplier,
            int i => i / Multiplier,
            float f => f / Multiplier,
            _ => value
        };

        return result;
    }

    public MultiplyConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        => ProvideValue(serviceProvider);
}
