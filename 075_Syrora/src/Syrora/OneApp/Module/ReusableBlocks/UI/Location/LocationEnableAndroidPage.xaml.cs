/*
 * Page code-behind that hands its view model to the base page constructor, then builds its
 * XAML-defined layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Location;

public partial class LocationEnableAndroidPage :
    OneAppContentPage
{
    public LocationEnableAndroidPage(LocationEnabledViewModel viewModel)
        : base(viewModel)
    {
        // Runs after the base constructor, so the view model has already been passed on when the
        // markup loads.
        InitializeComponent();
    }
}
