/*
 * Code-behind that passes its view model to the OneAppBottomSheetPopup base, then runs
 * InitializeComponent to build the sheet's XAML-defined content.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;

namespace Syrora.OneApp.Module.Troubleshooting.UI.BottomSheet;

public partial class OneHearingAidDisconnectedBottomSheet : OneAppBottomSheetPopup
{
    public OneHearingAidDisconnectedBottomSheet(OneHearingAidDisconnectedBottomSheetViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
