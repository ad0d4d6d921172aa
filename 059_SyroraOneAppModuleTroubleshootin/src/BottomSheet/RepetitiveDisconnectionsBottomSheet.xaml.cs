/*
 * Passes the view model to the bottom-sheet base, then lets InitializeComponent create the sheet's
 * content from its XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;

namespace Syrora.OneApp.Module.Troubleshooting.UI.BottomSheet;

public partial class RepetitiveDisconnectionsBottomSheet : OneAppBottomSheetPopup
{
    public RepetitiveDisconnectionsBottomSheet(RepetitiveDisconnectionsBottomSheetViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
