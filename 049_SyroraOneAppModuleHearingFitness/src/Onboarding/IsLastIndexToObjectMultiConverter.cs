/*
 * Converts a bound position and count into one of two configured objects, and it can be written
 * directly as a XAML markup extension because both ProvideValue overloads return this same
 * instance.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingFitness.UI.Onboarding;

/// <summary>
/// Takes a position and a count: LastObject when the position is the last index, NotLastObject otherwise.
/// </summary>
public sealed class IsLastIndexToObjectMultiConverter : IMultiValueConverter, IMarkupExtension<IMultiValueConverter>
{
    public object NotLastObject { get; set; }

    public object LastObject { get; set; }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // The pattern needs at least two values, the first two being ints, and ignores any extra
        // values; for example, [2, 3] gives LastObject, while [1, 3], a null array or non-int
        // values give NotLastObject.
        if (values is [int position, int count, ..] && position == count - 1)
        {
            return LastObject;
        }

        return NotLastObject;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public IMultiValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
}
