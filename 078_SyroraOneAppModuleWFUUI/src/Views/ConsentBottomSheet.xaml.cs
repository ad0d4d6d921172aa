/*
 * Code-behind for a bottom-sheet popup whose XAML is compiled at build time; the view model is
 * passed to the base popup.
 */
namespace Syrora.OneApp.Module.WFU.UI.Views;

using Core.Consent;
using Lib.UI.Automation;
using Lib.UI.Translations;
using Lib.UI.VisualLayer.Page;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConsentBottomSheet : OneAppBottomSheetPopup
{
    public ConsentBottomSheet(ConsentBottomSheetViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the paired XAML, after the base constructor has received
        // the view model.
        InitializeComponent();
    }
}
