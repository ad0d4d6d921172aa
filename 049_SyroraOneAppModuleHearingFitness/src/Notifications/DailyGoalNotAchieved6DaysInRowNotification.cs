/*
 * Supplies the title, message text and large icon for the notification built on
 * DailyGoalNotAchieved6DaysInRowNotificationModel by overriding members of the generic
 * Notification base. The texts come from the Strings resources, and the icon name is passed
 * through the theme transformer.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.UI.Notifications;

public class DailyGoalNotAchieved6DaysInRowNotification : Notification<DailyGoalNotAchieved6DaysInRowNotificationModel>
{
    private readonly IThemeResourceIdentifierTransformer _themeResourceIdentifierTransformer;

    public DailyGoalNotAchieved6DaysInRowNotification(IThemeResourceIdentifierTransformer themeResourceIdentifierTransformer)
    {
        _themeResourceIdentifierTransformer = themeResourceIdentifierTransformer;
    }

    public override string SubText => Strings.HearingFitness_Notification_DailyGoalNotAchieved6DaysMessage;

    public override string Title => Strings.HearingFitness_Notification_DailyGoalNotAchieved6DaysTitle;

    /// <summary>
    /// Because this property is expression-bodied, the transformer is called again on every read
    /// rather than once in the constructor, and its result, not the raw identifier, is returned.
    /// </summary>
    public override string LargeIconName => _themeResourceIdentifierTransformer.TransformResourceId("illustration_notifications_try_your_ha");
}
