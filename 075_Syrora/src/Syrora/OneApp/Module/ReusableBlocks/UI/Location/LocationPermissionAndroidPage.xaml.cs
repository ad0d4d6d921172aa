/*
 * Page code-behind that passes its location-permission view model to the base page, then builds
 * its XAML-declared controls.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Location
{
    public partial class LocationPermissionAndroidPage : OneAppContentPage
    {
        public LocationPermissionAndroidPage(LocationPermissionViewModel viewModel) : base(viewModel)
        {
            // Runs after the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
