/*
 * Page that passes its view model to the base page, then builds its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class PutTvaCloserToHearingAidsPage : OneAppContentPage
{
    public PutTvaCloserToHearingAidsPage(PutTvaCloserToHearingAidsViewModel viewModel) : base(viewModel)
    {
        // Runs only after the base constructor has taken the view model.
        InitializeComponent();
    }
}
