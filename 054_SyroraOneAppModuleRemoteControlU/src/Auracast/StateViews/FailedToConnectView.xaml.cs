/*
 * Backs a vertical layout view whose content is declared entirely in its paired XAML markup; the
 * code adds no behaviour of its own beyond building that content.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.RemoteControl.UI.Auracast.Converters;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.StateViews;

public sealed partial class FailedToConnectView : OneAppVerticalLayout
{
    public FailedToConnectView()
    {
        // This must run in the constructor so that the elements declared in the markup exist
        // before the view is used.
        InitializeComponent();
    }
}
