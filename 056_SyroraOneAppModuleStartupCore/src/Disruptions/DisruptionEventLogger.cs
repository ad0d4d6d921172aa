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

    public void Dispose()
    {
        _subscription?.Dispose();
        _subscription = null;
    }

    /// <summary>
    /// Emits Detected at once if the message already exists, then one state per change to that
    /// message id.
    /// </summary>
    private IObservable<DisruptionData> ListenToDisruption(Lib.AppMessaging.Contracts.Messages.AppMessageId appMessageId, DisruptionType disruptionType)
    {
        var startEventObservable = appMessagingCenter.AllMessages.Connect()
            .Filter(message => message.Id == appMessageId)
            .Select(_ =>
                appMessagingCenter.HasMessageWithId(appMessageId)
                    ? DisruptionState.Detected
                    : DisruptionState.Resolved)
            .Select(state => new DisruptionData(disruptionType, state, EventTriggeredBy.Server));

        // HasMessageWithId is read when this method is called, not when the result is subscribed
        // to.
        var initialCheckObservable = Observable.Return(appMessagingCenter.HasMessageWithId(appMessageId))
            .Where(hasMessage => hasMessage)
            .Select(_ => new DisruptionData(disruptionType, DisruptionState.Detected, EventTriggeredBy.App));

        // Concat keeps the initial App-triggered check ahead of any Server-triggered change.
        return initialCheckObservable.Concat(startEventObservable);
    }
}
