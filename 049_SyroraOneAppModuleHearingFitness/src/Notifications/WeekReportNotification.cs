/*
 * Supplies the week report notification for WeekReportNotificationModel, with a localized title
 * and message from Strings and a large icon resolved by passing a base identifier to the theme
 * transformer.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.UI.Notifications;

public class WeekReportNotification : Notification<WeekReportNotificationModel>
{
    private readonly IThemeResourceIdentifierTransformer _themeResourceIdentifierTransformer;

    public WeekReportNotification(IThemeResourceIdentifierTransformer themeResourceIdentifierTransformer)
    {
        _themeResourceIdentifierTransformer = themeResourceIdentifierTransformer;
    }

    public override string SubText => Strings.HearingFitness_Notification_WeekReportMessage;

    public override string Title => Strings.HearingFitness_Notification_WeekReportTitle;

    /// <summary>
    /// This identifier matches the one in MonthReportNotification, but each class holds its own
    /// literal, so editing it here changes only the weekly notification's icon.
    /// </summary>
    public override string LargeIconName => _themeResourceIdentifierTransformer.TransformResourceId("illustration_notifications_weekly_progress");
}
