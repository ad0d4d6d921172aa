/*
 * Page code-behind that hands its injected consent view model to the base page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.Consent;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class ConsentPage : OneAppContentPage
{
    public ConsentPage(ConsentViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the paired XAML markup.
        InitializeComponent();
    }
}
