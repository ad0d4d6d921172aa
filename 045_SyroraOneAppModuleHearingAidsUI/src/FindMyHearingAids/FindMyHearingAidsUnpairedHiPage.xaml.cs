/*
 * Code-behind for a content page: it passes the injected view model to the base page first, then
 * loads the XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;

public partial class FindMyHearingAidsUnpairedHiPage : OneAppContentPage
{
    public FindMyHearingAidsUnpairedHiPage(FindMyHearingAidsUnpairedHiViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
