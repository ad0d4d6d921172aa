/*
 * Identifies each on/off consent or notification setting; the explicit numbers keep each key's
 * value fixed even if members are reordered.
 */
namespace Syrora.OneApp.Lib.UI.Automation;

public enum ToggleConsentKey
{
    AnonymousUsageData = 0,
    HearingAidUpdates = 1,
    RemoteFitting = 2,
    ImportantNews = 3,
    FiftyPercentBatteryNotification = 4,
    ThirtyPercentBatteryNotification = 5,
    TwentyPercentBatteryNotification = 6,
    TenPercentBatteryNotification = 7,
    LowBatteryNotification = 8,
    HIVolumePersistency = 9,
    HfConnectionReminder = 10,
    HfGoalAchieved = 11,
    HfProgressSummary = 12,
    DoubleTap = 13,
    KeepAlive = 14,
}
