/*
 * Defines the month report notification for MonthReportNotificationModel: Title and SubText read
 * Strings resources, and LargeIconName hands a base identifier to the injected theme transformer.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.UI.Notifications;

public class MonthReportNotification : Notification<MonthReportNotificationModel>
{
    private readonly IThemeResourceIdentifierTransformer _themeResourceIdentifierTransformer;

    public MonthReportNotification(IThemeResourceIdentifierTransformer themeResourceIdentifierTransformer)
    {
        _themeResourceIdentifierTransformer = themeResourceIdentifierTransformer;
    }

    public override string SubText => Strings.HearingFitness_Notification_MonthReportMessage;

    public override string Title => Strings.HearingFitness_Notification_MonthReportTitle;

    /// <summary>
    /// Uses the same base icon identifier as WeekReportNotification, so both reports get the same
    /// transformed icon name and differ only in title and message.
    /// </summary>
    public override string LargeIconName => _themeResourceIdentifierTransformer.TransformResourceId("illustration_notifications_weekly_progress");
}
