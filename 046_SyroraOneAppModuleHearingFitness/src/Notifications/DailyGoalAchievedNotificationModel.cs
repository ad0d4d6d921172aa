/*
 * Identifies the daily-goal-achieved notification through its fixed Guid and supplies the matching
 * log point type used when logging it.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

public class DailyGoalAchievedNotificationModel : INotificationModel
{
    public Guid NotificationId => HearingFitnessNotificationId.DailyGoalAchievedId;
    public string? LogPointNotificationIdentifier => NotificationLoggingTypes.DailyGoalAchieved;
}
