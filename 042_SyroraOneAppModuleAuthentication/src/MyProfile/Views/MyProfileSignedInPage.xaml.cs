/*
 * Page code-behind that hands its view model to the base page, then builds the controls declared
 * in its XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.MyProfile.Views;

public partial class MyProfileSignedInPage : OneAppContentPage
{
    public MyProfileSignedInPage(MyProfileSignedInViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has received the view model.
        InitializeComponent();
    }
}
