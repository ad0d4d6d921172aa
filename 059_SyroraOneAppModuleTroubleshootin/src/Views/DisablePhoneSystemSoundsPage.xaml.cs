/*
 * Code-behind for a page that takes its view model in the constructor and hands it to the base
 * page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class DisablePhoneSystemSoundsPage : OneAppContentPage
{
    public DisablePhoneSystemSoundsPage(DisablePhoneSystemSoundsViewModel viewModel) : base(viewModel)
    {
        // Loads the page's XAML-defined elements; this runs after the base constructor has
        // received the view model.
        InitializeComponent();
    }
}
