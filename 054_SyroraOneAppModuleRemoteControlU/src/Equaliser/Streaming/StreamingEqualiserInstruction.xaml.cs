/*
 * Shows a full-screen overlay for streaming equaliser instructions, driven by the injected view
 * model.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Streaming;

public partial class StreamingEqualiserInstruction : OneAppFullScreenOverlay, INavigationAware
{
    /// <summary>
    /// The base constructor gets the view model before InitializeComponent builds the XAML-defined
    /// content.
    /// </summary>
    public StreamingEqualiserInstruction(StreamingEqualiserInstructionViewModel viewModel)
        : base(viewModel) =>
        InitializeComponent();
}
