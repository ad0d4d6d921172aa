/*
 * Combines the booster on/off stream with the active-program stream into watch sound booster
 * snapshots. Each pair that has a selected program is converted asynchronously with a
 * feature-toggle lookup. Only snapshots that differ from the previous one are emitted.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public sealed class SoundBoosterWatchTracker : IWatchTracker<WatchSoundBooster>
{
    private readonly IFeatureToggleService _featureToggleService;
    private readonly IObservable<WatchSoundBooster> _tracker;

    public SoundBoosterWatchTracker(IProgramManager programManager, ISoundBoosterManager soundBoosterManager, IFeatureToggleService featureToggleService)
    {
        _featureToggleService = featureToggleService;

        // CombineLatest emits nothing until both streams have produced a value, then emits again
        // on each new value from either stream.
        _tracker = soundBoosterManager.BoosterEnabledStream
            .CombineLatest(programManager.ProgramStream)
            .Where(data => data.Item2.Selected != null)
            .SelectAsync(data => ConvertToWatchSoundBoosterAsync(data.Item1, data.Item2))
            .DistinctUntilChanged();
    }

    public IDisposable Subscribe(IObserver<WatchSoundBooster> observer)
    {
        return _tracker.Subscribe(observer);
    }

    private async Task<WatchSoundBooster> ConvertToWatchSoundBoosterAsync(bool isEnabled, ActivePrograms activePrograms)
    {
        // The toggle is queried on each update, not cached, so a toggle change only shows with the
        // next booster or program update.
        var isFeatureEnabled = await _featureToggleService.IsSoundBoosterFeatureEnabled();

        // Available needs both a boostable program and the feature on; for example, a boostable
        // program with the toggle off gives available false.
        return new WatchSoundBooster(
            activePrograms.Selected.Id, 
            isEnabled, 
            activePrograms.Selected.IsBoostable && isFeatureEnabled);
    }
}
