/*
 * Full-screen overlay with two signal-strength indicators, which are marked connected once at
 * construction and set back to a fixed low RSSI value each time navigation reaches the page.
 */
namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;

using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;
using Microsoft.Maui.Controls;

public sealed partial class FindMyHearingAidsLearnMoreView : OneAppFullScreenOverlay, INavigationAware
{
    private const int MinimumSignificantRssiLevel = -100;

    public FindMyHearingAidsLearnMoreView(FindMyHearingAidsLearnMoreViewModel viewModel)
        : base(viewModel)
    {
        this.InitializeComponent();

        this.SignalStrengthViewControlLong.IsConnected = true;
        this.SignalStrengthViewControlShort.IsConnected = true;
    }

    public void OnNavigatedTo()
    {
        // Resetting here instead of in the constructor means every visit, not just the first,
        // starts both indicators from this same level.
        this.SignalStrengthViewControlLong.Rssi = MinimumSignificantRssiLevel;
        this.SignalStrengthViewControlShort.Rssi = MinimumSignificantRssiLevel;
    }
}
