/*
 * Identifies the notification for a daily goal missed six days in a row, pairing its fixed Guid
 * with the matching log point type.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

public class DailyGoalNotAchieved6DaysInRowNotificationModel : INotificationModel
{
    public Guid NotificationId => HearingFitnessNotificationId.DailyGoalNotAchieved6DaysInRowId;
    public string? LogPointNotificationIdentifier => NotificationLoggingTypes.DailyGoalNotAchieved6DaysInARow;
}
