/*
 * Code-behind that hands its view model to the base page and loads the page's XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

namespace Syrora.OneApp.Module.RemoteAssistance.UI;

public partial class LearnMorePage : OneAppContentPage
{
    public LearnMorePage(LearnMoreViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}
