/*
 * Hands the view model to the content-page base and builds the XAML content through
 * InitializeComponent.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class CheckTheBatteriesPage : OneAppContentPage
{
    public CheckTheBatteriesPage(CheckTheBatteriesViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
