/*
 * Bottom sheet popup for the recovery state: the constructor passes its view model to the base
 * popup as a ReactiveUI ReactiveObject.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Recovery
{
	/// <summary>The code-behing class of the BottomSheet displaying the RecoveryState</summary>
	public partial class RecoveryStateBottomSheet : global::Syrora.OneApp.Lib.UI.VisualLayer.Page.OneAppBottomSheetPopup
	{
		public RecoveryStateBottomSheet(global::Syrora.OneApp.Module.RemoteControl.Core.Recovery.RecoveryStateBottomSheetViewModel viewModel) : base((global::ReactiveUI.ReactiveObject)viewModel)
		{
			// Runs only after the base constructor has received the view model.
			InitializeComponent();
		}
	}
}
