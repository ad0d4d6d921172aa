/*
 * Page code-behind that passes its LocationPermissionViewModel to the OneAppContentPage base
 * constructor, then builds the XAML-defined layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Location.IosFlow;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Location;

public partial class LocationPermissionIosPage : OneAppContentPage
{
    public LocationPermissionIosPage(
        LocationPermissionViewModel viewModel)
        : base(viewModel)
    {
        // Runs only after the base constructor has received the view model.
        InitializeComponent();
    }
}
