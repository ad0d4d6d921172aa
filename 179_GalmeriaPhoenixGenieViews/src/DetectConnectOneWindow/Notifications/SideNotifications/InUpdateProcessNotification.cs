/*
 * Reports an error for an instrument whose data marks it as being in an update process; only that
 * flag decides, and the selection, detected instruments and conflicts are ignored.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class InUpdateProcessNotification : OneWindowNotificationBase
    {
        public override string Key => "String.ConnectDetect.InUpdateProcess.Message";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

        [ImportingConstructor]
        public InUpdateProcessNotification()
        {
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // No selected side is needed, unlike the notifications here that throw for unselected
            // instruments.
            return instrumentData.IsInUpdateProcess;
        }
    }
}
