/*
 * Bottom sheet popup code-behind that takes its confirmation view model through the constructor
 * and passes it to the base popup.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DeleteAccount.Views;

public partial class DeleteAccountConfirmBottomSheet : Syrora.OneApp.Lib.UI.VisualLayer.Page.OneAppBottomSheetPopup
{
    public DeleteAccountConfirmBottomSheet(DeleteAccountConfirmViewModel viewModel)
        : base(viewModel)
    {
        // Loads the XAML-declared layout; this runs only after the base constructor has received
        // the view model.
        InitializeComponent();
    }
}
