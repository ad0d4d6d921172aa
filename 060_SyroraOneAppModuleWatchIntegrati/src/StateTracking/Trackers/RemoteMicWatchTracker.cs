/*
 * Exposes remote microphone state to the watch as an observable: each manager state change is
 * reduced to its IsActive flag, and updates whose flag matches the previous one are dropped.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public sealed class RemoteMicWatchTracker : IWatchTracker<WatchRemoteMic>
{
    private readonly IObservable<WatchRemoteMic> _tracker;

    public RemoteMicWatchTracker(IRemoteMicrophoneManager remoteMicrophoneManager)
    {
        _tracker = remoteMicrophoneManager
            .StateChangedObservable
            .Select(model => new WatchRemoteMic(model.IsActive))
            .DistinctUntilChanged();
    }

    /// <summary>
    /// Each subscriber gets its own run of the chain, so the state DistinctUntilChanged keeps is
    /// separate for each subscription.
    /// </summary>
    public IDisposable Subscribe(IObserver<WatchRemoteMic> observer)
    {
        return _tracker.Subscribe(observer);
    }
}
