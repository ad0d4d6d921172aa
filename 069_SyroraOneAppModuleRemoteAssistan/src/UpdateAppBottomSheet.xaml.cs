/*
 * Bottom sheet popup that hands its update view model to the base popup and loads its XAML layout.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.UI;

using Core.ViewModels;

using Syrora.OneApp.Lib.UI.VisualLayer.Page;

public partial class UpdateAppBottomSheet : OneAppBottomSheetPopup
{
    public UpdateAppBottomSheet(UpdateAppViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the paired XAML, after the base constructor has received
        // the view model.
        this.InitializeComponent();
    }
}
