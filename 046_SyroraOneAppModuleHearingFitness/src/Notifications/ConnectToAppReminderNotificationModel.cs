/*
 * Identifies the connect-to-app reminder notification by its fixed Guid and names the log point
 * type recorded for it.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

public class ConnectToAppReminderNotificationModel : INotificationModel
{
    public Guid NotificationId => HearingFitnessNotificationId.ConnectToAppReminderId;
    public string? LogPointNotificationIdentifier => NotificationLoggingTypes.ConnectToTheAppReminder;
}
