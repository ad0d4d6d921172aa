/*
 * Page whose constructor takes its view model and passes it straight to the shared base content
 * page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class TurnOffBluetoothInAllNearbyDevicesPage : OneAppContentPage
{
    public TurnOffBluetoothInAllNearbyDevicesPage(TurnOffBluetoothInAllNearbyDevicesViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the page's XAML markup.
        InitializeComponent();
    }
}
