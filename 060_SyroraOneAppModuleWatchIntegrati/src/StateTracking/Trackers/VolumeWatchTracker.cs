/*
 * Serves three watch volume streams (main, tinnitus and streaming) from one tracker that
 * implements the tracker interface once per volume type, so the observer's type picks the stream.
 * Each stream maps merged left/right volume models to a watch volume and drops repeats. The
 * tinnitus and streaming streams begin with a default-constructed model, so subscribers get a
 * value at once; the main stream waits for the manager's first value.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public sealed class VolumeWatchTracker : IWatchTracker<MainWatchVolume>, IWatchTracker<TinnitusWatchVolume>, IWatchTracker<StreamingWatchVolume>
{
    private readonly IObservable<MainWatchVolume> _trackerMainWatchVolume;
    private readonly IObservable<TinnitusWatchVolume> _trackerTinnitusWatchVolume;
    private readonly IObservable<StreamingWatchVolume> _trackerStreamingWatchVolume;

    public VolumeWatchTracker(IVolumeManager volumeManager)
    {
        _trackerMainWatchVolume = volumeManager.MainVolumeStream
            .Select(model => model.ToMainWatchVolume())
            .DistinctUntilChanged();
        
        // StartWith emits the default model on each subscription before any manager value, which
        // gives the watch a starting tinnitus volume.
        _trackerTinnitusWatchVolume = volumeManager.TinnitusVolumeStream
            .StartWith(new VolumeMergedModel())
            .Select(model => model.ToTinnitusWatchVolume())
            .DistinctUntilChanged();
        
        _trackerStreamingWatchVolume = volumeManager.StreamingVolumeStream
            .StartWith(new VolumeMergedModel())
            .Select(model => model.ToStreamingWatchVolume())
            .DistinctUntilChanged();
    }

    /// <summary>
    /// The observer's type chooses among the three Subscribe overloads, so a caller holding the
    /// class must type the observer to pick one.
    /// </summary>
    public IDisposable Subscribe(IObserver<MainWatchVolume> observer)
    {
        return _trackerMainWatchVolume.Subscribe(observer);
    }

    public IDisposable Subscribe(IObserver<TinnitusWatchVolume> observer)
    {
        return _trackerTinnitusWatchVolume.Subscribe(observer);
    }

    public IDisposable Subscribe(IObserver<StreamingWatchVolume> observer)
    {
        return _trackerStreamingWatchVolume.Subscribe(observer);
    }
}

/// <summary>
/// The three mappings differ only in the type they build. Each side contributes value, mute flag,
/// maximum and minimum, and a missing side leaves its four fields null through the ?. operators.
/// </summary>
public static class VolumeMergedModelExtension
{
    public static MainWatchVolume ToMainWatchVolume(this VolumeMergedModel model)
    {
        // Arguments go left value, right value, left mute, right mute, left max, left min, right
        // max, right min, and the constructor takes them in that order.
        return new MainWatchVolume(
            model.Left?.Value, 
            model.Right?.Value, 
            model.Left?.IsMuted, 
            model.Right?.IsMuted,
            model.Left?.Maximum,
            model.Left?.Minimum,
            model.Right?.Maximum,
            model.Right?.Minimum);
    }
    
    public static TinnitusWatchVolume ToTinnitusWatchVolume(this VolumeMergedModel model)
    {
        return new TinnitusWatchVolume(
            model.Left?.Value, 
            model.Right?.Value, 
            model.Left?.IsMuted, 
            model.Right?.IsMuted,
            model.Left?.Maximum,
            model.Left?.Minimum,
            model.Right?.Maximum,
            model.Right?.Minimum);
    }
    
    public static StreamingWatchVolume ToStreamingWatchVolume(this VolumeMergedModel model)
    {
        return new StreamingWatchVolume(
            model.Left?.Value, 
            model.Right?.Value, 
            model.Left?.IsMuted, 
            model.Right?.IsMuted,
            model.Left?.Maximum,
            model.Left?.Minimum,
            model.Right?.Maximum,
            model.Right?.Minimum);
    }
}
