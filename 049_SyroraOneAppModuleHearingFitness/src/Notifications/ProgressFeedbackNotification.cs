/*
 * Overrides Title, SubText and LargeIconName of the generic Notification base for
 * ProgressFeedbackNotificationModel, taking the texts from Strings and resolving the icon through
 * the injected theme transformer.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.UI.Notifications;

public class ProgressFeedbackNotification : Notification<ProgressFeedbackNotificationModel>
{
    private readonly IThemeResourceIdentifierTransformer _themeResourceIdentifierTransformer;

    public ProgressFeedbackNotification(IThemeResourceIdentifierTransformer themeResourceIdentifierTransformer)
    {
        _themeResourceIdentifierTransformer = themeResourceIdentifierTransformer;
    }

    /// <summary>
    /// Neither text override reads the model, so every progress feedback notification from this
    /// class shows the same localized message and title.
    /// </summary>
    public override string SubText => Strings.HearingFitness_Notification_ProgressFeedbackMessage;

    public override string Title => Strings.HearingFitness_Notification_ProgressFeedbackTitle;

    public override string LargeIconName => _themeResourceIdentifierTransformer.TransformResourceId("illustration_notifications_progress_feedback");
}
