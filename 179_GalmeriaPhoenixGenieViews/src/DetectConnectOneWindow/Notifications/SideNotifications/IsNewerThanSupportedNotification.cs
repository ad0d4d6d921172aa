/*
 * Raises an error for an instrument that is neither legacy nor supported and whose data is not
 * corrupted.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class IsNewerThanSupportedNotification : OneWindowNotificationBase
    {
        public override string Key => "String.ConnectDetect.IsNewerThanSupported.Message";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

        [ImportingConstructor]
        public IsNewerThanSupportedNotification()
        {
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // All three conditions must hold. For example, an unsupported legacy instrument gives
            // false here and is reported by the legacy notification instead; an unsupported
            // instrument with corrupted data also gives false.
            return !instrumentData.IsLegacy && !instrumentData.IsSupported && !instrumentData.HasCorruptedData;
        }
    }
}
