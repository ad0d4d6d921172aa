/*
 * Code-behind for a bottom sheet popup that passes its view model to the base popup, then loads
 * its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DataLocation.Views;

public partial class ChangeDataLocationSucceedBottomSheet : OneAppBottomSheetPopup
{
	public ChangeDataLocationSucceedBottomSheet(ChangeDataLocationSucceedViewModel viewModel)
		: base(viewModel)
	{
		// The base constructor has already received the view model before the XAML elements are
		// built here.
		InitializeComponent();
	}
}
