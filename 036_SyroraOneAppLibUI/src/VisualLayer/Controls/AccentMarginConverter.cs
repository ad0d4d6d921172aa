/*
 * Builds a Thickness from three bound doubles: the top and bottom are factors applied to the first
 * value, the right side comes from the application's resource under "Spacing_xs", and the left is
 * zero. It also acts as its own markup extension, handing back the same instance so XAML can
 * create it inline.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Globalization;
using System.Text;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// Provides markup-friendly conversion logic for the <see cref="AccentMarginConverter"/> class.
/// </summary>
public sealed class AccentMarginConverter
    : IMultiValueConverter, IMarkupExtension<AccentMarginConverter>
{
    /// <inheritdoc cref="IMultiValueConverter.Convert(object[], Type, object, CultureInfo)"/>
    public object? Convert(object?[]? values, Type? targetType, object? parameter, CultureInfo? culture)
    {
        // Exactly three values are needed, each a boxed double; an int, a null or a missing value
        // skips the calculation.
        if (values is { Length: 3}
            && values[0] is double spacingXs
            && values[1] is double topFactor
            && values[2] is double bottomFactor
            )
        {
            var spacingXsTop = Application.Current!.GetResource<double>("Spacing_xs");

            // For example, spacingXs 4, topFactor 2 and bottomFactor 0.5 give top 8 and bottom 2.
            var marginTop = topFactor * spacingXs;
            var marginBottom = bottomFactor * spacingXs;
            return new Thickness(
                left: 0,
                top: marginTop,
                right: spacingXsTop,
                bottom: marginBottom
                );
        }

        // The default here is null, so the target gets no Thickness.
        return default;
    }

    /// <inheritdoc cref="IMultiValueConverter.ConvertBack(object, Type[], object, CultureInfo)"/>
    public object[]? ConvertBack(object? value, Type?[]? targetTypes, object? parameter, CultureInfo? culture)
    {
        // Conversion is one way only, so a binding that writes back throws.
        throw new NotSupportedException();
    }

    /// <inheritdoc cref="IMarkupExtension{T}.ProvideValue(IServiceProvider)"/>
    public AccentMarginConverter ProvideValue(IServiceProvider serviceProvider) => this;

    /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
    object? IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
