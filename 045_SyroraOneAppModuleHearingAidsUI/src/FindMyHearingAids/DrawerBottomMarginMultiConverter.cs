/*
 * Builds a bottom-only Thickness for a multi-binding: Minimum plus the sum of the positive double
 * inputs. ProvideValue returns the converter itself so XAML can use it inline, and ConvertBack is
 * not supported.
 */
using Microsoft.Maui.Controls.Xaml;
using System.Globalization;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;

[AcceptEmptyServiceProvider]
public sealed class DrawerBottomMarginMultiConverter : IMultiValueConverter, IMarkupExtension
{
    public double Minimum { get; set; }

    public object Convert(object[]? values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values == null)
        {
            return new Thickness(0, 0, 0, Minimum);
        }

        double bottom = Minimum;

        foreach (object? v in values)
        {
            // Inputs that are not doubles, or that are zero or negative, add nothing; with Minimum
            // 8 and values {100, -5, "x"}, the bottom margin is 108.
            if (v is double d && d > 0)
            {
                bottom += d;
            }
        }

        return new Thickness(0, 0, 0, bottom);
    }

    public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) => throw new NotSupportedException("One way converter");

    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
