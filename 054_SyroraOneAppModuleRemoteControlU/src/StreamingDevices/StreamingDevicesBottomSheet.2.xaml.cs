/*
 * Constructs the bottom sheet by loading its XAML markup, then setting IsCloseVisible to true.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

public partial class StreamingDevicesBottomSheet
{
    public StreamingDevicesBottomSheet()
    {
        InitializeComponent();
        // Assigned after InitializeComponent, so this value replaces any IsCloseVisible set in the
        // markup.
        IsCloseVisible = true;
    }
}
