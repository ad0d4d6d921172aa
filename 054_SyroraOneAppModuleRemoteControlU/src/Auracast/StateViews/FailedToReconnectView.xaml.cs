/*
 * Code-behind for a vertical-layout view whose constructor only loads its XAML content.
 */
using Syrora.OneApp.Lib.UI.VisualLayer;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.StateViews;

public sealed partial class FailedToReconnectView : OneAppVerticalLayout
{
    public FailedToReconnectView()
    {
        InitializeComponent();
    }
}
