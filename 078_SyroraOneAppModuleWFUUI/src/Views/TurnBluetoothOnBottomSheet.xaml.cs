/*
 * Bottom sheet popup code-behind that passes its view model to the base popup class.
 */
using System.Dynamic;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class TurnBluetoothOnBottomSheet : OneAppBottomSheetPopup
{
	public TurnBluetoothOnBottomSheet(TurnBluetoothOnViewModel viewModel) : base(viewModel)
    {
		// Builds the XAML-declared layout after the base constructor has already received the view
		// model.
		InitializeComponent();
	}
}
