/*
 * Warns about a detected instrument from a different family than the one selected, but only when
 * the family-group warning does not already apply to it.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class DifferentPricePointThanSelectedNotification : OneWindowNotificationBase
    {
        public override string Key => "String.ConnectDetect.Status.DifferentPricePointThanSelected";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

        [ImportingConstructor]
        public DifferentPricePointThanSelectedNotification()
        {
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // Excluding the family-group case keeps the two warnings apart: an instrument with
            // both a different group and a different family gets only the family-group warning,
            // and a same-group, different-family instrument gets this one.
            return !instrumentData.IsDifferentFamilyGroupThanSelected && instrumentData.IsDifferentFamilyThanSelected;
        }
    }
}
