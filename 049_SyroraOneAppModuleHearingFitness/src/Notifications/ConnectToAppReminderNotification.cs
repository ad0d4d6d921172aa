/*
 * Supplies the title, message and large icon for the connect-to-app reminder, typed to
 * ConnectToAppReminderNotificationModel through the base class. Text comes from shared translation
 * strings, and the icon id goes through the injected theme transformer.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;
using Strings = Syrora.OneApp.Lib.UI.Translations.Strings;

namespace Syrora.OneApp.Module.HearingFitness.UI.Notifications;

public class ConnectToAppReminderNotification : Notification<ConnectToAppReminderNotificationModel>
{
    /// <summary>
    /// Injected once and used only to resolve the icon id.
    /// </summary>
    private readonly IThemeResourceIdentifierTransformer _themeResourceIdentifierTransformer;

    public ConnectToAppReminderNotification(IThemeResourceIdentifierTransformer themeResourceIdentifierTransformer)
    {
        _themeResourceIdentifierTransformer = themeResourceIdentifierTransformer;
    }

    public override string Title => Strings.HearingFitness_Notification_ReminderToConnectTitle;

    public override string SubText => Strings.HearingFitness_Notification_ReminderToConnectMessage;

    /// <summary>
    /// Recomputed on every read rather than cached, so each request calls the transformer with this
    /// fixed base id.
    /// </summary>
    public override string LargeIconName => _themeResourceIdentifierTransformer.TransformResourceId("illustration_notifications_connect_ha_to_app");

}
