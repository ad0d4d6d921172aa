/*
 * Bottom sheet popup that passes its injected view model to the base popup, then builds its
 * XAML-declared layout in InitializeComponent.
 */
namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

using Syrora.OneApp.Lib.UI;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

public partial class CompanionNotFoundBottomSheet : OneAppBottomSheetPopup
{
    public CompanionNotFoundBottomSheet(CompanionNotFoundViewModel viewModel) : base(viewModel)
    {
        this.InitializeComponent();
    }
}
