/*
 * Raises an error for a supported, non-legacy instrument that the support helper says cannot be
 * used in the current mode. The helper is a lazy import resolved on the first check that reaches
 * it.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class InstrumentNotAvailableInRemoteNotification : OneWindowNotificationBase
    {
        private readonly Lazy<IInstrumentSupportHelper> instrumentSupportHelper;

        public override string Key => "String.ConnectDetect.InstrumentNotAvailableInRemoteAssistanceMode.Message";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

        [ImportingConstructor]
        public InstrumentNotAvailableInRemoteNotification(Lazy<IInstrumentSupportHelper> instrumentSupportHelper)
        {
            this.instrumentSupportHelper = instrumentSupportHelper;
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // Legacy and unsupported instruments fail the first two tests, so the helper is never
            // consulted for them. That leaves them to the legacy and newer-than-supported
            // notifications.
            return !instrumentData.IsLegacy && instrumentData.IsSupported && !instrumentSupportHelper.Value.IsInstrumentSupportedInCurrentMode(instrumentData);
        }
    }
}
