/*
 * Code-behind for a page that hands its view model to the base page constructor, then builds the
 * page's XAML-declared controls.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class BetaWarningPage: OneAppContentPage
{
    public BetaWarningPage(BetaWarningViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}
