/*
 * Builds one stream of WatchState from twelve watch trackers, each supplying one part of the app
 * state the watch shows. The constructor logs each tracker value at debug level and merges the
 * latest value of every tracker into one tuple. ToWatchStateConverters turns that tuple into a
 * WatchState, and the result is recorded in CurrentState. Observers subscribe to this stream, and
 * CurrentState only updates while a subscription is active.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Battery;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.RemoteMic;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.HI;

namespace Syrora.OneApp.Module.WatchIntegration.Core.AppState;

public class AppStateTracker : IAppStateTracker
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
        // Runs first so the converters have the localizer before any tracker value is converted;
        // the call is static, so each new tracker repeats it.
        ToWatchStateConverters.Initialize(localizer);

        // These logging subscriptions are separate from the state pipeline and start at
        // construction, whether or not anyone subscribes to this tracker.
        batteryLevelsWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        programWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        sessionStateWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        soundBoosterWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        volumeSplitWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        remoteMicTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        mainVolumeWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        tinnitusVolumeWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        streamVolumeWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        // No null-conditional here, because DateTime is a value type and m cannot be null.
        watchRefreshTriggersTracker.Subscribe(m => logger.Debug($"[IWatchTracker] {m.GetType().Name}: {m}"));
        watchInterruptionTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));
        hearingInstrumentsWatchTracker.Subscribe(m => logger.Debug($"[WatchIntegration] {m?.GetType().Name}: {m}"));

        // The six-source inner combine fills one slot of the outer one, so the converter receives
        // a tuple whose first item is itself a tuple. Battery is the only source given no starting
        // value, so no combined state is produced until the battery tracker emits; until then
        // observers see only the default unpaired state.
        _watchStateObservable = ObservableEx.CombineLatest(
                ObservableEx.CombineLatest(
                    batteryLevelsWatchTracker,
                    programWatchTracker.StartWithNull(),
                    sessionStateWatchTracker.StartWithNull(),
                    soundBoosterWatchTracker.StartWithNull(),
                    volumeSplitWatchTracker.StartWithNull(),
                    remoteMicTracker.StartWithNull()),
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
                // This is set inside the chain, so it changes only for values that pass
                // DistinctUntilChanged and only while an observer is subscribed; with several
                // observers, each subscription writes it.
                CurrentState = state;
                logger.Debug($"[WatchIntegration] {CurrentState.GetType().Name}: time:{CurrentState.Timestamp} #{CurrentState.GetHashCode()}");
            });
    }

    public IDisposable Subscribe(IObserver<WatchState> observer)
    {
        // Each call builds a fresh subscription to the whole chain, so every new observer first
        // receives the unpaired default state.
        return _watchStateObservable.Subscribe(observer);
    }

    /// <summary>
    /// This keeps its initial default until the first subscription runs the chain, and after that
    /// it holds the latest distinct state.
    /// </summary>
    public WatchState CurrentState { get; private set; }
}
