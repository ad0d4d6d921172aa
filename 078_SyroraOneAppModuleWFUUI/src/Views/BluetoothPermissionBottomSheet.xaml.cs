/*
 * Bottom sheet popup for a Bluetooth permission view model, laid out in XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class BluetoothPermissionBottomSheet : OneAppBottomSheetPopup
{
    public BluetoothPermissionBottomSheet(BluetoothPermissionViewModel viewModel) : base(viewModel)
    {
        // Loads the XAML layout after the base constructor has already received the view model.
        InitializeComponent();
    }
}
