/*
 * Supplies the top inset of ScreenInfo's safe area to XAML when the XAML is loaded, so layouts can
 * offset content by it; the value is not refreshed afterwards.
 */
using System;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

public sealed class TopSafeArea : IMarkupExtension<double>
{
    public double ProvideValue(IServiceProvider serviceProvider)
    {
        return ScreenInfo.GetSafeArea().Top;
    }

#pragma warning disable CS8603
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
#pragma warning restore CS8603
        => ProvideValue(serviceProvider);
}
