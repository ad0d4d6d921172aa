/*
 * Page code-behind that takes its view model through the constructor and passes it to the base
 * page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Location.IosFlow;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Location;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LocationServicesIosPage : OneAppContentPage
{
    public LocationServicesIosPage(LocationServicesViewModel viewModel)
        : base(viewModel)
    {
        // Builds the XAML-declared controls after the base constructor has already run.
        InitializeComponent();
    }
}
