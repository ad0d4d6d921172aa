/*
 * Code-behind for a XAML page that receives its view model by constructor and passes it to the
 * base page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.Shared.Views;

public partial class CheckEmailPage : OneAppContentPage
{
    public CheckEmailPage(CheckEmailViewModel viewModel) : base(viewModel)
    {
        // Builds the page's XAML-declared controls after the base constructor has received the
        // view model.
        InitializeComponent();
    }
}
