/*
 * Relays the Bluetooth-off state to registered callbacks. A messaging-center pipeline watches
 * changes to BluetoothOff messages and reduces each one to whether such a message currently
 * exists. It throttles that value and then invokes every callback on the main thread. The app
 * lifetime stream tears the pipeline down when the app goes to the background and rebuilds it in
 * the foreground, where the current state is also pushed at once. InitializeSubscriptions must run
 * before any notification is delivered, and callbacks stay registered across DisposeSubscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.UI.Core.Services;
using DynamicData;
using ReactiveUI;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

internal class BluetoothOffSubscriber : IBluetoothOffSubscriber
{
    private readonly IAppMessagingCenter _appMessagingCenter;
    private readonly IAppLifetimeEventsSource _lifetimeEventsSource;

    /// <summary>
    /// Callbacks are keyed by subscriber id. TryAdd keeps the first callback for a duplicate id,
    /// and removing an unknown id does nothing.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Func<bool, Task<Unit>>>
        _observerActions = new();

    private IDisposable _lifetimeSubscription;
    private IDisposable _onBluetoothStateChangedSubscription;
    private readonly IScheduler _throttleScheduler;

    public BluetoothOffSubscriber(IAppMessagingCenter appMessagingCenter,
        IAppLifetimeEventsSource lifetimeEventsSource, IScheduler throttleScheduler = null)
    {
        _appMessagingCenter = appMessagingCenter;
        _lifetimeEventsSource = lifetimeEventsSource;
        _throttleScheduler = throttleScheduler ?? RxApp.TaskpoolScheduler;
    }

    public void InitializeSubscriptions()
    {
        _onBluetoothStateChangedSubscription = SubscribeMessagingCenter();

        _lifetimeSubscription = _lifetimeEventsSource.IsInBackground
            .Select(isInBackground => isInBackground ? OnSentToBackground() : OnSentToForeground()).Subscribe();
    }

    public void Subscribe(Guid id,
        Func<bool, Task<Unit>> onBluetoothStateChanged)
    {
        _observerActions.TryAdd(id, onBluetoothStateChanged);
    }


    public void UnSubscribe(Guid id)
    {
        _observerActions.TryRemove(id, out _);
    }

    public void DisposeSubscriptions()
    {
        _onBluetoothStateChangedSubscription?.Dispose();
        _onBluetoothStateChangedSubscription = null;
        _lifetimeSubscription?.Dispose();
        _lifetimeSubscription = null;
    }

    /// <summary>
    /// The 400 ms throttle collapses bursts: a message added at 0 ms and removed at 100 ms yields
    /// one notification of false at about 500 ms.
    /// </summary>
    private IDisposable SubscribeMessagingCenter() =>
        _appMessagingCenter.AllMessages.Connect()
            .Filter(message => message.Id == AppMessageId.BluetoothOff)
            .Select(_ => _appMessagingCenter.HasMessageWithId(AppMessageId.BluetoothOff))
            .Throttle(TimeSpan.FromMilliseconds(400), _throttleScheduler)
            .ObserveOn(RxApp.MainThreadScheduler)
            .SelectMany(OnStateChangedAction)
            .Subscribe();

    private async Task<Unit> OnStateChangedAction(bool isBluetoothOff)
    {
        // Callbacks run concurrently. With none registered the task completes at once, and a
        // throwing callback faults the whole task.
        await Task.WhenAll(_observerActions.Values.Select(x => x.Invoke(isBluetoothOff)));
        return default;
    }

    private Unit OnSentToBackground()
    {
        _onBluetoothStateChangedSubscription?.Dispose();
        _onBluetoothStateChangedSubscription = null;

        return default;
    }

    private Unit OnSentToForeground()
    {
        // The ??= keeps a single pipeline if the foreground signal repeats. The immediate push
        // below bypasses both the throttle and the main-thread hop.
        _onBluetoothStateChangedSubscription ??= SubscribeMessagingCenter();

        Observable
            .FromAsync(() => OnStateChangedAction(_appMessagingCenter.HasMessageWithId(AppMessageId.BluetoothOff)))
            .Subscribe();

        return default;
    }
}
