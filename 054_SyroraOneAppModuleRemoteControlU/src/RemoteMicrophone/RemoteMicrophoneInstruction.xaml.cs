/*
 * A full-screen overlay page that hands its view model to the base overlay class.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

namespace Syrora.OneApp.Module.RemoteControl.UI.RemoteMicrophone;

public sealed partial class RemoteMicrophoneInstruction : OneAppFullScreenOverlay
{
    /// <summary>
    /// The base constructor takes the view model before InitializeComponent builds the XAML-defined
    /// content.
    /// </summary>
    public RemoteMicrophoneInstruction(RemoteMicrophoneInstructionViewModel viewModel) : base(viewModel) =>
        InitializeComponent();
}
