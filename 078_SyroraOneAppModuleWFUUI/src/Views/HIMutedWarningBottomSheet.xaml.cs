/*
 * Bottom-sheet popup that hands its view model to the shared popup base class, then builds its
 * XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.WFU.UI.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HIMutedWarningBottomSheet : OneAppBottomSheetPopup
{
	public HIMutedWarningBottomSheet(HIMutedWarningViewModel viewModel) : base(viewModel)
	{
		// Runs after the base constructor has already received the view model.
		InitializeComponent();
	}
}
