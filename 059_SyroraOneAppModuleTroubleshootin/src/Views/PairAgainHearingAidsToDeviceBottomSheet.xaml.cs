/*
 * A bottom sheet popup view whose constructor passes its view model to the base popup, then builds
 * its XAML-defined layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class PairAgainHearingAidsToDeviceBottomSheet : OneAppBottomSheetPopup
{
    public PairAgainHearingAidsToDeviceBottomSheet(PairAgainHearingAidsToDeviceBottomSheetViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has received the view model.
        InitializeComponent();
    }
}
