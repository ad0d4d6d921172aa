/*
 * Appends the converter parameter to a bound string for one-way display, and can be used directly
 * as a XAML markup extension.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;

/// <summary>
/// Add postfix converter (one way)
/// </summary>
public class AddPostfixConverter : IValueConverter, IMarkupExtension
{
    /// <inheritdoc />
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var postfix = parameter as string;
        // For example, "5" with "dB" gives "5 dB". A blank string yields the postfix alone, and
        // any non-string value yields an empty string.
        return value is string current ? (string.IsNullOrWhiteSpace(current) ? postfix! : $"{current} {postfix}".Trim()) : string.Empty;
    }

    /// <inheritdoc />
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException("One way converter");
    }

    /// <inheritdoc />
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        // Returns this same instance, so XAML can use the converter inline without a resource.
        return this;
    }
}
