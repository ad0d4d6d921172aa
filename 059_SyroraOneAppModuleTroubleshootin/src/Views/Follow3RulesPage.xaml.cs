/*
 * Content page whose constructor passes the injected view model to the shared base page, then
 * loads its XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;


namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class Follow3RulesPage : OneAppContentPage
{
    public Follow3RulesPage(Follow3RulesViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has already received the view model.
        InitializeComponent();
    }
}
