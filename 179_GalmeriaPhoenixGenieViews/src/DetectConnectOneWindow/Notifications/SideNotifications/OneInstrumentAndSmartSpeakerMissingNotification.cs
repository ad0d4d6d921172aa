/*
 * Shown for a simulated missing-instrument slot when the partner instrument of a binaural session
 * is compatible but its smart speaker module is not attached and working. The notification side
 * comes from the base class and is flipped to reach the partner, whose detect info supplies the
 * module state.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowSimulatedInstrumentNotification))]
    public class OneInstrumentAndSmartSpeakerMissingNotification : OneInstrumentMissingNotificationBase, IOneWindowSimulatedInstrumentNotification
    {
        public override string Key => "String.ConnectDetect.Message.MissingSide.FaultyMissingSmartSpeaker";

        [ImportingConstructor]
        public OneInstrumentAndSmartSpeakerMissingNotification(Lazy<ISelectionSupport> selectionSupport, Lazy<INavigationControl> navigationControl)
            : base(selectionSupport, navigationControl)
        {
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // Flip turns the notification side into the partner's side; for example, a
            // notification on the left reads the right-side selection.
            StrictSide otherSide = NotificationSide(instrumentData).Flip();
            if (!IsSelectedCompatibleInstrumentInBinauralSession(otherSide, oneWindowSelection, connectionConflicts))
            {
                return false;
            }

            var smartSpeakerData = oneWindowSelection[otherSide].DetectInfo;
            // With no detect info there is no module state to judge, so nothing is shown.
            if (smartSpeakerData == null)
            {
                return false;
            }

            // Comparing with false means missing module data, which gives a null result, is not
            // shown; only a known state that is not attached and working returns true.
            return smartSpeakerData.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() == false;
        }
    }
}
