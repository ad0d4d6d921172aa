/*
 * Gives the invitation notification, typed by InvitationToHearingFitnessNotificationModel, its
 * localized title and message from Strings, plus a large icon whose base identifier is run through
 * the theme transformer.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.UI.Notifications;

public class InvitationToHearingFitnessNotification : Notification<InvitationToHearingFitnessNotificationModel>
{
    private readonly IThemeResourceIdentifierTransformer _themeResourceIdentifierTransformer;

    /// <summary>
    /// The transformer is the class's only dependency and is stored unchanged in the field;
    /// LargeIconName uses it on each read.
    /// </summary>
    public InvitationToHearingFitnessNotification(IThemeResourceIdentifierTransformer themeResourceIdentifierTransformer)
    {
        _themeResourceIdentifierTransformer = themeResourceIdentifierTransformer;
    }

    public override string SubText => Strings.HearingFitness_Notification_InvitationMessage;

    public override string Title => Strings.HearingFitness_Notification_InvitationTitle;

    public override string LargeIconName => _themeResourceIdentifierTransformer.TransformResourceId("illustration_notifications_track_your_habits");
}
