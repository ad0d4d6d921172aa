/*
 * Shows battery notifications through the local notification service and records, per side, which
 * message types have been shown. Each type therefore appears at most once until the side is
 * cleared. The constructor clears both sides, removing any left and right battery notifications
 * and seeding empty records.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

internal class BatteryNotificationsDispatcher : IBatteryNotificationsDispatcher
{
    private readonly ILocalNotificationService _localNotificationService;

    /// <summary>
    /// Each change replaces a side's array with a new one instead of modifying it in place.
    /// </summary>
    private readonly ConcurrentDictionary<Side, BatteryNotificationTypeForMessage[]>
        _notifications = new();

    public BatteryNotificationsDispatcher(ILocalNotificationService localNotificationService)
    {
        _localNotificationService = localNotificationService;
        RemoveBatteryNotification(Side.Left);
        RemoveBatteryNotification(Side.Right);
    }

    public void DisplayNotification(Side side, BatteryNotificationTypeForMessage batteryNotificationTypeForMessage, BatteryType batteryType)
    {
        var notifications = _notifications.GetOrAdd(side, []);
        if (notifications.Contains(batteryNotificationTypeForMessage))
        {
            return;
        }

        var notificationModel = new BatteryNotificationModel(side, batteryNotificationTypeForMessage, batteryType);
        // A model with an empty id is dropped without being recorded, so a later call can try that
        // type again.
        if (notificationModel.NotificationId == Guid.Empty)
        { 
            return;
        }

        _localNotificationService.DisplayNotification(notificationModel);

        // The type is recorded only after it is displayed, as a new array with the type appended.
        _ = _notifications.AddOrUpdate(side, _ => [batteryNotificationTypeForMessage], (_, notifications) => [.. notifications, batteryNotificationTypeForMessage]);
    }

    public void RemoveBatteryNotification(Side side)
    {
        switch (side)
        {
            case Side.Left:
                _localNotificationService.RemoveNotification(BatteryNotificationModel.LeftHiBatteryNotificationId);
                break;
            case Side.Right:
                _localNotificationService.RemoveNotification(BatteryNotificationModel.RightHiBatteryNotificationId);
                break;
        }

        // Resetting to an empty array lets every type be shown again for this side; a side other
        // than Left or Right only gets this reset.
        _ = _notifications.AddOrUpdate(side, _ => [], (_, _) => []);
    }
}
