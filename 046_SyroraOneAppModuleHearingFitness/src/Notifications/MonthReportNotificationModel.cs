/*
 * Identifies the month report notification by its fixed Guid and names the log point type recorded
 * for it.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

public class MonthReportNotificationModel : INotificationModel
{
    public Guid NotificationId => HearingFitnessNotificationId.MonthReportId;
    public string? LogPointNotificationIdentifier => NotificationLoggingTypes.MonthReport;
}
