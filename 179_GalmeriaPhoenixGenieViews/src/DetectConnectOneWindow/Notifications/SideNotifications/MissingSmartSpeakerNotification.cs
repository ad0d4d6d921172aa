/*
 * Notification for a missing smart speaker module; it overrides only the key and the state used by
 * the smart speaker base class, so the display decision comes from that base.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class MissingSmartSpeakerNotification : SmartSpeakerNotificationBase
    {
        public override string Key => "String.ConnectDetect.SmartSpeakerModule.MissingState";

        protected override SmartSpeakerState SmartSpeakerState => SmartSpeakerState.SmartSpeakerModuleMissing;

        [ImportingConstructor]
        public MissingSmartSpeakerNotification()
        {
        }
    }
}
