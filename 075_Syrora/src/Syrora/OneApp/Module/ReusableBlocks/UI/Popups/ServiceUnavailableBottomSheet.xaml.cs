/*
 * Bottom sheet popup whose constructor passes its view model to the base popup before
 * InitializeComponent loads the layout declared in the paired XAML.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups;
using Microsoft.Maui.Animations;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Popups
{
    public partial class ServiceUnavailableBottomSheet : OneAppBottomSheetPopup
    {
        public ServiceUnavailableBottomSheet(ServiceNotAvailableViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
