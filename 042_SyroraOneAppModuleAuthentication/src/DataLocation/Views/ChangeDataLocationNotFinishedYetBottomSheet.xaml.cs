/*
 * Bottom sheet popup view that hands its injected view model to the base popup class before
 * building its layout.
 */
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DataLocation.Views;

public partial class ChangeDataLocationNotFinishedYetBottomSheet : OneAppBottomSheetPopup
{
    public ChangeDataLocationNotFinishedYetBottomSheet(ChangeDataLocationNotFinishedYetViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the paired XAML markup, after the base constructor has
        // received the view model.
        InitializeComponent();
    }
}
