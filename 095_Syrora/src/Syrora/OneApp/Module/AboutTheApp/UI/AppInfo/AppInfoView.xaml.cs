/*
 * Page that takes its view model through the constructor, passes it to the base page, then loads
 * its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.AboutTheApp.Core.AppInfo;

namespace Syrora.OneApp.Module.AboutTheApp.UI.AppInfo;

public partial class AppInfoView : OneAppContentPage
{
    public AppInfoView(AppInfoViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has already received the view model.
        this.InitializeComponent();
    }
}
