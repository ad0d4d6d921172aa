/*
 * Identifies the notification for a daily goal missed three days in a row, pairing its fixed Guid
 * with the matching log point type.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

public class DailyGoalNotAchieved3DaysInRowNotificationModel : INotificationModel
{
    public Guid NotificationId => HearingFitnessNotificationId.DailyGoalNotAchieved3DaysInRowId;
    public string? LogPointNotificationIdentifier => NotificationLoggingTypes.DailyGoalNotAchieved3DaysInARow;
}
