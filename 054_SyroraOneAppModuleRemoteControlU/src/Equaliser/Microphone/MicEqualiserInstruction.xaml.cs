/*
 * A XAML-compiled full-screen overlay page that hands its injected view model to the overlay base
 * class.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Microphone;
using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MicEqualiserInstruction : OneAppFullScreenOverlay
{
    public MicEqualiserInstruction(MicEqualiserInstructionViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor, so the view model reaches the base before the markup
        // elements are built.
        InitializeComponent();
    }
}
