/*
 * Code-behind for a bottom sheet popup that passes its failure view model to the base popup before
 * loading its markup.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DataLocation.Views
{
    public partial class ChangeDataLocationFailedBottomSheet : OneAppBottomSheetPopup
    {
        public ChangeDataLocationFailedBottomSheet(ChangeDataLocationFailedViewModel viewModel)
            : base(viewModel)
        {
            // Builds the controls declared in the paired XAML, after the base constructor has
            // already received the view model.
            InitializeComponent();
        }
    }
}
