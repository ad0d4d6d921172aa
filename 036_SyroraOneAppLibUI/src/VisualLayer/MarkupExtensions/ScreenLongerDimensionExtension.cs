/*
 * Gives XAML a length equal to a percentage of the screen's longer side, read from ScreenSize in
 * points when the extension is evaluated.
 */
using System;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

// ReSharper disable once RedundantExtendsListEntry
[AcceptEmptyServiceProvider]
public sealed class ScreenLongerDimensionExtension : IMarkupExtension<double>
{
    public int Percent { get; set; } = 100;

    public double ProvideValue(IServiceProvider serviceProvider)
    {
        // For example, on a 390 by 844 screen, Percent 50 gives 422. Percent is not clamped, so
        // 150 gives 1266.
        return Math.Max(ScreenSize.HeightPt, ScreenSize.WidthPt) * Percent / 100;
    }

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
