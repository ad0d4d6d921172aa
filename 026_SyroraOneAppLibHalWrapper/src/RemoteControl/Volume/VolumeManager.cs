/*
 * Tracks left and right volume state for three sources (main, tinnitus and streaming) by folding
 * many update sources into one model per source. Each update source is mapped to a function that
 * turns the current model into the next one. Scan applies these functions in arrival order,
 * starting from an empty model. Updates for a side are dropped unless that side's connection
 * status is exactly activated, except the disconnect stream, which clears the side. Refresh,
 * RefreshStreaming and SendVolumeChangeAsync feed the streams through private subjects, and each
 * stream writes its latest model into the matching Current property.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;

public sealed class VolumeManager : Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.IVolumeManager, IRefreshVolumeManager
{
    private readonly IHiEventNotifier _eventNotifier;
    private readonly IHiCommandExecutor _commandExecutor;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IAppLogger<VolumeManager> _appLogger;

    public IObservable<VolumeMergedModel> MainVolumeStream { get; }
    public IObservable<VolumeMergedModel> TinnitusVolumeStream { get; }
    public IObservable<VolumeMergedModel> StreamingVolumeStream { get; }

    private readonly Subject<VolumeEvent> _volumeChangedSubject = new();
    private readonly Subject<MuteEvent> _muteChangedSubject = new();
    /// <summary>
    /// Seeded with all-null data so that each stream subscribing at construction gets a value at
    /// once; as a BehaviorSubject it also hands the latest refresh result to any stream that
    /// subscribes later.
    /// </summary>
    private readonly BehaviorSubject<HiData<CombinedVolumeData>> _refreshSubject = new(new HiData<CombinedVolumeData>(new CombinedVolumeData(null, null), new CombinedVolumeData(null, null)));

    /// <summary>
    /// Only the streaming source's stream subscribes to this, so data pushed here by
    /// RefreshStreaming never reaches the main or tinnitus models.
    /// </summary>
    private readonly Subject<(Side, VolumeData)> _streaming = new();

    /// <summary>
    /// Assigned by the Do side effect in the matching stream, so it holds null sides until the
    /// first update for that source arrives.
    /// </summary>
    public VolumeMergedModel CurrentMain { get; private set; } = new(null, null);
    public VolumeMergedModel CurrentTinnitus { get; private set; } = new(null, null);
    public VolumeMergedModel CurrentStreaming { get; private set; } = new(null, null);

    public VolumeManager(
        IHiEventNotifier eventNotifier,
        IHiCommandExecutor commandExecutor,
        ISessionStateTracker sessionStateTracker,
        IAppLogger<VolumeManager> appLogger)
    {
        _eventNotifier = eventNotifier;
        _commandExecutor = commandExecutor;
        _sessionStateTracker = sessionStateTracker;
        _appLogger = appLogger;
        // The streams are built only after every field is set, because CreateNewVolumeStream
        // connects at once and its lambdas read the logger and session tracker.
        MainVolumeStream = CreateNewVolumeStream(VolumeSource.Main, model => CurrentMain = model);
        TinnitusVolumeStream = CreateNewVolumeStream(VolumeSource.Tinnitus, model => CurrentTinnitus = model);
        StreamingVolumeStream = CreateNewVolumeStream(VolumeSource.Streaming, model => CurrentStreaming = model);
    }

    private IObservable<VolumeMergedModel> CreateNewVolumeStream(
        VolumeSource volumeSource,
        Action<VolumeMergedModel> propertyAssignment)
    {
        // Refresh updates replace a whole side's data but, unlike volume and mute events, leave
        // LastUpdatedSide unchanged.
        var manualRefreshLeft = _refreshSubject
            .Select(s => s.Left.GetBySource(volumeSource))
            .WithValue()
            .Where(_ => CanUpdateVolume(Side.Left))
            .Do(volume => _appLogger.Debug("{side} volume is set by refresh: {volume}", Side.Left, volume))
            .Select(volume => new Func<VolumeMergedModel, VolumeMergedModel>(
                volumeState => volumeState with { Left = volume }));

        var manualRefreshRight = _refreshSubject
            .Select(s => s.Right.GetBySource(volumeSource))
            .WithValue()
            .Where(_ => CanUpdateVolume(Side.Right))
            .Do(volume => _appLogger.Debug("{side} volume is set by refresh: {volume}", Side.Right, volume))
            .Select(volume => new Func<VolumeMergedModel, VolumeMergedModel>(
                volumeState => volumeState with { Right = volume }));

        // Device events are merged with locally echoed events from PropagateVolumeChange, so a
        // successful send updates the model without waiting for the device to report back.
        var volumeChangeStream = _eventNotifier.OfType<VolumeEvent>()
            .Merge(_volumeChangedSubject)
            .Where(ev => CanUpdateVolume(ev.Side))
            .Where(ev => ev.VolumeSource == volumeSource)
            .Do(data => _appLogger.Debug(
                "{side} volume is set by volume event: {volume}",
                data.Side,
                data.Value))
            .Select(volumeEvent => new Func<VolumeMergedModel, VolumeMergedModel>(
                volumeState => UpdateWithVolumeEvent(volumeState, volumeEvent)));

        var muteChangeStream = _eventNotifier.OfType<MuteEvent>()
            .Merge(_muteChangedSubject)
            .Where(ev => CanUpdateVolume(ev.Side))
            .Where(ev => ev.VolumeSource == volumeSource)
            .Do(data => _appLogger.Debug(
                "{side} volume is set by mute event: {volume}",
                data.Side,
                data.IsMuted))
            .Select(muteEvent => new Func<VolumeMergedModel, VolumeMergedModel>(
                volumeState => UpdateWithMuteEvent(volumeState, muteEvent)));

        // A ranges event carries ranges for every source, and GetBySource picks this one's; null
        // entries are filtered out here, which is what makes the null-forgiving access in
        // UpdateWithRangesEvent hold.
        var rangesChanged = _eventNotifier.OfType<VolumeRangesEvent>()
            .Select(ev => (ev.Side, volumeSource: ev.GetBySource(volumeSource)))
            .Where(ev => CanUpdateVolume(ev.Side))
            .Where(ev => ev.volumeSource is not null)
            .Do(data => _appLogger.Debug(
                "{side} volume is set by ranged event: {volume}",
                data.Side,
                data.volumeSource))
            .Select(rangesEvent => new Func<VolumeMergedModel, VolumeMergedModel>(
                volumeState => UpdateWithRangesEvent(volumeState, rangesEvent)));
        
        // Non-streaming sources get an empty stream, so the merge list below stays the same for
        // all three sources.
        IObservable<Func<VolumeMergedModel, VolumeMergedModel>> streamingRefreshStream = Observable.Empty<Func<VolumeMergedModel, VolumeMergedModel>>();
        if (volumeSource == VolumeSource.Streaming) 
        {
            // Logging runs before the CanUpdateVolume filter, so streaming updates for a side that
            // is not activated are still logged even though they are dropped.
            streamingRefreshStream = _streaming
                .Do(data => _appLogger.Debug(
                "{side} volume is set by streaming refresh: {volume}",
                data.Item1,
                data.Item2))
                .Where(ev => CanUpdateVolume(ev.Item1))
                .Select(changeEvent => new Func<VolumeMergedModel, VolumeMergedModel>(
                volumeState => 
                {
                    // Any side other than Left is written to Right.
                    if (changeEvent.Item1 != Side.Left) { return volumeState with { Right = changeEvent.Item2 }; }
                    return volumeState with { Left = changeEvent.Item2 };
                }));
        }

        // For example, starting from (null, null), a left volume event with value 5 yields Left =
        // VolumeData.Empty with Value 5 and LastUpdatedSide Left. A later left disconnect then
        // sets Left back to null while Right stays as it was.
        var volumeChangeStreamObject = new[]
            {
                GetOnHiNotActiveStream(Side.Left),
                GetOnHiNotActiveStream(Side.Right),
                streamingRefreshStream,
                manualRefreshLeft,
                manualRefreshRight,
                volumeChangeStream,
                muteChangeStream,
                rangesChanged,
            }
            .Merge()
            .Scan(
                new VolumeMergedModel(null, null),
                (
                    state,
                    update) => update(state))
            .Do(propertyAssignment)
            .Do(data => _appLogger.Debug("Volume state for source: {source} changed to: {data}", volumeSource, data))
            .Replay(1)
            .AutoConnect(0);

        return volumeChangeStreamObject;
    }

    public async Task Refresh()
    {
        // A failed command or a null result leaves the state untouched, with no error raised to
        // the caller.
        var result = await _commandExecutor.ExecuteAsync<IGetVolumeDataCommand, Unit, HiData<CombinedVolumeData>>(Unit.Default);
        if (result.ResultType == ResultType.Success && result.Result is not null)
        {
            _refreshSubject.OnNext(result.Result);
        }
    }

    public async Task RefreshStreaming(bool includeLeft, bool includeRight)
    {
        // Sides come back as null when not requested or not returned, and only non-null sides are
        // pushed, left before right.
        var result = await _commandExecutor.ExecuteAsync<IGetStreamingVolumeDataCommand, HiData<bool>, HiData<VolumeData>>(new HiData<bool>(includeLeft, includeRight));
        var left = result.Result?.Left;
        if (left is not null) { _streaming.OnNext((Side.Left, left)); }
        var right = result.Result?.Right;
        if (right is not null) { _streaming.OnNext((Side.Right, right)); }
    }

    public async Task SendVolumeChangeAsync(VolumeChangeRequest request)
    {
        // The model is updated locally only after the device command succeeds; a failed send
        // changes nothing.
        var commandResult = await _commandExecutor.ExecuteAsync<ISendVolumeCommand, VolumeChangeRequest>(request);
        if (commandResult.ResultType == ResultType.Success)
        {
            PropagateVolumeChange(request);
        }
    }

    private IObservable<Func<VolumeMergedModel, VolumeMergedModel>> GetOnHiNotActiveStream(Side side)
    {
        // DistinctUntilChanged means a side is cleared once, when it enters the disconnected or
        // in-charger state, rather than on every session update while it stays there. If the
        // tracker's current state is already disconnected when a stream subscribes, that first
        // value also clears the side.
        return _sessionStateTracker
            .Select(s => s.GetStatusForSide(side) is DisconnectedStatus or InChargerStatus)
            .DistinctUntilChanged()
            .Where(isDisconnected => isDisconnected)
            .Do(_ => _appLogger.Debug(
                "{side} disconnected or in charger. Updated volume with null value",
                side))
            .Select(_ => new Func<VolumeMergedModel, VolumeMergedModel>(
                vmm => UpdateWithDisconnect(vmm, side)));
    }

    private static VolumeMergedModel UpdateWithVolumeEvent(
        VolumeMergedModel currentState,
        VolumeEvent volumeEvent)
    {
        if (volumeEvent.Side == Side.Left)
        {
            // A side that has no data yet starts from VolumeData.Empty, so a volume event can
            // create side data before any refresh has happened.
            var left = currentState.Left ?? VolumeData.Empty;
            return currentState with
            {
                Left = left with { Value = volumeEvent.Value },
                LastUpdatedSide = volumeEvent.Side
            };
        }

        // Any side other than Left falls through to Right.
        var right = currentState.Right ?? VolumeData.Empty;
        return currentState with
        {
            Right = right with { Value = volumeEvent.Value },
            LastUpdatedSide = volumeEvent.Side
        };
    }
    
    private static VolumeMergedModel UpdateWithMuteEvent(
        VolumeMergedModel currentState,
        MuteEvent muteEvent)
    {
        if (muteEvent.Side == Side.Left)
        {
            // Only IsMuted changes here; the value and range fields of the existing side data are
            // kept.
            var left = currentState.Left ?? VolumeData.Empty;
            return currentState with
            {
                Left = left with { IsMuted = muteEvent.IsMuted },
                LastUpdatedSide = muteEvent.Side
            };
        }

        var right = currentState.Right ?? VolumeData.Empty;
        return currentState with
        {
            Right = right with { IsMuted = muteEvent.IsMuted },
            LastUpdatedSide = muteEvent.Side
        };
    }

    /// <summary>
    /// Only Minimum and Maximum change, and LastUpdatedSide is not touched, unlike with volume and
    /// mute events.
    /// </summary>
    private static VolumeMergedModel UpdateWithRangesEvent(
        VolumeMergedModel currentState,
        (Side Side, VolumeRanges? volumeSource) rangesEvent)
    {
        if (rangesEvent.Side == Side.Left)
        {
            var left = currentState.Left ?? VolumeData.Empty;
            return currentState with
            {
                Left = left with { Minimum = rangesEvent.volumeSource!.MinimumValue, Maximum = rangesEvent.volumeSource.MaximumValue }
            };
        }

        var right = currentState.Right ?? VolumeData.Empty;
        return currentState with
        {
            Right = right with { Minimum = rangesEvent.volumeSource!.MinimumValue, Maximum = rangesEvent.volumeSource.MaximumValue }
        };
    }

    /// <summary>
    /// A null side marks its data as unknown until a later refresh or event rebuilds it from
    /// scratch.
    /// </summary>
    private static VolumeMergedModel UpdateWithDisconnect(
        VolumeMergedModel currentState,
        Side side)
    {
        return side == Side.Left
            ? currentState with { Left = null }
            : currentState with { Right = null };
    }

    private void PropagateVolumeChange(VolumeChangeRequest request)
    {
        // The four requested fields are checked on their own, so one request can raise up to four
        // events, and volume events always go out before mute events.
        if (request.Left.RequestedVolume.HasValue)
        {
            _volumeChangedSubject.OnNext(
                new VolumeEvent(Side.Left, request.Left.RequestedVolume.Value, request.Source));
        }

        if (request.Right.RequestedVolume.HasValue)
        {
            _volumeChangedSubject.OnNext(
                new VolumeEvent(Side.Right, request.Right.RequestedVolume.Value, request.Source));
        }
        
        if (request.Left.RequestedMute.HasValue)
        {
            _muteChangedSubject.OnNext(
                new MuteEvent(Side.Left, request.Left.RequestedMute.Value, request.Source));
        }

        if (request.Right.RequestedMute.HasValue)
        {
            _muteChangedSubject.OnNext(
                new MuteEvent(Side.Right, request.Right.RequestedMute.Value, request.Source));
        }
    }

    private bool CanUpdateVolume(Side side)
    {
        // The session state is read at the moment each update arrives, not when it was produced.
        // Right checks the right status, and any other side checks the left status.
        return side == Side.Right ? _sessionStateTracker.CurrentState.RightConnectionStatus.IsStatusExactly<ActivatedStatus>() : _sessionStateTracker.CurrentState.LeftConnectionStatus.IsStatusExactly<ActivatedStatus>();
    }
}
