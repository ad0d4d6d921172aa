/*
 * Reports connectivity, Bluetooth and backgrounding disruptions to analytics. Start first logs an
 * AppStart Appear event for each tracked disruption that already has a message in the messaging
 * center. It then subscribes to message changes, so later additions and removals are logged as
 * StateChanged events. Each event is built by the factory and handed to the analytics tracker, and
 * the initialization flag keeps changes emitted while subscribing from being logged.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption.Models;
using DynamicData;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption;

internal sealed class DisruptionEventLogger : IAppStartService, IDisposable
{
    private readonly IAppMessagingCenter _appMessagingCenter;
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly ILogPointsDataEventFactory _logPointsDataEventFactory;
    /// <summary>
    /// Holds every message subscription so that Dispose ends them together; a subscription added
    /// after disposal is disposed at once.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();
    /// <summary>
    /// Stays false until all subscriptions exist, and it gates every message stream built in
    /// SubscribeWithAppMessageId.
    /// </summary>
    private bool _isInitialized;

    public DisruptionEventLogger(
        IAppMessagingCenter appMessagingCenter,
        IDataEventAnalytics godzillaAnalytics,
        ILogPointsDataEventFactory logPointsDataEventFactory)
    {
        _appMessagingCenter = appMessagingCenter;
        _godzillaAnalytics = godzillaAnalytics;
        _logPointsDataEventFactory = logPointsDataEventFactory;
    }

    public void Dispose()
    {
        _subscriptions.Dispose();
    }

    public void Start()
    {
        // The startup pass runs before any subscription is made; HCP network disconnection has no
        // startup check and is reported only when it changes.
        SendDisruptionsOnStartup(AppMessageId.BluetoothOff, DisruptionType.BluetoothOff);
        SendDisruptionsOnStartup(AppMessageId.NetworkDisconnected, DisruptionType.NetworkDisconnected);
        SendDisruptionsOnStartup(AppMessageId.AppSentToBackground, DisruptionType.AppInBackground);
        SendDisruptionsOnStartup(AppMessageId.NoBluetoothPermission, DisruptionType.BluetoothPermissionOff);

        _subscriptions.Add(
            SubscribeWithAppMessageId(AppMessageId.NetworkDisconnected, DisruptionType.NetworkDisconnected));
        _subscriptions.Add(
            SubscribeWithAppMessageId(AppMessageId.NoBluetoothPermission, DisruptionType.BluetoothPermissionOff));
        _subscriptions.Add(
            SubscribeWithAppMessageId(AppMessageId.AppSentToBackground, DisruptionType.AppInBackground));
        _subscriptions.Add(
            SubscribeWithAppMessageId(AppMessageId.BluetoothOff, DisruptionType.BluetoothOff));
        _subscriptions.Add(
            SubscribeWithAppMessageId(AppMessageId.HcpNetworkDisconnected, DisruptionType.HCPNetworkDisconnected));
        // Set last so that a changeset delivered while subscribing, such as one listing existing
        // messages, is dropped instead of repeating the AppStart events above.
        _isInitialized = true;
    }

    /// <summary>
    /// Each changeset that touches messages with the given id becomes one logpoint, and its state
    /// comes from querying the center again rather than from the change kind. For example, when a
    /// BluetoothOff message is added, HasMessageWithId returns true and
    /// BluetoothOff/Appear/StateChanged is tracked; when it is removed, the query returns false and
    /// Disappear is logged.
    /// </summary>
    private IDisposable SubscribeWithAppMessageId(AppMessageId appMessageId, DisruptionType disruptionType)
    {
        return _appMessagingCenter
            .AllMessages
            .Connect()
            .Filter(message => message.Id == appMessageId)
            .Where(_ => _isInitialized)
            .Select(_ => _appMessagingCenter.HasMessageWithId(appMessageId)
                ? DisruptionState.Appear
                : DisruptionState.Disappear)
            .Do(state => SendDisruptionLogpoint(disruptionType, state, EventTriggeredBy.StateChanged))
            .Subscribe();
    }

    private void SendDisruptionsOnStartup(AppMessageId appMessageId, DisruptionType disruptionType)
    {
        if (_appMessagingCenter.HasMessageWithId(appMessageId))
        {
            SendDisruptionLogpoint(disruptionType, DisruptionState.Appear, EventTriggeredBy.AppStart);
        }
    }

    private void SendDisruptionLogpoint(
        DisruptionType disruptionType,
        DisruptionState disruptionState,
        EventTriggeredBy eventTriggeredBy)
    {
        _godzillaAnalytics.TrackEvent(_logPointsDataEventFactory.DisruptionEvent(disruptionType, disruptionState, eventTriggeredBy));
    }
}
