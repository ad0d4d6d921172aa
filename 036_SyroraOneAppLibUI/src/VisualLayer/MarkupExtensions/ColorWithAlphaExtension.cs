using System;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

// ReSharper disable once RedundantExtendsListEntry
[AcceptEmptyServiceProvider]
public sealed class ColorWithAlphaExtension : IMarkupExtension<Color>
{
    /// <summary>
    /// BaseColor is required, so markup must set it; ProvideValue returns a copy with Alpha
    /// applied, leaving BaseColor unchanged.
    /// </summary>
    public required Microsoft.Maui.Graphics.Color BaseColor { get; set; }

    /// <summary>
    ///     Alpha channel value, a floating point number between 0.0 and 1.0, where 1.0 is full opacity.
    /// </summary>
    public required float Alpha { get; set; } = 1.0f;

    public Microsoft.Maui.Graphics.Color ProvideValue(IServiceProvider serviceProvider) => BaseColor.WithAlpha(Alpha);

    /// <summary>
    /// Non-generic entry point used by the XAML loader; it forwards so both paths give the same
    /// colour.
    /// </summary>
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
