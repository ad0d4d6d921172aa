/*
 * View for the hearing aids overview; takes its view model through the constructor.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public sealed partial class HearingAidsOverviewView : INavigationAware
{
    public HearingAidsOverviewView(HearingAidsOverviewViewModel viewModel)
    {
        // Set before InitializeComponent, so the view model exists when the markup loads.
        ViewModel = viewModel;
        InitializeComponent();
    }
}
