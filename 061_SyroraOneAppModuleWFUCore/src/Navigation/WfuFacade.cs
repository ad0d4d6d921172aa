/*
 * Exposes the firmware-update entry points and a single update-state stream. The constructor maps
 * one app message to starting the flow with no parameter, and builds State by combining a session
 * flag for an unfinished update with two availability trackers. That stream is throttled and
 * deduplicated. Start resolves the lazily created flow only when it is first used, and IsSupported
 * re-reads the current session state on each access.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;
using Syrora.OneApp.Module.Contracts.Wfu;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

namespace Syrora.OneApp.Module.WFU.Core.Navigation;

internal class WfuFacade : IWfuFacade, IAlertBarInteractionSource
{
    private readonly Lazy<IWfuFlow> _wfuFlow;
    private readonly ISessionStateTracker _sessionStateTracker;

    public WfuFacade(Lazy<IWfuFlow> wfuFlow, ISessionStateTracker sessionStateTracker,
        IUpdateAvailabilityTracker availabilityTracker,
        IAvailabilityNotificationsTracker availabilityNotificationsTracker)
    {
        _wfuFlow = wfuFlow;
        _sessionStateTracker = sessionStateTracker;

        Interactions = new Dictionary<AppMessageId, Func<Task>>
        {
            { AppMessageId.ControlMessageAppOpenUpdate, () => Start(null) }
        };
        
        // CombineLatest emits nothing until all three sources have produced a value. After that,
        // the throttle forwards a state only once 500 ms pass with no newer value, and
        // DistinctUntilChanged drops repeats of the same state.
        State = sessionStateTracker.Select(state => state.AnyStatusIs<FwUpdateUnfinished>())
            .CombineLatest(
                availabilityNotificationsTracker,
                availabilityTracker,
                    ToWfuState)
            .Throttle(TimeSpan.FromMilliseconds(500), ReactiveUI.RxApp.TaskpoolScheduler)
            .DistinctUntilChanged();
    }

    public IReadOnlyDictionary<AppMessageId, Func<Task>> Interactions { get; }

    public IObservable<WfuState> State { get; }

    public bool IsSupported => _sessionStateTracker.CurrentState.AreHiUpdateable();

    public Task Start(WfuParameter wfuParameter) => _wfuFlow.Value.StartAsync(wfuParameter);

    /// <summary>
    /// Priority runs unfinished, then the notifications tracker's flag, then plain availability.
    /// For example, (true, true, true) gives Unfinished, and (false, false, true) gives Available.
    /// </summary>
    private static WfuState ToWfuState(bool unfinished, bool availableReady, bool available)
        => unfinished
            ? WfuState.Unfinished
            : availableReady
                ? WfuState.AvailableReady
                : available
                    ? WfuState.Available
                    : WfuState.UpToDate;
}
