/*
 * Fluent helpers that the view factory uses to put a state view inside a scroll container and then
 * inside a styled card border.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteControl.UI.Root;

internal static class RemoteControlViewExtension
{
    /// <summary>
    /// The margin and card style are looked up by resource key from the running application, while
    /// the padding is set directly.
    /// </summary>
    internal static Border WithBorder(this View view)
    {
        return new Border
        {
            Content = view,
            // Styles in MAUI does not resolve the Padding setter properly
            Padding = new Thickness(left: 24, top: 24, right: 24, bottom: 16),
            Margin = Application.Current.GetResource<Thickness>("Top_Spacing_xxl"),
            Style = Application.Current.GetResource<Style>("TabViewContentCardStyle")
        };
    }

    internal static ScrollView WithScroll(this View view) => new ScrollView { Content = view };
}
