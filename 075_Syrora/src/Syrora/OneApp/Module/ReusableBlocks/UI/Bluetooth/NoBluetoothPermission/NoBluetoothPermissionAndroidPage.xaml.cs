/*
 * Builds a MAUI content page from XAML compiled at build time, taking the Android view model
 * through its constructor.
 */
using Syrora.OneApp.Lib.UI.SharedViews;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.NoBluetoothPermission;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Bluetooth.NoBluetoothPermission;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NoBluetoothPermissionAndroidPage : OneAppContentPage
{
	public NoBluetoothPermissionAndroidPage(NoBluetoothPermissionAndroidViewModel viewModel) : base(viewModel)
	{
		// Runs after the base constructor has received the view model.
		InitializeComponent();
	}
}
