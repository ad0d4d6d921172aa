using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

/// <summary>
/// Implementing IMarkupExtension lets this converter be declared inline in a binding, without a
/// resource entry.
/// </summary>
[AcceptEmptyServiceProvider]
public sealed class SetAlphaChannelConverter : IValueConverter, IMarkupExtension
{
    /// <summary>
    /// The value of alpha channel. Can be between 0.0F and 1.0f, where 0.0F is transparent 1.0f - fully opaque
    /// </summary>
    public float Alpha { get; set; } = 1F;

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Anything that is not a Color, including null, converts to null instead of throwing.
        return value is Color color
            ? color.WithAlpha(Alpha)
            : null;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        // Returns the same instance, so the Alpha set in markup applies to every conversion
        // through it.
        return this; //This is to support inline declaration of SetAlphaChannelConverter
    }
}
