/*
 * Supplies true to XAML when ScreenInfo reports physical navigation buttons and false for any
 * other navigation type; it is evaluated once, at load time.
 */
using System;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

public sealed class HasPermanentNavigationButton : IMarkupExtension<bool>
{
    public bool ProvideValue(IServiceProvider serviceProvider)
    {
        return ScreenInfo.GetNavigationType() == SystemNavigationType.PhysicalButtons;
    }

#pragma warning disable CS8603
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
#pragma warning restore CS8603
        => ProvideValue(serviceProvider);
}
