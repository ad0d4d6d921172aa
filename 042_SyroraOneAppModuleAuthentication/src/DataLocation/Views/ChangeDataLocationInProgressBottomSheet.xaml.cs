/*
 * Code-behind for a bottom sheet popup, which passes its view model to the base popup constructor
 * and then builds its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DataLocation.Views;

public partial class ChangeDataLocationInProgressBottomSheet : OneAppBottomSheetPopup
{
    public ChangeDataLocationInProgressBottomSheet(ChangeDataLocationInProgressViewModel viewModel)
        : base(viewModel)
    {
        // Builds the controls declared in the paired XAML file after the base constructor has
        // taken the view model.
        InitializeComponent();
    }
}
