/*
 * Supplies the notification for the repetitive-disconnections model, with its title and sub-text
 * taken from fixed localized strings rather than from any model data.
 */
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.RepetitiveDisconnections;

namespace Syrora.OneApp.Module.RemoteControl.UI.Streaming.RepetitiveDisconnections
{
    public class RepetitiveDisconnectionsNotification : Notification<RepetitiveDisconnectionsNotificationModel>
    {
        public override string SubText => Strings.LocalNotifications_RepetetiveDisconnecion_Message;

        /// <summary>
        /// Both expression-bodied overrides read Strings on every access instead of caching the
        /// text.
        /// </summary>
        public override string Title => Strings.LocalNotifications_RepetetiveDisconnecion_Title;
    }
}
