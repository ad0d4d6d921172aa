/*
 * Page code-behind that hands its view model to the OneAppContentPage base constructor, then
 * builds the XAML-defined UI.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport;

namespace Syrora.OneApp.Module.AboutTheApp.UI.HelpAndSupport;

public partial class HelpAndSupportView : OneAppContentPage
{
    public HelpAndSupportView(HelpAndSupportViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor, so the view model is passed on before the markup loads.
        InitializeComponent();
    }
}
