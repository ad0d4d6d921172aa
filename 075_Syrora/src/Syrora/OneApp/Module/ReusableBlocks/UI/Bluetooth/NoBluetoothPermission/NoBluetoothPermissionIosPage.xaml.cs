/*
 * Mirrors the Android page but takes the iOS view model; its XAML markup is compiled at build
 * time.
 */
using Syrora.OneApp.Lib.UI.SharedViews;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.NoBluetoothPermission;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Bluetooth.NoBluetoothPermission;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NoBluetoothPermissionIosPage : OneAppContentPage
{
	public NoBluetoothPermissionIosPage(NoBluetoothPermissionIosViewModel viewModel) : base(viewModel)
	{
		// Runs after the view model is passed to the base constructor.
		InitializeComponent();
	}
}
