/*
 * Gives XAML a length equal to Percent percent of ScreenSize.HeightPt, computed once at load. With
 * a height of 800 and Percent 25 it yields 200.
 */
using System;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

public sealed class ScreenHeightExtension : IMarkupExtension<double>
{
    public int Percent { get; set; } = 100;

    public double ProvideValue(IServiceProvider serviceProvider)
    {
        return ScreenSize.HeightPt * Percent / 100;
    }

#pragma warning disable CS8603
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
#pragma warning restore CS8603
        => ProvideValue(serviceProvider);
}
