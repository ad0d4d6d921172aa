/*
 * Page code-behind that passes its view model to the OneAppContentPage base constructor.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Startup.Core.ViewModels;

namespace Syrora.OneApp.Module.Startup.UI.Views;

public partial class AppNoLongerAvailablePage : OneAppContentPage
{
    public AppNoLongerAvailablePage(AppNoLongerAvailableViewModel viewModel) : base(viewModel)
    {
        // Builds the XAML-declared content, after the base constructor has already received the
        // view model.
        InitializeComponent();
    }
}
