/*
 * Warns about a detected instrument whose data marks it as belonging to a different family group
 * than the one selected; that single flag on the instrument is the whole decision.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class DifferentFamilyGroupThanSelectedNotification : OneWindowNotificationBase
    {
        public override string Key => "String.ConnectDetect.Status.DifferentFamilyGroupThanSelected";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

        [ImportingConstructor]
        public DifferentFamilyGroupThanSelectedNotification()
        {
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // The selection, detected list and conflicts are ignored, and no selected side is
            // required, so this check never throws for an unselected instrument.
            return instrumentData.IsDifferentFamilyGroupThanSelected;
        }
    }
}
