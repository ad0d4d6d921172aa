/*
 * Account-creation page whose constructor passes the given view model to the base page, then loads
 * its markup.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.SignUp.Views;

public partial class CreateAccountPage : OneAppContentPage
{
    public CreateAccountPage(CreateAccountViewModel viewModel) : base(viewModel)
    {
        // Creates the controls declared in the page's companion XAML markup.
        InitializeComponent();
    }
}
