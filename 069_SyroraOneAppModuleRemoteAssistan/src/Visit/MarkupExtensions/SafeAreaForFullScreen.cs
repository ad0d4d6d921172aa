/*
 * XAML markup extension that yields a double: the top inset of ScreenInfo's full-screen safe area,
 * read on each call.
 */
using System;
using Microsoft.Maui.Controls.Xaml;
using Syrora.OneApp.Lib.UI.VisualLayer;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit.MarkupExtensions;

public sealed class SafeAreaForFullScreen : IMarkupExtension<double>
{
    public double ProvideValue(IServiceProvider serviceProvider)
    {
        return ScreenInfo.GetSafeAreaForFullScreen().Top;
    }

    /// <summary>
    /// Non-generic interface member; it returns the same value boxed as object.
    /// </summary>
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
    {
        return ProvideValue(serviceProvider);
    }
}
