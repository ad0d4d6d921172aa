/*
 * Tracks Auracast broadcast reception on the left and right hearing instruments and publishes it
 * as observable streams. The selected source moves through a subject into a replayed source
 * stream. The per-side state stream is built from three inputs: streaming state paired with the
 * previous and current source, scanning states this class pushes itself, and device events for
 * stopped scanning and sync errors. Scanning start and stop are serialized by a semaphore, and
 * each pushes the expected state before sending its command. Once scanning starts, a monitoring
 * subscription marks a side disconnected when its session connection is no longer activated, and
 * it disposes itself when no side is scanning.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using StreamingState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.StreamingState;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure.Commands;
using Syrora.OneApp.Lib.InternalFramework;
using Side = Syrora.OneApp.Lib.InternalFramework.Side;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast;

public sealed class AuracastManager : IAuracastManager, IRefreshAuracastManager
{
    /// <summary>
    /// Longest wait in SyncToAuracastSourceAsync for an idle streaming state before it gives up
    /// without selecting the source.
    /// </summary>
    private const int IdleStateSyncTimeoutMs = 3000;
    /// <summary>
    /// Non-null only while end-of-scanning monitoring is subscribed, and it doubles as the guard
    /// against subscribing twice.
    /// </summary>
    private IDisposable? _endOfScanningTriggerMonitoring;

    public IObservable<AuracastSource> AuracastSourceStream { get; }
    public IObservable<GeneralAuracastState> AuracastStateStream { get; }
    public IObservable<AuracastSource> SourceAvailableStream { get; }
    public AuracastSource? CurrentAuracastSource { get; private set; }
    /// <summary>
    /// Lets only one start or stop run at a time, so reading CurrentAuracastState and pushing the
    /// next state cannot interleave between them.
    /// </summary>
    private readonly SemaphoreSlim _toggleScanningSemaphore = new(1, 1);
    /// <summary>
    /// Receives selected sources; null means no source is selected.
    /// </summary>
    private readonly ISubject<AuracastSource?> _currentAuracastSourceSubject = new Subject<AuracastSource?>();
    /// <summary>
    /// Carries scanning states decided locally, as opposed to states derived from device events.
    /// </summary>
    private readonly ISubject<GeneralAuracastState> _auracastScanningStateSubject = new Subject<GeneralAuracastState>();

    /// <summary>
    /// Written only by AuracastStateStream's Do operator, so it stays None until that stream is
    /// subscribed and emits.
    /// </summary>
    public GeneralAuracastState CurrentAuracastState { get; private set; } = GeneralAuracastState.None;

    private readonly IHiCommandExecutor _commandExecutor;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IUtlSupportController _utlSupportController;
    private readonly IStreamingStateManager _streamingStateManager;
    private readonly IAppLogger<AuracastManager> _logger;
    private readonly IScheduler _scheduler;

    public AuracastManager(
        IHiEventNotifier eventNotifier,
        IHiCommandExecutor commandExecutor,
        ISessionStateTracker sessionStateTracker,
        IUtlSupportController utlSupportController,
        IStreamingStateManager streamingStateManager,
        IAppLogger<AuracastManager> logger, IScheduler? scheduler = null)
    {
        _commandExecutor = commandExecutor;
        _sessionStateTracker = sessionStateTracker;
        _utlSupportController = utlSupportController;
        _streamingStateManager = streamingStateManager;
        _logger = logger;
        // The scheduler drives the idle-state timeout; when none is given, the task pool is used.
        _scheduler = scheduler ?? TaskPoolScheduler.Default;

        // Replay(1).AutoConnect connects on the first subscriber and gives late subscribers the
        // latest source. CurrentAuracastSource changes only when a different value passes
        // DistinctUntilChanged.
        AuracastSourceStream = _currentAuracastSourceSubject
            .DistinctUntilChanged()
            .Do(stream => logger.Debug("Selected auracast stream changed to: {stream}", stream))
            .Do(source => CurrentAuracastSource = source)
            .Replay(1)
            .AutoConnect();

        // Each availability event triggers a device query for the source at that side and index,
        // and repeated identical results are dropped.
        SourceAvailableStream = eventNotifier
            .OfType<AuracastSourceAvailableEvent>()
            .SelectAsync(ev => FetchAuracastScanResultAsync(ev.Side, ev.SourceIdx))
            .WithValue()
            .DistinctUntilChanged()
            .Do(stream => logger.Debug("Auracast source available: {stream}", stream));
        
        // State is recomputed whenever either the streaming state or the selected source changes,
        // but only after both have produced a value. Each pair carries the previous and current
        // source, so a changed source can be told apart.
        var streamingStateHandledStream =
            _streamingStateManager
                .StreamingStateStream
                .CombineLatest(AuracastSourceStream.PairWithPrevious())
                .Select(t => HandleStreamingStateEventChanged(t.Item1, t.Item2.Item1, t.Item2.Item2));

        // Only sync timeouts and unknown errors mark the reporting side Disconnected; other error
        // codes are ignored. The other side keeps its value from CurrentAuracastState at the time
        // of the event.
        var onAuracastErrorEventStream = eventNotifier
            .OfType<AuracastErrorEvent>()
            .Where(ev => ev.ErrorCode is
                AuracastErrorCode.Source_Sync_Failed_Timeout or
                AuracastErrorCode.AuracastUnknownError)
            .Select(ev => UpdateAuracastState(CurrentAuracastState, ev.Side, AuracastState.Disconnected));

        var onAuracastScanningStoppedEventStream = eventNotifier
            .OfType<AuracastScanningStoppedEvent>()
            .Select(ev => UpdateAuracastState(CurrentAuracastState, ev.Side, AuracastState.Disconnected));

        var onAuracastScanningStateChangedStream = _auracastScanningStateSubject
            .Merge(onAuracastScanningStoppedEventStream);

        // Every path writes CurrentAuracastState here. UpdateAuracastState callers read it back,
        // so they only see fresh values while this stream is connected.
        AuracastStateStream = streamingStateHandledStream
            .Merge(onAuracastScanningStateChangedStream)
            .Merge(onAuracastErrorEventStream)
            .DistinctUntilChanged()
            .Do(state => logger.Information("Auracast state changed to: {state}", state))
            .Do(state => CurrentAuracastState = state)
            .Replay(1)
            .AutoConnect();
    }

    public bool IsSupported()
    {
        // Auracast is unavailable for the Pm protocol, even when the service is reported as
        // supported.
        var protocol = _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol();

        return protocol != HearingAidProtocol.Pm &&
               _utlSupportController.ServiceSupported("Auracast");
    }

    public async Task StartScanningAsync(Side side)
    {
        await _toggleScanningSemaphore.WaitAsync();
        try
        {
            // Returns without changing state or sending a command when the streaming manager
            // forbids scanning.
            if (!_streamingStateManager.CurrentState.IsScanningAllowed())
                return;

            // The Scanning state is published before the device command. For example,
            // (Disconnected, Connected) started on Left becomes (Scanning, Connected).
            var nextAuracastState = UpdateAuracastState(CurrentAuracastState, side, AuracastState.Scanning);
            _auracastScanningStateSubject.OnNext(nextAuracastState);

            // Started after Scanning has been pushed, so the replayed state seen by the first
            // combination already contains Scanning and the monitor does not stop itself at once.
            StartMonitoringForEndOfScanningTriggers();

            await SetAuracastScanningStateAsync(RequestedScanningState.Started, side);
        }
        finally
        {
            _toggleScanningSemaphore.Release();
        }
    }

    public async Task StopScanningAsync()
    {
        await _toggleScanningSemaphore.WaitAsync();
        try
        {
            StopMonitoringForEndOfScanningTriggers();

            // Only sides currently Scanning get a Disconnected push and a stop command. ToArray
            // forces the lazy query, so both commands start before WhenAll. If no side is
            // scanning, the array is empty and the await completes immediately.
            var commands = new[] { Side.Left, Side.Right }
                .Where(side => side switch
                {
                    Side.Left => CurrentAuracastState.Left == AuracastState.Scanning,
                    Side.Right => CurrentAuracastState.Right == AuracastState.Scanning,
                    _ => false
                })
                .Select(side =>
                {
                    var next = UpdateAuracastState(CurrentAuracastState, side, AuracastState.Disconnected);
                    _auracastScanningStateSubject.OnNext(next);
                    return SetAuracastScanningStateAsync(RequestedScanningState.Stopped, side);
                })
                .ToArray();

            await Task.WhenAll(commands);
        }
        finally
        {
            _toggleScanningSemaphore.Release();
        }
    }

    private void StartMonitoringForEndOfScanningTriggers()
    {
        // Prevents a second subscription when scanning starts on the other side while monitoring
        // is already active.
        if (_endOfScanningTriggerMonitoring != null)
            return;

        // Re-evaluated on every change to either the session state or the Auracast state.
        _endOfScanningTriggerMonitoring = _sessionStateTracker
            .CombineLatest(AuracastStateStream, (session, auracast) =>
                new { session, auracast })
            .Do(t => { HandleScanningStateChange(t.session, t.auracast); })
            .Subscribe();
    }

    private void HandleScanningStateChange(
        ISessionState session,
        GeneralAuracastState auracast)
    {
        // Any status other than exactly ActivatedStatus counts as a lost connection for a scanning
        // side.
        if (auracast.Left == AuracastState.Scanning && !session.LeftConnectionStatus.IsStatusExactly<ActivatedStatus>())
        {
            _logger.Debug("Left side scanning stopped due to disconnection");
            // The pushed state flows back through AuracastStateStream into this same subscription,
            // so the method can run again with the updated state.
            _auracastScanningStateSubject.OnNext(UpdateAuracastState(auracast, Side.Left, AuracastState.Disconnected));
        }

        if (auracast.Right == AuracastState.Scanning && !session.RightConnectionStatus.IsStatusExactly<ActivatedStatus>())
        {
            _logger.Debug("Right side scanning stopped due to disconnection");
            _auracastScanningStateSubject.OnNext(UpdateAuracastState(auracast, Side.Right, AuracastState.Disconnected));
        }

        // Monitoring ends once neither side is scanning, whether that came from disconnection, a
        // stop, or a device event.
        if (!auracast.IsAuracastScanningOnAnySide())
        {
            StopMonitoringForEndOfScanningTriggers();
        }
    }

    private void StopMonitoringForEndOfScanningTriggers()
    {
        _endOfScanningTriggerMonitoring?.Dispose();
        _endOfScanningTriggerMonitoring = null;
    }

    /// <summary>
    /// Sends only the Continued request; it does not take the semaphore or change local state.
    /// </summary>
    public Task ContinueScanningAsync(Side side)
        => SetAuracastScanningStateAsync(RequestedScanningState.Continued, side);

    public async Task SyncToAuracastSourceAsync(AuracastSource source)
    {
        try
        {
            // Waits for a state with at least one connected side where every connected side is
            // idle. After 3000 ms, Timeout raises TimeoutException.
            await _streamingStateManager.StreamingStateStream
                .FirstAsync(s => s.AtLeastOneSideIsConnected() && s.IsStreamingIdleOnAllConnectedSides())
                .Timeout(TimeSpan.FromMilliseconds(IdleStateSyncTimeoutMs), _scheduler);
        }
        catch (TimeoutException)
        {
            _logger.Warning("Timeout waiting for Idle streaming state before syncing to Auracast source {source_Name}", source.Name);
            return;
        }
        
        _logger.Debug("Starting Auracast streaming for {stream_Name}", source.Name);
        // The source is published before the command, so the derived state can show Connecting for
        // a new address while the device switches.
        _currentAuracastSourceSubject.OnNext(source);
        await _commandExecutor.ExecuteAsync<ISetActiveAuracastSourceCommand, AuracastSource?>(source);
    }

    public Task DisconnectFromAuracastSourceAsync()
    {
        _logger.Debug("Stop Auracast streaming");
        // Clearing the selection makes the derived state fall back to Disconnected once streaming
        // shows no Auracast activity.
        _currentAuracastSourceSubject.OnNext(null);
        return _commandExecutor.ExecuteAsync<ISetActiveAuracastSourceCommand, AuracastSource?>(null);
    }

    public async Task Refresh()
    {
        // A null result from the device leaves the current selection untouched.
        var fetched = await GetActiveAuracastAsync();
        if (fetched == null) return;

        // If the fetched source is the current one, keep the broadcast code already known for it
        if (fetched.Address is not null && 
            CurrentAuracastSource?.Address is not null && 
            CurrentAuracastSource.Address.SequenceEqual(fetched.Address))
        {
            fetched = fetched with { BroadcastCode = CurrentAuracastSource.BroadcastCode };
        }

        _currentAuracastSourceSubject.OnNext(fetched);
    }

    private static GeneralAuracastState HandleStreamingStateEventChanged(GeneralStreamingState? streamingState,
        AuracastSource? previousAuracastSource, AuracastSource? currentAuracastSource)
    {
        // A null streaming state counts as inactive. When nothing is active and no source is
        // selected, both sides are Disconnected; otherwise per-side mapping follows.
        if (streamingState?.IsAuracastActiveOnAnySide() != true)
        {
            if (currentAuracastSource == null)
                return new GeneralAuracastState(AuracastState.Disconnected, AuracastState.Disconnected);
        }

        // True unless the previous address equals the current one. For example, previous [1,2] and
        // current [1,2] give false, so the side maps to Connected. A null current source compares
        // against an empty array, giving true.
        var isNewAuracastSource = previousAuracastSource?.Address?.SequenceEqual(currentAuracastSource?.Address ?? []) != true;
        var auracastStateLeft = GetAuracastState(streamingState?.Left, currentAuracastSource, isNewAuracastSource);
        var auracastStateRight = GetAuracastState(streamingState?.Right, currentAuracastSource, isNewAuracastSource);

        return new GeneralAuracastState(auracastStateLeft, auracastStateRight);
    }

    private static AuracastState GetAuracastState(StreamingState? streamingState, AuracastSource? currentAuracastSource, bool isNewAuracastSource)
    {
        // While a source is selected, phone streaming on this side reports ConnectedOnOtherSide,
        // whatever the streaming state is.
        if (currentAuracastSource != null && streamingState.IsPhoneStreamingActive())
            return AuracastState.ConnectedOnOtherSide;

        return streamingState switch
        {
            StreamingState.Auracast when isNewAuracastSource => AuracastState.Connecting,
            StreamingState.Auracast => AuracastState.Connected,
            StreamingState.AuracastSearching => AuracastState.Scanning,
            _ => AuracastState.Disconnected
        };
    }

    private static GeneralAuracastState UpdateAuracastState(
        GeneralAuracastState generalAuracastState, Side side, AuracastState newState)
    {
        // Any side value other than Left updates Right.
        return side != Side.Left
            ? generalAuracastState with { Right = newState }
            : generalAuracastState with { Left = newState };
    }

    private async Task<AuracastSource?> GetActiveAuracastAsync()
    {
        _logger.Debug("Fetching active Auracast");

        var result = await _commandExecutor
            .ExecuteAsync<IGetActiveAuracastSourceCommand, Unit, HiData<AuracastSource>>(Unit.Default);

        // The left instrument's result is used when present; otherwise the right one's.
        return result.Result?.Left ?? result.Result?.Right;
    }

    private Task SetAuracastScanningStateAsync(RequestedScanningState requestedScanningState, Side side)
    {
        var parameters = new SetAuracastScanningStateCommandParameters(requestedScanningState, side);
        _logger.Debug("Setting Auracast scanning state to {requestedScanningState}", requestedScanningState);
        return _commandExecutor.ExecuteAsync<ISetAuracastScanningStateCommand, SetAuracastScanningStateCommandParameters>(parameters);
    }

    private async Task<AuracastSource?> FetchAuracastScanResultAsync(Side side, int index)
    {
        var sourceResult = await _commandExecutor.ExecuteAsync<IGetAuracastSourceByIndexCommand,
            AuracastSourceByIndexCommandParameter, AuracastSource>(
            new AuracastSourceByIndexCommandParameter(side, index));
        // Yields null when the command produced no source.
        return sourceResult.GetResultOrDefault(null);
    }
}
