/*
 * Merges twelve watch trackers into a single stream of WatchState values and keeps the latest
 * state in CurrentState. The constructor gives the localizer to the static converters, attaches a
 * debug-logging subscription to each tracker, then builds a pipeline. That pipeline combines the
 * trackers, converts the result to WatchState, starts with a default unpaired state and drops
 * repeats. The pipeline does no work until Subscribe attaches an observer.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking;

public sealed class AppStateTracker : IAppStateTracker
{
    private readonly IObservable<WatchState> _watchStateObservable;

    public AppStateTracker(
        IWatchTracker<WatchBatteryLevel> batteryLevelsWatchTracker,
        IWatchTracker<WatchProgram> programWatchTracker,
        IWatchTracker<WatchSessionStatus> sessionStateWatchTracker,
        IWatchTracker<WatchSoundBooster> soundBoosterWatchTracker,
        IWatchTracker<WatchVolumeSplit> volumeSplitWatchTracker,
        IWatchTracker<WatchRemoteMic> remoteMicTracker,
        IWatchTracker<MainWatchVolume> mainVolumeWatchTracker,
        IWatchTracker<TinnitusWatchVolume> tinnitusVolumeWatchTracker,
        IWatchTracker<StreamingWatchVolume> streamVolumeWatchTracker,
        IWatchTracker<DateTime> watchRefreshTriggersTracker,
        IWatchTracker<WatchInterruption> watchInterruptionTracker,
        IWatchTracker<WatchInstrumentsState> hearingInstrumentsWatchTracker,
        ILocalizer localizer,
        IAppLogger<AppStateTracker> logger)
    {
        // The converters receive the localizer before the pipeline that calls ToWatchState is
        // built.
        ToWatchStateConverters.Initialize(localizer);
        // These logging subscriptions sit beside the combined pipeline below, not inside it.
        batteryLevelsWatchTracker.Subscribe((m) => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        programWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        sessionStateWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        soundBoosterWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        // The cast to object lets the null-conditional apply whatever kind of type the tracked
        // value is.
        volumeSplitWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {((object)m)?.GetType().Name}: {m}"));
        remoteMicTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        mainVolumeWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        tinnitusVolumeWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        streamVolumeWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        watchRefreshTriggersTracker.Subscribe(m => logger.Debug($"[{nameof(IWatchTracker<DateTime>)}] {m.GetType().Name}: {m}"));
        watchInterruptionTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {((object)m)?.GetType().Name}: {m}"));
        hearingInstrumentsWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));

        // Rx CombineLatest emits only after every source has produced a value, and the battery
        // tracker is the only source not wrapped in StartWithNull or StartWithNullValue. The
        // twelve sources are combined in two stages: six, then that result plus six more.
        // StartWith makes the default unpaired state the first value on every subscription.
        _watchStateObservable = batteryLevelsWatchTracker
            .CombineLatest(
                programWatchTracker.StartWithNull(),
                sessionStateWatchTracker.StartWithNull(),
                soundBoosterWatchTracker.StartWithNull(),
                volumeSplitWatchTracker.StartWithNull(),
                remoteMicTracker.StartWithNull())
            .CombineLatest(
                mainVolumeWatchTracker.StartWithNull(),
                tinnitusVolumeWatchTracker.StartWithNull(),
                streamVolumeWatchTracker.StartWithNull(),
                watchRefreshTriggersTracker.StartWithNullValue(),
                watchInterruptionTracker.StartWithNull(),
                hearingInstrumentsWatchTracker.StartWithNull())
            .Select(x => ToWatchStateConverters.ToWatchState(x))
            .StartWith(WatchState.GetDefaultUnpairedState())
            .DistinctUntilChanged()
            .Do(state =>
            {
                // Do runs inside each subscription, so CurrentState stays null until something
                // subscribes and then follows each state that DistinctUntilChanged lets through
                // under WatchState's own equality.
                CurrentState = state;
                logger.Debug($"[WatchIntegration] {CurrentState.GetType().Name}: time:{CurrentState.Timestamp} #{CurrentState.GetHashCode()}");
            });
    }

    /// <summary>
    /// Each call subscribes the observer to the whole combined chain, down through every tracker.
    /// </summary>
    public IDisposable Subscribe(IObserver<WatchState> observer)
    {
        return _watchStateObservable.Subscribe(observer);
    }

    public WatchState CurrentState { get; private set; }
}
