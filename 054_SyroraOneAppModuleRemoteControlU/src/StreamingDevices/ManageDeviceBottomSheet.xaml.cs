/*
 * Shows a bottom sheet popup whose view model goes to the base popup constructor before its XAML
 * layout loads.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

public partial class ManageDeviceBottomSheet: OneAppBottomSheetPopup
{
    public ManageDeviceBottomSheet(ManageDeviceViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
