/*
 * Mirrors update availability into a local system notification. Each true from the tracker
 * displays an update-available notification built from the app's full name, and each false removes
 * it. Nothing happens until Start wires the tracker and the app-termination event, and termination
 * also removes the notification. Dispose releases both subscriptions.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.UI.Core.Services;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

public sealed class AvailabilityLocalNotificationsTrigger : IAppReadyService, IDisposable,
    IAvailabilityLocalNotificationsTrigger
{
    private readonly ILocalNotificationService _localNotificationService;
    private readonly IAppConfiguration _appConfiguration;
    private readonly IAvailabilityNotificationsTracker _tracker;
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource;
    /// <summary>
    /// Both subscriptions stay null until Start runs, and Dispose copes with that through the
    /// null-conditional calls.
    /// </summary>
    private IDisposable? _subscription;
    private IDisposable? _lifetimeSubscription;

    public AvailabilityLocalNotificationsTrigger(ILocalNotificationService localNotificationService,
        IAvailabilityNotificationsTracker tracker,
        IAppLifetimeEventsSource appLifetimeEventsSource,
        IAppConfiguration appConfiguration)
    {
        _localNotificationService = localNotificationService;
        _appConfiguration = appConfiguration;
        _tracker = tracker;
        _appLifetimeEventsSource = appLifetimeEventsSource;
    }

    public void Start()
    {
        _lifetimeSubscription = _appLifetimeEventsSource.Terminated.Subscribe(_ => DismissNotification());
        // Every value the tracker delivers causes a display or a removal. No deduplication happens
        // here, so a repeated true displays the notification again.
        _subscription = _tracker.Subscribe(OnUpdateAvailableChanged);
    }

    public void Dispose()
    {
        _subscription?.Dispose();
        _lifetimeSubscription?.Dispose();
    }

    private void OnUpdateAvailableChanged(bool available)
    {
        if (available)
        {
            SendNotification();
        }
        else
        {
            DismissNotification();
        }
    }

    private void SendNotification()
    {
        var notificationService = new UpdateAvailableNotificationModel(_appConfiguration.ApplicationFullName);
        _localNotificationService.DisplayNotification(notificationService);
    }

    /// <summary>
    /// Removal uses the fixed update-available id. The deep-link action matches the same id when
    /// the notification is tapped.
    /// </summary>
    public void DismissNotification()
    {
        _localNotificationService.RemoveNotification(WfuNotificationId.WfuUpdateAvailableNotificationId);
    }
}
