/*
 * Keeps a live left/right streaming quality by combining a fresh read, taken when streaming
 * becomes active, with quality events pushed by each instrument. The constructor wires the whole
 * pipeline and starts it at once, so reads and event handling run from construction. Subscribe
 * hands observers the shared stream, which replays the latest pair.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Quality;

public sealed class StreamingQualityTracker : IStreamingQualityTracker
{
    private readonly IUtlSupportController _utlSupportController;

    private readonly IAppLogger<StreamingQualityTracker> _logger;

    private readonly IHiCommandExecutor _commandExecutor;

    private readonly IHiEventNotifier _hiEventNotifier;

    /// <summary>
    /// Set in the final Do after the shared replay, so it changes only while some observer is
    /// subscribed, and it is written once per subscriber for each new pair.
    /// </summary>
    public HiData<StreamingQuality?> Current { get; private set; } = new(null, null);

    private readonly IObservable<HiData<StreamingQuality?>> _qualityObservable;

    public StreamingQualityTracker(IHiCommandExecutor hiCommandExecutor,
        IStreamingStateManager streamingStateManager,
        IHiEventNotifier hiEventNotifier,
        IUtlSupportController utlSupportController,
        IAppLogger<StreamingQualityTracker> logger)
    {
        _commandExecutor = hiCommandExecutor;
        _hiEventNotifier = hiEventNotifier;
        _utlSupportController = utlSupportController;
        _logger = logger;

        // Reads run only while some side is streaming and hi_state 1.1 is supported.
        // DistinctUntilChanged sits after the filter, so active state A, then inactive, then A
        // again triggers no second read. Replay(1).AutoConnect lets both side trackers share one
        // read per change.
        IObservable<HiData<StreamingQuality?>> triggeredBasedOnStreaming = streamingStateManager
            .StreamingStateStream
            .Where(x => x.IsAnyStreamingActiveOnAnySide() && IsSupported())
            .DistinctUntilChanged()
            .Do(_ => _logger.Debug("Detected streaming state change, refreshing StreamingQuality data"))
            .SelectAsync(_ => GetStreamingQuality())
            .Replay(1)
            .AutoConnect();

        IObservable<StreamingQuality?> leftStream = CreateStreamingQualityTracker(triggeredBasedOnStreaming, Side.Left);
        IObservable<StreamingQuality?> rightStream =
            CreateStreamingQualityTracker(triggeredBasedOnStreaming, Side.Right);

        // CombineLatest waits until both sides have emitted; the StartWith(null) in each side
        // makes the first pair (null, null) appear right away. AutoConnect(0) connects during
        // construction.
        _qualityObservable = leftStream
            .CombineLatest(rightStream, (leftHiQuality, rightHiQuality) =>
                new HiData<StreamingQuality?>(leftHiQuality, rightHiQuality))
            .Do(data => _logger.Debug("StreamingQuality changed: Left {Left} Right {Right}", data.Left,
                data.Right))
            .Replay(1)
            .AutoConnect(0)
            .Do(data => Current = data);
    }

    private IObservable<StreamingQuality?> CreateStreamingQualityTracker(
        IObservable<HiData<StreamingQuality?>> getInitialValueStream,
        Side side)
    {
        IObservable<StreamingQuality?> sideEventHiStream = _hiEventNotifier
            .OfType<StreamingQualityEvent>()
            .OfSide(side)
            .Select(x => (StreamingQuality?)x.Quality);

        // StartWith follows DistinctUntilChanged, so a first null from a failed read is emitted
        // again after the starting null.
        return getInitialValueStream
            .Select(hiData => hiData.GetDataForSide(side))
            .Merge(sideEventHiStream)
            .DistinctUntilChanged()
            .Do(quality => _logger.Information("Streaming quality changed for side: {side} to {quality}", side,
                quality))
            .StartWith((StreamingQuality?)null);
    }

    public IDisposable Subscribe(IObserver<HiData<StreamingQuality?>> observer) =>
        _qualityObservable.Subscribe(observer);

    public bool IsSupported() => _utlSupportController.ServiceSupported("hi_state",
        new Version(1, 1));

    private async Task<HiData<StreamingQuality?>> GetStreamingQuality()
    {
        CommandResult<HiData<StreamingQuality?>> result =
            await _commandExecutor.ExecuteAsync<IGetStreamingQualityCommand, Unit, HiData<StreamingQuality?>>(Unit.Default);

        // A failed command becomes (null, null), so the streams still get a value and carry on.
        return result.GetResultOrDefault(new HiData<StreamingQuality?>(null, null));
    }
}
