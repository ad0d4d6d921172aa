/*
 * Bottom sheet popup that passes its confirm view model to the base popup class.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DataLocation.Views;

public partial class ChangeDataLocationBottomSheet : OneAppBottomSheetPopup
{
    public ChangeDataLocationBottomSheet(ChangeDataLocationConfirmViewModel viewModel) : base(viewModel)
    {
        // Loads the layout declared in the matching XAML, after the base constructor has received
        // the view model.
        InitializeComponent();
    }
}
