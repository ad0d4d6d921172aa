/*
 * Forwards each local notification request seen by the tracker to the event logger as a
 * system-notification-requested event of kind Local. Subscriptions are held in a composite and
 * released together on Dispose.
 */
using System;
using System.Reactive.Disposables;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications.Models;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.Startup.Core.Notifications;

public sealed class NotificationRequestLogger : IAppStartService, IDisposable
{
    /// <summary>
    /// Owns every subscription made by Start.
    /// </summary>
    private readonly CompositeDisposable _compositeDisposable;
    private readonly ILocalNotificationRequestTracker _localNotificationRequestTracker;
    private readonly INotificationEventLogger _notificationEventLogger;

    public NotificationRequestLogger(
        ILocalNotificationRequestTracker localNotificationRequestTracker,
        INotificationEventLogger notificationEventLogger)
    {
        // Collection expression that creates an empty CompositeDisposable.
        _compositeDisposable = [];
        _localNotificationRequestTracker = localNotificationRequestTracker;
        _notificationEventLogger = notificationEventLogger;
    }

    public void Start()
    {
        // Each Start call adds another subscription to the composite; all of them remain active
        // until Dispose.
        _localNotificationRequestTracker
            .Subscribe(notificationType =>
                _notificationEventLogger.LogSystemNotificationRequestedEvent(
                    notificationType,
                    NotificationKind.Local)
                )
            .DisposeWith(_compositeDisposable);
    }

    public void Dispose()
    {
        // An Rx CompositeDisposable disposes items added after its own disposal right away.
        _compositeDisposable.Dispose();
    }
}
