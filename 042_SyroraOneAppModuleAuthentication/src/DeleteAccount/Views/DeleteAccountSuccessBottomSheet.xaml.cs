/*
 * Bottom sheet popup that passes its view model to the base popup class, then loads its layout
 * from XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DeleteAccount.Views;

public partial class DeleteAccountSuccessBottomSheet : OneAppBottomSheetPopup
{
    public DeleteAccountSuccessBottomSheet(DeleteAccountSuccessViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the paired XAML file for this partial class.
        InitializeComponent();
    }
}
