/*
 * Supplies the title, message and large icon for the notification sent after three days in a row
 * without reaching the daily goal, typed to DailyGoalNotAchieved3DaysInRowNotificationModel. Text
 * comes from shared translation strings, and the icon id goes through the theme transformer.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;
using Strings = Syrora.OneApp.Lib.UI.Translations.Strings;

namespace Syrora.OneApp.Module.HearingFitness.UI.Notifications;

public class DailyGoalNotAchieved3DaysInRowNotification : Notification<DailyGoalNotAchieved3DaysInRowNotificationModel>
{
    /// <summary>
    /// Injected once and used only for the icon id.
    /// </summary>
    private readonly IThemeResourceIdentifierTransformer _themeResourceIdentifierTransformer;

    public DailyGoalNotAchieved3DaysInRowNotification(IThemeResourceIdentifierTransformer themeResourceIdentifierTransformer)
    {
        _themeResourceIdentifierTransformer = themeResourceIdentifierTransformer;
    }

    public override string Title => Strings.HearingFitness_Notification_DailyGoalNotAchieved3DaysTitle;

    public override string SubText => Strings.HearingFitness_Notification_DailyGoalNotAchieved3DaysMessage;

    /// <summary>
    /// This icon id differs from the goal-reached one. It is resolved on every read, not cached.
    /// </summary>
    public override string LargeIconName => _themeResourceIdentifierTransformer.TransformResourceId("illustration_notifications_try_your_ha");

}
