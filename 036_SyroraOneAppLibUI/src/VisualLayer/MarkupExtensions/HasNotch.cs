/*
 * Supplies the result of ScreenInfo.HasNotch() to XAML as a boolean when the XAML is loaded; the
 * value is read once and not updated afterwards.
 */
using System;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

public sealed class HasNotch : IMarkupExtension<bool>
{
    public bool ProvideValue(IServiceProvider serviceProvider)
    {
        return ScreenInfo.HasNotch();
    }

#pragma warning disable CS8603
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
#pragma warning restore CS8603
        => ProvideValue(serviceProvider);
}
