using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DataTransferInProgress;

/// <summary>
/// Show progress on the transfer of user data from another location to here.
/// </summary>
public partial class DataTransferInProgressBottomSheet : OneAppBottomSheetPopup {
    /// <summary>
    /// Show progress on the transfer of user data from another location to here.
    /// </summary>
    public DataTransferInProgressBottomSheet(DataTransferInProgressViewModel viewModel) : base(viewModel) {
        // Set before InitializeComponent so the view model is already assigned when the XAML
        // content is built.
        ViewModel = viewModel;
        // Builds the sheet whose OK button binds GoBackCommand on this view model.
        InitializeComponent();
    }
}
