/*
 * Two TV adapter pairing screens that inherit the tutorial link and its open command from
 * VideoTutorialViewModel and add the aids' battery type. BatteryType is read from the session
 * tracker's current state on every get and raises no change notification of its own.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

/// <summary>
/// Pair the TV adapter with the hearing aids: the restart step is shown for the aids' battery type.
/// </summary>
public sealed class PairTvaWithHearingAidsViewModel : VideoTutorialViewModel
{
    private readonly ISessionStateTracker _sessionStateTracker;

    public PairTvaWithHearingAidsViewModel(ITroubleshootingFlow flow, IWebBrowser webBrowser, ISessionStateTracker sessionStateTracker)
        : base(flow, webBrowser)
    {
        _sessionStateTracker = sessionStateTracker;
    }

    /// <summary>
    /// The page's step-2 triggers compare this value with Rechargeable, Disposable and Mixed. A
    /// null result matches none of them, so every step-2 variant stays hidden.
    /// </summary>
    public BatteryType? BatteryType => _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType();
}

public sealed class PairTvaWithHearingAidsAgainViewModel : VideoTutorialViewModel
{
    private readonly ISessionStateTracker _sessionStateTracker;

    public PairTvaWithHearingAidsAgainViewModel(ITroubleshootingFlow flow, IWebBrowser webBrowser, ISessionStateTracker sessionStateTracker)
        : base(flow, webBrowser)
    {
        _sessionStateTracker = sessionStateTracker;
    }

    public BatteryType? BatteryType => _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType();
}
