/*
 * Bottom sheet popup whose constructor passes its view model to the base popup, then loads the
 * layout declared in XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast;

public sealed partial class AuracastInvalidCodeBottomSheet : OneAppBottomSheetPopup
{
    public AuracastInvalidCodeBottomSheet(AuracastInvalidCodeViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
