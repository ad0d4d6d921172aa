/*
 * Declares the five battery notification thresholds and a manager that reads, enables and disables
 * each one asynchronously.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

public enum BatteryNotificationType
{
    FiftyPercent,
    ThirtyPercent,
    TwentyPercent,
    TenPercent,
    LowBattery
}

public interface IBatteryNotificationConsentManager
{
    /// <summary>
    /// The result may be null; the battery notifications logger treats null as Disabled.
    /// </summary>
    Task<bool?> IsEnabledAsync(BatteryNotificationType notificationType);

    Task EnableAsync(BatteryNotificationType notificationType);

    Task DisableAsync(BatteryNotificationType notificationType);
}
