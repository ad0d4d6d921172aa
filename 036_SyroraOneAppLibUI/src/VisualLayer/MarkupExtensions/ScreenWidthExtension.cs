/*
 * Gives XAML a length equal to Percent percent of ScreenSize.WidthPt, evaluated at load time.
 * Percent defaults to 100, the full width, and is not clamped, so 150 yields one and a half
 * widths.
 */
using System;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

public sealed class ScreenWidthExtension : IMarkupExtension<double>
{
    public int Percent { get; set; } = 100;

    public double ProvideValue(IServiceProvider serviceProvider)
    {
        return ScreenSize.WidthPt * Percent / 100;
    }

#pragma warning disable CS8603
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
#pragma warning restore CS8603
        => ProvideValue(serviceProvider);
}
