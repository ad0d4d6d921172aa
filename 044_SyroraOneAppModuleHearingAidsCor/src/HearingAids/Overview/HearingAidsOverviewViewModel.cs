using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.Contracts.Wfu;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;

/// <summary>
/// The hearing aids tab: both aids' state as the status monitor keeps it (monitored while the tab is shown), the
/// firmware update state, and the entries to find my hearing aids, the settings, pairing new aids and the update.
/// An entry whose feature is not supported is null (the tab hides it).
/// </summary>
public sealed class HearingAidsOverviewViewModel : OneAppViewModel, INavigationAware
{
    private readonly IHearingAidsStatusMonitor _hearingAidsStatusMonitor;

    public HearingAidsOverviewViewModel(
        IHearingAidsStatusMonitor hearingAidsStatusMonitor,
        HearingAidsFacade hearingAidsFacade,
        IWfuFacade wfuFacade)
    {
        _hearingAidsStatusMonitor = hearingAidsStatusMonitor;
        HearingAids = hearingAidsStatusMonitor.HearingAidsBindable;

        GoToFindMyHearingAids = hearingAidsFacade.IsFindMyHearingAidsSupported()
            ? ReactiveCommand.CreateFromTask(() => hearingAidsFacade.GoToFindMyHearingAids(HearingAids.AnyHiPaired))
            : null;
        GoToHearingAidsSettings = ReactiveCommand.CreateFromTask(hearingAidsFacade.GoToHearingAidSettings);
        GoToPairNewHearingAids = ReactiveCommand.CreateFromTask(() => hearingAidsFacade.GoToPairNewHearingAids(HearingAids.AnyHiPaired));
        GoToWfu = wfuFacade.IsSupported ? ReactiveCommand.CreateFromTask(() => wfuFacade.Start(null)) : null;

        Subscriptions.Add(wfuFacade.State.Subscribe(state => WfuState = state));
    }

    public HearingAidsBindable HearingAids { get; }

    [Reactive] public WfuState WfuState { get; private set; } = WfuState.UpToDate;

    public ICommand? GoToFindMyHearingAids { get; }

    public ICommand GoToHearingAidsSettings { get; }

    public ICommand GoToPairNewHearingAids { get; }

    public ICommand? GoToWfu { get; }

    public void OnNavigatedTo() => _hearingAidsStatusMonitor.StartMonitoring();

    public void BeforeNavigatedFrom() => _hearingAidsStatusMonitor.StopMonitoring();
}
