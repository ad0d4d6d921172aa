using System;
using System.Reactive.Disposables;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.UI.Core.Services;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;

internal sealed class OngoingVisitNotificationManager : IOngoingVisitNotificationManager
{
    private readonly ILocalNotificationService _localNotificationService;

    private readonly IDisposable _terminateSubscription;

    private IDisposable? _audioStateSubscription;

    public OngoingVisitNotificationManager(ILocalNotificationService localNotificationService,
        IAppLifetimeEventsSource appLifetimeEventsSource)
    {
        _localNotificationService = localNotificationService;

        // Kept so Dispose can detach it; removes the notification whenever the app terminates.
        _terminateSubscription =
            appLifetimeEventsSource.Terminated.Subscribe(_ => RemoveNotification());
    }

    public void RemoveNotification()
    {
        _localNotificationService.RemoveNotification(OngoingVisitNotificationModel.Id);
        
        // Dropped along with the notification and nulled, so a repeated call or a later Dispose
        // does not dispose it again.
        _audioStateSubscription?.Dispose();
        _audioStateSubscription = null;
    }

    public void Dispose()
    {
        _terminateSubscription.Dispose();
        _audioStateSubscription?.Dispose();
    }
}
