/*
 * Publishes, per side, whether sound-control data has loaded, as a HiData<bool> pair. A side
 * starts at false. It turns true once its session status is ActivatedStatus and its program,
 * volume and streaming streams have all produced a qualifying value. Both sides are combined,
 * logged at debug level and replayed, so a late subscriber receives the last pair.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using ReactiveUI;
using System.Reactive;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundControl;

public sealed class SoundControlLoadedTracker : ISoundControlLoadedTracker
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IProgramManager _programManager;
    private readonly IStreamingStateManager _streamingStateManager;
    private readonly IVolumeManager _volumeManager;
    public IObservable<HiData<bool>> DataLoadedStream { get; }

    public SoundControlLoadedTracker(
        ISessionStateTracker sessionStateTracker,
        IProgramManager programManager,
        IStreamingStateManager streamingStateManager,
        IVolumeManager volumeManager,
        IAppLogger<SoundControlLoadedTracker> logger)
    {
        _sessionStateTracker = sessionStateTracker;
        _programManager = programManager;
        _streamingStateManager = streamingStateManager;
        _volumeManager = volumeManager;

        // Because each side starts with false, the first (false, false) pair appears as soon as
        // anyone subscribes. Replay(1).AutoConnect subscribes upstream on the first subscriber and
        // keeps one cached value for later subscribers.
        DataLoadedStream = CreateSideLoadedStream(Side.Left)
            .CombineLatest(CreateSideLoadedStream(Side.Right))
            .Select(data => new HiData<bool>(data.First, data.Second))
            .Do(data => logger.Debug("SoundControl data loaded state changed: {data}", data))
            .Replay(1)
            .AutoConnect();
    }

    private IObservable<bool> CreateSideLoadedStream(Side side)
    {
        // DistinctUntilChanged keeps a repeated activation status from reaching SwitchStream
        // again. The fallback stream, Observable.Return(false), is what SwitchStream receives for
        // the inactive case.
        return _sessionStateTracker
            .Select(s => s.GetStatusForSide(side) is ActivatedStatus)
            .DistinctUntilChanged()
            .SwitchStream(activated => activated, GetDataLoadedStream(side), Observable.Return(false))
            .StartWith(false);
    }

    /// <summary>
    /// The result emits true only after all three sources have emitted at least once, and it never
    /// emits false itself.
    /// </summary>
    private IObservable<bool> GetDataLoadedStream(Side side)
    {
        var activeProgramState = _programManager.ProgramStream
            .Where(s => s.GetBySide(side) is not null)
            .Unitify();
        var volumeState = _volumeManager.MainVolumeStream
            .Where(s => s.GetBySide(side) is not null)
            .Unitify();
        // This condition is not tied to the side. Either side being connected satisfies it for
        // both the left and right streams.
        var streamingState = _streamingStateManager.StreamingStateStream
            .Where(s => s.AtLeastOneSideIsConnected())
            .Unitify();

        return activeProgramState.CombineLatest(volumeState).CombineLatest(streamingState)
            .Select(_ => true);
    }
}
