/*
 * Keeps one ongoing-visit notification in step with an audio-state stream: the first value shows
 * it, later changed values update it, and removal or app termination takes it down and ends the
 * stream subscription. The subscription is held in a field so that a new display call or a removal
 * can dispose it.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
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

        // App termination removes the notification even if no caller does.
        _terminateSubscription =
            appLifetimeEventsSource.Terminated.Subscribe(_ => RemoveNotification());
    }

    /// <summary>
    /// Shows the notification with the wearer's current audio state and updates its action whenever
    /// that state changes, until the notification is removed.
    /// </summary>
    public void DisplayNotification(IObservable<bool> euHasAudioObservable)
    {
        _audioStateSubscription?.Dispose();
        // Local to each call, so a repeated call shows the notification afresh instead of updating
        // the earlier one.
        var isDisplayed = false;
        _audioStateSubscription = euHasAudioObservable
            .DistinctUntilChanged()
            .Subscribe(euHasAudio =>
            {
                var model = new OngoingVisitNotificationModel(euHasAudio);
                if (isDisplayed)
                {
                    _localNotificationService.UpdateNotification(model);
                    return;
                }

                _localNotificationService.DisplayNotification(model);
                isDisplayed = true;
            });
    }

    public void RemoveNotification()
    {
        _localNotificationService.RemoveNotification(OngoingVisitNotificationModel.Id);
        
        _audioStateSubscription?.Dispose();
        _audioStateSubscription = null;
    }

    public void Dispose()
    {
        // Disposal ends both subscriptions but leaves a shown notification in place;
        // RemoveNotification is what takes it down.
        _terminateSubscription.Dispose();
        _audioStateSubscription?.Dispose();
    }
}
