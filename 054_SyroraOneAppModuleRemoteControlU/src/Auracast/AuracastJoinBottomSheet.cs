/*
 * Bottom sheet popup that passes its view model to the base popup and builds its declared layout.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast;

public sealed partial class AuracastJoinBottomSheet : global::Syrora.OneApp.Lib.UI.VisualLayer.Page.OneAppBottomSheetPopup
{
	public AuracastJoinBottomSheet(AuracastJoinViewModel viewModel)
		: base(viewModel)
	{
		// Creates the controls from the class's paired markup; without this call the sheet stays
		// empty.
		InitializeComponent();
	}
}
