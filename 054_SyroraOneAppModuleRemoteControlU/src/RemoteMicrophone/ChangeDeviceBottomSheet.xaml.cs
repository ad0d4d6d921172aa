/*
 * Bottom sheet popup that gets its view model from the caller and hands it to the base popup.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.RemoteMicrophone;

using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

public partial class ChangeDeviceBottomSheet : OneAppBottomSheetPopup
{
    public ChangeDeviceBottomSheet(ChangeDeviceViewModel viewModel) : base(viewModel)
    {
        // Loads the controls declared in this sheet's XAML.
        this.InitializeComponent();
    }
}
