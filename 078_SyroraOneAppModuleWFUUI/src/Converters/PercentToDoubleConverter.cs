/*
 * Turns an integer percentage into a 0-to-1 fraction for XAML bindings, and works as a markup
 * extension so XAML can use it inline.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.WFU.UI.Converters;

public class PercentToDoubleConverter : IValueConverter, IMarkupExtension
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is int percentage)
        {
            // Values above 100 are capped: 45 gives 0.45 and 150 gives 1.0. There is no lower
            // bound, so -10 gives -0.1.
            return Math.Min(1.0, percentage / 100.0);
        }

        // Any value that is not a boxed int, including null, yields null.
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
