/*
 * Fixed Guids, one per hearing fitness notification, which the notification model classes return
 * as NotificationId. Each is parsed once, when the class is first used. An unparsable literal
 * would surface as a TypeInitializationException on first access.
 */
namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

public static class HearingFitnessNotificationId
{
    public static readonly Guid InvitationToHFId = Guid.Parse("1FEF334A-BACD-45CD-A4ED-7F2228C843FB");
    public static readonly Guid DailyGoalAchievedId = Guid.Parse("AC27AF58-2AB7-43EE-BEB5-7FECC845F2BE");
    public static readonly Guid WeekReportId = Guid.Parse("EBB629A4-3CDA-41B6-BC20-8C483221B5A4");
    public static readonly Guid DailyGoalNotAchieved3DaysInRowId = Guid.Parse("1CDC2671-6161-4F98-B927-834662233518");
    public static readonly Guid DailyGoalNotAchieved6DaysInRowId = Guid.Parse("1A267DF8-C91D-4DD8-8EFD-6751CFB0E991");
    public static readonly Guid MonthReportId = Guid.Parse("B43708CB-6249-49AB-BF74-32665606E69A");
    public static readonly Guid ProgressFeedbackId = Guid.Parse("0FC2A7A1-BE8F-40D6-B150-189392AD752A");
    public static readonly Guid ConnectToAppReminderId = Guid.Parse("34F27C9B-2456-4E26-9550-F3032E1BF3BC");
}
