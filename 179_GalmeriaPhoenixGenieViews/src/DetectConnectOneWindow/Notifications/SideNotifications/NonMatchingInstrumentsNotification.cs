/*
 * Reports a blocking error for the whole selection, not for one side, when the connection
 * conflicts include a non-matching instruments conflict. It is exported under the sideless
 * notification contract. Its constructor only passes the instrument selection support and remote
 * assistance status on to the base.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowSidelessNotification))]
    public class NonMatchingInstrumentsNotification : OneWindowSidelessNotificationBase
    {
        public override string Key => "String.ConnectDetect.Status.SmartSpeakerModule.DataMisalignmentBlocking";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

        [ImportingConstructor]
        public NonMatchingInstrumentsNotification(Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport, Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus)
            : base(instrumentSelectionSupport, remoteAssistanceStatus)
        {
        }

        public override bool ShouldBeDisplayed(ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // Only the conflicts decide; the selection and detected instruments are unused.
            return HasConnectionConflict(connectionConflicts, ConnectConflictType.NonMatchingInstruments);
        }
    }
}
