/*
 * Names the consent and notification toggles; since no values are given, members take ints in
 * declaration order from zero, so inserting or reordering one renumbers every member after it.
 */
namespace Syrora.OneApp.Lib.UI.AutomationIds
{
    public enum ToggleConsentKey
    {
        AnonymousUsageData,
        HearingAidUpdates,
        RemoteFitting,
        ImportantNews,
        Marketing,
        FiftyPercentBatteryNotification,
        ThirtyPercentBatteryNotification,
        TwentyPercentBatteryNotification,
        TenPercentBatteryNotification,
        LowBatteryNotification,
        HIVolumePersistency,
        HfConnectionReminder,
        HfGoalAchieved,
        HfProgressSummary,
        DoubleTap,
        KeepAlive,
    }
}
