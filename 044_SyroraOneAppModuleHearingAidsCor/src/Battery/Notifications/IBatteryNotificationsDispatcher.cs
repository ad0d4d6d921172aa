/*
 * Declares the notification kinds used for messages, mirroring the five thresholds, and a
 * dispatcher that shows a battery notification for a given side and battery type or removes that
 * side's notification.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

public enum BatteryNotificationTypeForMessage
{
    FiftyPercent,
    ThirtyPercent,
    TwentyPercent,
    TenPercent,
    LowBattery
}

public interface IBatteryNotificationsDispatcher
{
    void DisplayNotification(Side side, BatteryNotificationTypeForMessage batteryNotificationTypeForMessage, BatteryType batteryType);

    void RemoveBatteryNotification(Side side);
}
