/*
 * The view model goes to the base page constructor before InitializeComponent builds this page's
 * content.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class Use1HearingAidPage : OneAppContentPage
{
    public Use1HearingAidPage(Use1HearingAidViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
