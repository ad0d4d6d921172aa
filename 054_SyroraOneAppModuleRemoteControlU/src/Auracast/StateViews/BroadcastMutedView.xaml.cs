/*
 * Code-behind for a vertical stack view that only loads its XAML content; the container page shows
 * it for the Paused broadcast state.
 */
using System.Reflection;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.StateViews;

public sealed partial class BroadcastMutedView : VerticalStackLayout
{
    public BroadcastMutedView()
    {
        InitializeComponent();
    }
}
