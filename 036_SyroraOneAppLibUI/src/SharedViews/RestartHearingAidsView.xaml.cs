/*
 * A vertical stack layout view whose children are declared in XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.SharedViews;

public sealed partial class RestartHearingAidsView : VerticalStackLayout
{
    public RestartHearingAidsView()
    {
        // Loads the XAML-declared children; without this call the layout stays empty.
        InitializeComponent();
    }
}
