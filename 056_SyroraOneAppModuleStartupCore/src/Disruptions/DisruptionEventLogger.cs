/*
 * Turns five app messages into disruption log events, each paired with a disruption type. For each
 * message id, one stream first reports Appear with trigger AppStart if the message is already
 * present. It then reports Appear or Disappear with trigger StateChanged whenever the message
 * collection changes for that id. The five streams are merged into one subscription that feeds the
 * disruptions logger.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions;
using DynamicData;

namespace Syrora.OneApp.Module.Startup.Core.Disruptions;

internal sealed class DisruptionEventLogger : IAppStartService, IDisposable
{
    private readonly IAppMessagingCenter appMessagingCenter;
    private readonly IDisruptionsLogger disruptionsLogger;
    private IDisposable? _subscription;

    public DisruptionEventLogger(
        IAppMessagingCenter appMessagingCenter,
        IDisruptionsLogger disruptionsLogger)
    {
        this.appMessagingCenter = appMessagingCenter;
        this.disruptionsLogger = disruptionsLogger;
    }

    public void Start()
    {
        // The ??= keeps the existing subscription when Start is called again before Dispose, so
        // the five streams are not subscribed twice.
        _subscription ??= Observable.Merge(
                ListenToDisruption(Lib.AppMessaging.Contracts.Messages.AppMessageId.BluetoothOff, DisruptionType.BluetoothOff),
                ListenToDisruption(Lib.AppMessaging.Contracts.Messages.AppMessageId.AppSentToBackground, DisruptionType.AppInBackground),
                ListenToDisruption(Lib.AppMessaging.Contracts.Messages.AppMessageId.NetworkDisconnected, DisruptionType.NetworkDisconnected),
                ListenToDisruption(Lib.AppMessaging.Contracts.Messages.AppMessageId.NoBluetoothPermission, DisruptionType.BluetoothPermissionOff),
                ListenToDisruption(Lib.AppMessaging.Contracts.Messages.AppMessageId.HcpNetworkDisconnected, DisruptionType.HCPNetworkDisconnected))
            .Subscribe(disruptionsLogger.LogDisruption);
    }

    public void Dispose()
    {
        _subscription?.Dispose();
        // Resetting to null lets a later Start subscribe again.
        _subscription = null;
    }

    private IObservable<DisruptionData> ListenToDisruption(Lib.AppMessaging.Contracts.Messages.AppMessageId appMessageId, DisruptionType disruptionType)
    {
        // The state is read from HasMessageWithId at the time of the change, not from the change
        // kind. If the message is present afterwards the result is Appear, and if it is absent the
        // result is Disappear.
        var startEventObservable = appMessagingCenter.AllMessages.Connect()
            .Filter(message => message.Id == appMessageId)
            .Select(_ =>
                appMessagingCenter.HasMessageWithId(appMessageId)
                    ? DisruptionState.Appear
                    : DisruptionState.Disappear)
            .Select(state => new DisruptionData(disruptionType, state, EventTriggeredBy.StateChanged));

        // Presence is read once, when ListenToDisruption runs during Start. If the message is
        // absent, this stream completes without emitting anything.
        var initialCheckObservable = Observable.Return(appMessagingCenter.HasMessageWithId(appMessageId))
            .Where(hasMessage => hasMessage)
            .Select(_ => new DisruptionData(disruptionType, DisruptionState.Appear, EventTriggeredBy.AppStart));

        // Concat subscribes to change events only after the initial check completes, so an
        // AppStart event always comes before StateChanged events.
        return initialCheckObservable.Concat(startEventObservable);
    }
}
