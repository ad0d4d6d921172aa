/*
 * Collects volume and mute changes from the UI for the main, tinnitus and streaming sources and
 * forwards them to the volume dispatcher. Each source keeps its latest volume pair and mute pair
 * in two behavior subjects. These pairs are combined, throttled and sent, with the execution
 * counter set around each send. When the volume tracker reports a change for a source, that
 * source's subjects are reset to null pairs under a flag, so the reset itself is not sent. Dispose
 * ends all six subscriptions made in the constructor.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;

using VolumeNullableWithMute = (int? Left, int? Right);

internal sealed class VolumeChangeUiDispatcher : IVolumeChangeUIDispatcher
{
    private readonly IVolumeDispatcher _volumeDispatcher;
    private readonly IVolumeOperationsExecutingCounter _volumeOperationsExecutingCounter;
    private readonly IVolumeTracker _volumeTracker;
    private readonly IAppLogger<VolumeChangeUiDispatcher> _appLogger;
    private readonly IScheduler _scheduler;
    
    /// <summary>
    /// Falls back to the task pool when no scheduler is injected. The throttle timer runs on this
    /// scheduler.
    /// </summary>
    private IScheduler TaskScheduler => _scheduler ?? TaskPoolScheduler.Default;
    
    /// <summary>
    /// This is the throttle window in milliseconds. For example, slider values at 0, 50 and 120 ms
    /// produce one send of the 120 ms value, once 150 ms pass without a new value.
    /// </summary>
    private const int SendCommandThrottleValue = 150;

    private readonly CompositeDisposable _subscriptions = new();
    
    /// <summary>
    /// This flag is true only while CleanSubjects pushes its null pairs. The filter in
    /// SubscribeVolumeSending drops every value that arrives while it is set.
    /// </summary>
    private bool _updateValuesLock;
    
    /// <summary>
    /// Each subject starts with null, so CombineLatest emits as soon as it subscribes. That first
    /// combination of two nulls is removed by the HasValue filter.
    /// </summary>
    private readonly ISubject<VolumeNullableWithMute?> _mainVolume = new BehaviorSubject<VolumeNullableWithMute?>(null);
    private readonly ISubject<(bool?, bool?)?> _mainMute = new BehaviorSubject<(bool?, bool?)?>(null);

    private readonly ISubject<VolumeNullableWithMute?> _tinnitusVolume
        = new BehaviorSubject<VolumeNullableWithMute?>(null);
    private readonly ISubject<(bool?, bool?)?> _tinnitusMute = new BehaviorSubject<(bool?, bool?)?>(null);

    private readonly ISubject<VolumeNullableWithMute?> _streamingVolume
        = new BehaviorSubject<VolumeNullableWithMute?>(null);
    private readonly ISubject<(bool?, bool?)?> _streamingMute = new BehaviorSubject<(bool?, bool?)?>(null);

    public VolumeChangeUiDispatcher(
        IVolumeDispatcher volumeDispatcher,
        IVolumeOperationsExecutingCounter volumeOperationsExecutingCounter,
        IVolumeTracker volumeTracker,
        IAppLogger<VolumeChangeUiDispatcher> appLogger,
        IScheduler scheduler = null)
    {
        _volumeDispatcher = volumeDispatcher;
        _volumeOperationsExecutingCounter = volumeOperationsExecutingCounter;
        _appLogger = appLogger;
        _scheduler = scheduler;
        _volumeTracker = volumeTracker;

        _subscriptions.Add(SubscribeVolumeSending(_mainVolume, _mainMute, VolumeSource.Main));
        _subscriptions.Add(SubscribeVolumeSending(_tinnitusVolume, _tinnitusMute, VolumeSource.Tinnitus));
        _subscriptions.Add(SubscribeVolumeSending(_streamingVolume, _streamingMute, VolumeSource.Streaming));
        
        // Any value from the tracker counts as an external change. The value itself is ignored,
        // and only this source's UI state is cleared.
        _subscriptions.Add(_volumeTracker.MainVolumeObservable.Subscribe(_ => CleanSubjects(VolumeSource.Main)));
        _subscriptions.Add(_volumeTracker.TinnitusVolumeObservable.Subscribe(_ => CleanSubjects(VolumeSource.Tinnitus)));
        _subscriptions.Add(_volumeTracker.StreamingVolumeObservable.Subscribe(_ => CleanSubjects(VolumeSource.Streaming)));
    }
    
    public void Dispose()
        => _subscriptions.Dispose();

    private IDisposable SubscribeVolumeSending(
        IObservable<VolumeNullableWithMute?> volume,
        IObservable<(bool?, bool?)?> mute,
        VolumeSource source)
        => volume
            .CombineLatest(mute)
            .Where(_ => !_updateValuesLock)
            .Do(data =>
            {
                _appLogger.Debug(
                    $"Data comes to UI dispatcher left: volume: {data.Item1?.Left} isMuted {data.Item2?.Item1}, right: volume {data.Item1?.Right} isMuted {data.Item2?.Item2}, source: {source}",
                    nameof(SubscribeVolumeSending));
            })
            .Where(data => data.Item1.HasValue || data.Item2.HasValue)
            .Throttle(TimeSpan.FromMilliseconds(SendCommandThrottleValue), TaskScheduler)
            .Do(_ => _volumeOperationsExecutingCounter.SetExecution(true))
            .DoAsync(data => _volumeDispatcher.SendValues(data.Item1, data.Item2, source))
            .Do(_ => _volumeOperationsExecutingCounter.SetExecution(false))
            .Subscribe();

    
    /// <summary>
    /// Sources not listed in the switch are ignored. SendMute uses the same mapping.
    /// </summary>
    public void SendVolume(int? left, int? right, VolumeSource volumeSource)
    {
        switch (volumeSource)
        {
            case VolumeSource.Main:
                _mainVolume.OnNext((left, right));
                break;
            case VolumeSource.Streaming:
                _streamingVolume.OnNext((left, right));
                break;
            case VolumeSource.Tinnitus:
                _tinnitusVolume.OnNext((left, right));
                break;
        }
    }
    
    public void SendMute(bool? left, bool? right, VolumeSource volumeSource)
    {
        switch (volumeSource)
        {
            case VolumeSource.Main:
                _mainMute.OnNext((left, right));
                break;
            case VolumeSource.Streaming:
                _streamingMute.OnNext((left, right));
                break;
            case VolumeSource.Tinnitus:
                _tinnitusMute.OnNext((left, right));
                break;
        }
    }

    /// <summary>
    /// This happens if the volume is changed by external source, not the UI dispatcher. The UI is the slider and
    /// keeps the state there. We must clean it, otherwise it refreshes its state constantly.
    /// </summary>
    private void CleanSubjects(VolumeSource source)
    {
        // This works because the subjects push synchronously, so both null pairs reach the lock
        // filter before the flag is reset. Afterwards the source holds (null, null) pairs, so the
        // next UI change is combined with nulls rather than the old slider values.
        _updateValuesLock = true;
        SendVolume(null, null, source);
        SendMute(null, null, source);
        _updateValuesLock = false;
    }
}
