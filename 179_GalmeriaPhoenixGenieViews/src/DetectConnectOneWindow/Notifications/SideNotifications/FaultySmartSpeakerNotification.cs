/*
 * Notification for a smart speaker module in the faulty state; it supplies only a key and that
 * state, and the display decision comes from the smart speaker base class.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class FaultySmartSpeakerNotification : SmartSpeakerNotificationBase
    {
        public override string Key => "String.ConnectDetect.SmartSpeakerModule.FaultyState";

        protected override SmartSpeakerState SmartSpeakerState => SmartSpeakerState.Faulty;

        [ImportingConstructor]
        public FaultySmartSpeakerNotification()
        {
        }
    }
}
