/*
 * A full-screen overlay page whose layout comes from build-time compiled XAML and whose view model
 * goes to the base overlay.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Microsoft.Maui.Controls.Xaml;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StreamingDevicesInstruction : OneAppFullScreenOverlay
{
    public StreamingDevicesInstruction(StreamingDevicesInstructionViewModel viewModel) : base(viewModel)
    {
        // Builds the XAML elements only after the base constructor has received the view model.
        InitializeComponent();
    }
}
