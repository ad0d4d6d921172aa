/*
 * Shows a full-screen overlay, handing its view model to the overlay base before loading the XAML
 * layout.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.RemoteControl.UI.Tinnitus;

public sealed partial class TinnitusLearnMoreView : OneAppFullScreenOverlay
{
    public TinnitusLearnMoreView(TinnitusLearnMoreViewModel viewModel)
        : base(viewModel)
    {
        // Builds the XAML-declared content, after base(viewModel) has run.
        InitializeComponent();
    }
}
