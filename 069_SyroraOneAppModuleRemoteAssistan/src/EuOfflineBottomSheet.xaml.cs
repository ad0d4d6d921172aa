/*
 * Bottom sheet popup that passes its view model to the base popup, then builds its XAML-defined
 * layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

namespace Syrora.OneApp.Module.RemoteAssistance.UI
{
    public partial class EuOfflineBottomSheet : OneAppBottomSheetPopup
    {
        public EuOfflineBottomSheet(EuOfflineViewModel viewModel) : base(viewModel)
        {
            // Loads the XAML markup for this partial class, after the base constructor has
            // received the view model.
            InitializeComponent();
        }
    }
}
