/*
 * Holds fifteen notification type names as static strings. Each value comes from nameof, so it
 * equals its field name exactly; for example, WeekReport holds "WeekReport". Renaming a field
 * therefore changes the string it yields, and anything that stored or compared the old string will
 * no longer match. Adding a type means adding one more field in the same pattern.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Enums;

public static class NotificationLoggingTypes
{
    /// <summary>
    /// The fields are static readonly, not const, so they cannot be used as switch case labels,
    /// attribute arguments or default parameter values.
    /// </summary>
    public static readonly string OngoingRemoteVisit = nameof(OngoingRemoteVisit);
    public static readonly string InAppNotification = nameof(InAppNotification);
    public static readonly string EndUserCommunication = nameof(EndUserCommunication);
    public static readonly string WfuUpdateAvailable = nameof(WfuUpdateAvailable);
    public static readonly string InvitationToHearingFitness = nameof(InvitationToHearingFitness);
    public static readonly string DailyGoalAchieved = nameof(DailyGoalAchieved);
    public static readonly string ConnectToTheAppReminder = nameof(ConnectToTheAppReminder);
    public static readonly string DailyGoalNotAchieved3DaysInARow = nameof(DailyGoalNotAchieved3DaysInARow);
    public static readonly string DailyGoalNotAchieved6DaysInARow = nameof(DailyGoalNotAchieved6DaysInARow);
    public static readonly string WeekReport = nameof(WeekReport);
    public static readonly string MonthReport = nameof(MonthReport);
    public static readonly string ProgressFeedback = nameof(ProgressFeedback);
    public static readonly string BatteryNotification = nameof(BatteryNotification);
    public static readonly string RepetitiveDisconnection = nameof(RepetitiveDisconnection);
    public static readonly string ForegroundMicrophoneService = nameof(ForegroundMicrophoneService);
}
