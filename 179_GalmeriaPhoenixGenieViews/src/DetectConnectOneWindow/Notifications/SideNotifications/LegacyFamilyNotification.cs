/*
 * Raises an error for an instrument flagged as legacy; the flag alone decides, regardless of
 * support status, corruption, selection or conflicts.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class LegacyFamilyNotification : OneWindowNotificationBase
    {
        public override string Key => "String.ConnectDetect.Status.LegacyFamily";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

        [ImportingConstructor]
        public LegacyFamilyNotification()
        {
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // The hazard, remote-mode and newer-than-supported notifications each return false for
            // legacy instruments, which this one reports instead.
            return instrumentData.IsLegacy;
        }
    }
}
