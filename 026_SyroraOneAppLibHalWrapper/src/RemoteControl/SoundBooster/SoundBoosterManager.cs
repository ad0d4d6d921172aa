/*
 * Tracks whether the sound booster is on across both hearing instruments, and lets callers switch
 * it or re-read it. Device notifications, local updates pushed after a successful set or refresh,
 * and per-side disconnects are merged into one stream of per-side events. That stream is folded
 * into a left/right pair of nullable flags and reduced to one bool, which is cached in
 * CurrentState and replayed to late subscribers. SetBoosterState and Refresh feed their results
 * back through the same internal subject, so the stream reflects them even without a device event.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster;

public sealed class SoundBoosterManager : ISoundBoosterManager, IRefreshSoundBoosterManager
{
    /// <summary>
    /// Carries locally known per-side states into BoosterEnabledStream; only
    /// TriggerBoosterStateUpdate writes to it.
    /// </summary>
    private readonly Subject<BoosterStateEventData> _changeTrigger = new();
    private readonly IHiCommandExecutor _commandExecutor;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IUtlSupportController _utlSupportController;

    public SoundBoosterManager(
        IHiEventNotifier hiEventNotifier,
        IHiCommandExecutor commandExecutor,
        ISessionStateTracker sessionStateTracker,
        IUtlSupportController utlSupportController,
        IAppLogger<SoundBoosterManager> logger)
    {
        _commandExecutor = commandExecutor;
        _sessionStateTracker = sessionStateTracker;
        _utlSupportController = utlSupportController;

        // Scan starts with both sides unknown and keeps the latest flag for each side, and
        // DistinctUntilChanged drops events that leave the pair unchanged. Replay(1).AutoConnect
        // subscribes to the sources on the first subscriber, so CurrentState stays false until
        // something subscribes, and later subscribers get the last value at once.
        BoosterEnabledStream = hiEventNotifier.OfType<SoundBoosterEvent>()
            .Select(hiEvent => new BoosterStateEventData(hiEvent.Side, hiEvent.IsEnabled))
            .Merge(_changeTrigger)
            .Merge(GetDisconnectStream(Side.Left))
            .Merge(GetDisconnectStream(Side.Right))
            .Scan(new HiData<bool?>(null, null), UpdateBoosterBinauralState)
            .DistinctUntilChanged()
            .Select(IsEnabledForAll)
            .Do(state => CurrentState = state)
            .Do(state => logger.Debug("SoundBooster state changed to: {state}", state))
            .Replay(1)
            .AutoConnect();
    }

    public IObservable<Boolean> BoosterEnabledStream { get; }

    public bool CurrentState { get; private set; }

    public async Task<bool> SetBoosterState(bool isEnabled)
    {
        CommandResult<System.Reactive.Unit> result =
            await _commandExecutor.ExecuteAsync<ISetNoiseSuppressionBoostCommand, bool>(isEnabled);

        if (result.ResultType == ResultType.Success)
        {
            // The command sets both instruments, so the same value is recorded for each side.
            TriggerBoosterStateUpdate(isEnabled, isEnabled);
        }

        return result.ResultType == ResultType.Success;
    }

    public async Task Refresh()
    {
        if (IsSupported())
        {
            CommandResult<HiData<bool?>> result =
                await _commandExecutor.ExecuteAsync<IGetNoiseSuppressionBoostCommand, System.Reactive.Unit, HiData<bool?>>(System.Reactive.Unit.Default);

            // If the result carries no data, both values are null and nothing is pushed.
            TriggerBoosterStateUpdate(result.Result?.Left, result.Result?.Right);
        }
    }

    public bool IsSupported()
    {
        return (_sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == Hal.Session.Contracts.HearingInstrument.HearingAidProtocol.OtbRoundRobin) ||
               (_utlSupportController.ServiceSupported("mcesystemcontrol"));
    }

    /// <summary>
    /// Emits a cleared (null) state for the side each time it becomes disconnected.
    /// DistinctUntilChanged keeps a lasting disconnect from repeating, and a first state that is
    /// already disconnected also emits.
    /// </summary>
    private IObservable<BoosterStateEventData> GetDisconnectStream(Side side) =>
        _sessionStateTracker.Select(s => s.GetStatusForSide(side) is DisconnectedStatus)
            .DistinctUntilChanged()
            .Where(isDisconnected => isDisconnected)
            .Select(_ => new BoosterStateEventData(side, null));

    /// <summary>
    /// Any side other than Left updates the Right slot.
    /// </summary>
    private static HiData<bool?> UpdateBoosterBinauralState(HiData<bool?> currentState, BoosterStateEventData changeEvent) => changeEvent.Side switch
    {
        Side.Left => currentState with { Left = changeEvent.State },
        _ => currentState with { Right = changeEvent.State }
    };

    /// <summary>
    /// True only when at least one side is known and no known side is off: (true, null) gives true,
    /// (true, false) gives false, and (null, null) gives false.
    /// </summary>
    private static bool IsEnabledForAll(HiData<bool?> values) =>
        (values.Left is not null || values.Right is not null) &&
        values.Left is not false &&
        values.Right is not false;

    private void TriggerBoosterStateUpdate(
        bool? left,
        bool? right)
    {
        // Values for sides whose status is not activated are dropped rather than stored.
        if (left is not null && _sessionStateTracker.CurrentState.LeftConnectionStatus is ActivatedStatus)
        {
            _changeTrigger.OnNext(new BoosterStateEventData(Side.Left, left.Value));
        }

        if (right is not null && _sessionStateTracker.CurrentState.RightConnectionStatus is ActivatedStatus)
        {
            _changeTrigger.OnNext(new BoosterStateEventData(Side.Right, right.Value));
        }
    }

    private sealed record BoosterStateEventData(Side Side, bool? State);
}
