/*
 * Keeps a combined left and right streaming state for the hearing instruments by folding three
 * sources into one replayed observable. The sources are streaming events from the instrument
 * notifier, results of an explicit Refresh query pushed through a subject, and per-side disconnect
 * transitions that reset that side. A scan updates one side per event and drops repeated states.
 * The latest value is also stored in CurrentState for synchronous readers.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using StreamingState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.StreamingState;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.InternalFramework;
using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State;

internal sealed class StreamingStateManager : IStreamingStateManager, IRefreshStreamingStateManager
{
    public IObservable<GeneralStreamingState> StreamingStateStream { get; }

    public StreamingStateManager(
        ISessionStateTracker sessionStateTracker,
        IHiCommandExecutor commandExecutor,
        IHiEventNotifier hiEventNotifier,
        IAppLogger<StreamingStateManager> logger)
    {
        _sessionStateTracker = sessionStateTracker;
        _commandExecutor = commandExecutor;

        // The pipeline starts from None. Replay(1) hands late subscribers the last state, and
        // AutoConnect(0) connects at once, so the scan, logging and CurrentState updates run even
        // before anyone subscribes.
        StreamingStateStream =
            hiEventNotifier.OfType<StreamingStateEvent>()
                           .Select(state => new StreamingStateEventData(state.Side, state.State))
                           .Merge(_refreshTrigger)
                           .Merge(GetDisconnectStream(Side.Left))
                           .Merge(GetDisconnectStream(Side.Right))
                           .Scan(GeneralStreamingState.None, UpdateStreamingState)
                           .DistinctUntilChanged()
                           .Do(state => CurrentState = state)
                           .Do(state => logger.Debug("Streaming state changed to: {state}", state))
                           .Replay(1)
                           .AutoConnect(0);
    }

    /// <summary>
    /// Queries both sides with one command and feeds the answers back through the same pipeline, so
    /// refreshed values are merged, deduplicated and logged exactly like events. A null Result
    /// pushes nothing.
    /// </summary>
    public async Task Refresh()
    {
        var result = await _commandExecutor
            .ExecuteAsync<IGetStreamingStateCommand, Unit, HiData<HalStreamingState>>(Unit.Default);

        if (result.Result is { Left: var left, Right: var right })
        {
            TriggerStateRefresh(left, right);
        }
    }

    public GeneralStreamingState CurrentState { get; private set; } = GeneralStreamingState.None;

    /// <summary>
    /// Scan step that replaces only the side named in the event and re-reads the binaural flag from
    /// the session tracker each time. Any side other than Left is treated as Right. For example,
    /// {Left=A, Right=B} plus a Right event carrying C gives {Left=A, Right=C}.
    /// </summary>
    private GeneralStreamingState UpdateStreamingState(
        GeneralStreamingState currentState,
        StreamingStateEventData changedEvent)
    {
        var isBinaural = _sessionStateTracker.CurrentState.IsBinaural();

        if (changedEvent.Side != Side.Left)
        {
            return currentState with { Right = changedEvent.State.ToGeneralStreamingState(), IsSessionBinaural = isBinaural };
        }

        return currentState with { Left = changedEvent.State.ToGeneralStreamingState(), IsSessionBinaural = isBinaural };
    }

    private sealed record StreamingStateEventData(
        Side Side,
        StreamingState? State);

    /// <summary>
    /// Emits a null-state event for the side each time its status turns Disconnected.
    /// DistinctUntilChanged keeps repeated session updates during a disconnect from resetting it
    /// again, and a first session value that is already disconnected counts as a transition.
    /// </summary>
    private IObservable<StreamingStateEventData> GetDisconnectStream(Side side)
    {
        return _sessionStateTracker.Select(s => s.GetStatusForSide(side) is DisconnectedStatus)
                                   .DistinctUntilChanged()
                                   .Where(isDisconnected => isDisconnected)
                                   .Select(_ => new StreamingStateEventData(side, null));
    }

    private void TriggerStateRefresh(HalStreamingState? left, HalStreamingState? right)
    {
        // A side is pushed only when the query returned data for it and that side is currently
        // activated, so a reply for a side that has since dropped out is ignored.
        if (left != null && _sessionStateTracker.CurrentState.LeftConnectionStatus.Is<ActivatedStatus>())
        {
            _refreshTrigger.OnNext(new StreamingStateEventData(Side.Left, left.State));
        }

        if (right != null && _sessionStateTracker.CurrentState.RightConnectionStatus.Is<ActivatedStatus>())
        {
            _refreshTrigger.OnNext(new StreamingStateEventData(Side.Right, right.State));
        }
    }

    /// <summary>
    /// Filled only by Refresh and merged before the scan, so refreshed states reach CurrentState
    /// and subscribers.
    /// </summary>
    private readonly Subject<StreamingStateEventData> _refreshTrigger = new();
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IHiCommandExecutor _commandExecutor;
}
