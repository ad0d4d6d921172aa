/*
 * Code-behind for a vertical stack layout whose content is declared in its paired XAML markup.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using DynamicData;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.StateViews;

public sealed partial class JoiningView : VerticalStackLayout
{
    public JoiningView()
    {
        // Builds the XAML-declared children; without this call the layout stays empty.
        InitializeComponent();
    }

}
