/*
 * Page that receives its SendEmailViewModel through the constructor, hands it to the base page,
 * then loads its XAML markup.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.SendEmail.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.SendEmail.Views;

public partial class SendEmailPage : OneAppContentPage
{
    public SendEmailPage(SendEmailViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
