/*
 * Shows a bottom sheet popup for a given view model: the model becomes the binding context, and
 * its loading flag, device list and learn-more command drive the sheet's loading state, content
 * and right button.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

[XamlFilePath("StreamingDevices/StreamingDevicesBottomSheet.xaml")]
public partial class StreamingDevicesBottomSheet : OneAppBottomSheetPopup
{
    public StreamingDevicesBottomSheet(StreamingDevicesViewModel viewModel)
    {
        InitializeComponent();

        BindingContext = viewModel;

        // Each path names a view model property and resolves against the BindingContext set above.
        this.SetBinding(IsLoadingProperty, nameof(StreamingDevicesViewModel.IsLoading));
        this.SetBinding(ContentProperty, nameof(StreamingDevicesViewModel.StreamingDevices));
        this.SetBinding(RightButtonCommandProperty, nameof(StreamingDevicesViewModel.LearnMoreCommand));
    }
}
