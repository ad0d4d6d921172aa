/*
 * Bottom sheet popup that passes its view model to the base popup class.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Popups;

public partial class NoInternetBottomSheet : OneAppBottomSheetPopup
{
    public NoInternetBottomSheet(NoInternetViewModel viewModel)
        : base(viewModel)
    {
        // Creates the controls declared in the paired XAML file.
        InitializeComponent();
    }
}
