/*
 * Supplies the title, message and large icon for the daily-goal-achieved notification, typed to
 * DailyGoalAchievedNotificationModel. Text comes from shared translation strings, and the icon id
 * goes through the theme transformer.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;
using Strings = Syrora.OneApp.Lib.UI.Translations.Strings;

namespace Syrora.OneApp.Module.HearingFitness.UI.Notifications;

public class DailyGoalAchievedNotification : Notification<DailyGoalAchievedNotificationModel>
{
    /// <summary>
    /// Injected once and used only for the icon id.
    /// </summary>
    private readonly IThemeResourceIdentifierTransformer _themeResourceIdentifierTransformer;

    public DailyGoalAchievedNotification(IThemeResourceIdentifierTransformer themeResourceIdentifierTransformer)
    {
        _themeResourceIdentifierTransformer = themeResourceIdentifierTransformer;
    }

    public override string Title => Strings.HearingFitness_Notification_GoalAchievedTitle;

    public override string SubText => Strings.HearingFitness_Notification_GoalAchievedMessage;

    /// <summary>
    /// The expression body runs on every read, so the transformer is called each time the icon is
    /// requested.
    /// </summary>
    public override string LargeIconName => _themeResourceIdentifierTransformer.TransformResourceId("illustration_notifications_goal_reached");

}
