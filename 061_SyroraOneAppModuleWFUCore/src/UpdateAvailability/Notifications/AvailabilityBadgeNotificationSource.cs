/*
 * Turns the update-availability tracker's boolean stream into a badge count of 1 or 0 for the
 * hearing-aids tab, and lets the badge be cleared on demand. Subscribe merges the tracker's mapped
 * values with zeros pushed by DismissNotification, drops repeated counts, and logs a badge request
 * each time the count becomes 1.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications.Models;
using Syrora.OneApp.Module.Contracts.Startup.Tabs;
using Syrora.OneApp.Module.Contracts.Startup.Tabs.BadgeNotification;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

public class AvailabilityBadgeNotificationSource : IBadgeNotificationSource
{
    private readonly IAvailabilityNotificationsTracker _tracker;
    private readonly INotificationEventLogger _dataEventLogger;
    /// <summary>
    /// All subscriptions share this subject, so one DismissNotification call pushes 0 into each
    /// live badge stream. Calls made while nothing is subscribed are lost.
    /// </summary>
    private readonly Subject<int> _notificationCleaner = new();

    public AvailabilityBadgeNotificationSource(IAvailabilityNotificationsTracker tracker,
        INotificationEventLogger dataEventLogger)
    {
        _tracker = tracker;
        _dataEventLogger = dataEventLogger;
    }

    public TabModule Module => TabModule.HearingAids;

    public IDisposable Subscribe(IObserver<int> observer)
    {
        return _tracker
            .Select(updateAvailable => updateAvailable ? 1 : 0)
            .Merge(_notificationCleaner)
            .DistinctUntilChanged()
            .Do(SendNotificationRequestedLog)
            .Subscribe(observer);
    }

    public void DismissNotification()
    {
        _notificationCleaner.OnNext(0);
    }

    private void SendNotificationRequestedLog(int notificationNumber)
    {
        if (notificationNumber == 1)
        {
            _dataEventLogger.LogSystemNotificationRequestedEvent(NotificationLoggingTypes.WfuUpdateAvailable,
                NotificationKind.Badge);
        }
    }
}
