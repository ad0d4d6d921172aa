/*
 * Bottom sheet popup whose constructor passes its view model to the base popup and then builds the
 * controls declared in its XAML.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

public partial class SingleDeviceInfoBottomSheet : OneAppBottomSheetPopup {
    public SingleDeviceInfoBottomSheet(SingleDeviceInfoViewModel viewModel) : base(viewModel) {
        // Runs after the base constructor, and creates the controls defined in the paired XAML
        // file; without this call the sheet has no content.
        InitializeComponent();
    }
}
