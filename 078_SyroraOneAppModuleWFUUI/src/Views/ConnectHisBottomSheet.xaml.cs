/*
 * Bottom sheet popup that hands its view model to the base popup and loads its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class ConnectHisBottomSheet : OneAppBottomSheetPopup
{
    public ConnectHisBottomSheet( ConnectHisViewModel viewModel ) : base( viewModel )
    {
        // Builds the controls declared in the paired XAML, after the base constructor has received
        // the view model.
        InitializeComponent();
    }
}
