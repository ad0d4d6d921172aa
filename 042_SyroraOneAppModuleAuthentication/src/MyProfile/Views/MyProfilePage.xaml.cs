/*
 * Profile page code-behind that takes its view model through the constructor and passes it to the
 * base page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.MyProfile.Views;

public partial class MyProfilePage : OneAppContentPage
{
    public MyProfilePage(MyProfileViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the page's XAML once the base constructor has received
        // the view model.
        InitializeComponent();
    }
}
