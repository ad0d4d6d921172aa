/*
 * Gives XAML a length equal to a percentage of the screen's shorter side, read from ScreenSize in
 * points when the extension is evaluated.
 */
using System;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

// ReSharper disable once RedundantExtendsListEntry
[AcceptEmptyServiceProvider]
public sealed class ScreenShorterDimensionExtension : IMarkupExtension<double>
{
    public int Percent { get; set; } = 100;

    public double ProvideValue(IServiceProvider serviceProvider)
    {
        // The division is done in double, so on a 390 by 844 screen, Percent 25 gives 97.5.
        // Percent is not clamped.
        return Math.Min(ScreenSize.HeightPt, ScreenSize.WidthPt) * Percent / 100;
    }

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
