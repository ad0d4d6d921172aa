/*
 * Warns when the smart speaker module wire length recorded for the session's selected instrument
 * on a side differs from the wire length of the detected instrument. ShouldBeDisplayed requires a
 * selected side and reads the session instruments lazily. GetParameters supplies the selected
 * instrument's wire length as friendly text to fill the message format.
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
    [Export(typeof(IOneWindowNotification))]
    public class DifferentSmartSpeakerWireLengthWarningNotification : OneWindowNotificationBase, IOneWindowNotificationParameterProvider
    {
        private readonly Lazy<ISelectionSupport> selectionSupport;
        public override string Key => "String.ConnectDetect.Status.SmartSpeakerModule.WireLengthDifferent.Format(PreviousWireLength)";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

        [ImportingConstructor]
        public DifferentSmartSpeakerWireLengthWarningNotification(Lazy<ISelectionSupport> selectionSupport)
        {
            this.selectionSupport = selectionSupport;
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // Without a selected side there is no session instrument to compare with, so the call
            // throws instead of returning false.
            if (!instrumentData.SelectedSide.HasValue)
            {
                throw new InvalidOperationException("Cannot get notification for an instrument that is not selected.");
            }

            var side = instrumentData.SelectedSide.Value;
            var sessionInstruments = selectionSupport.Value.Instruments;
            return HasDifferentSmartSpeakerWireLength(instrumentData, sessionInstruments, side);
        }

        private static bool HasDifferentSmartSpeakerWireLength(IInstrumentData instrumentData, ObservableSideable<InstrumentKey> sessionInstruments, StrictSide side)
        {
            // A missing instrument or missing module data falls back to Unknown.
            var selectedWireLength = sessionInstruments[side]?.SmartSpeakerModuleData?.WireLength ?? WireLength.Unknown;
            var detectedWireLength = instrumentData.InstrumentKey?.SmartSpeakerModuleData?.WireLength ?? WireLength.Unknown;
            // Unknown on either side suppresses the warning. For example, selected Unknown against
            // any detected length gives false; only two known lengths that differ give true.
            return selectedWireLength != WireLength.Unknown && detectedWireLength != WireLength.Unknown && selectedWireLength != detectedWireLength;
        }

        public object[] GetParameters(IInstrumentData instrumentData)
        {
            // The null-forgiving operator relies on a selected side being present, as
            // ShouldBeDisplayed demands; for an unselected instrument, Value throws.
            var selectedInstKey = selectionSupport.Value.Instruments.ToSideable[instrumentData.SelectedSide!.Value];
            // When there is no selected instrument or no module data, the null-conditional chain
            // short-circuits and the single parameter is null.
            return [selectedInstKey?.SmartSpeakerModuleData?.WireLength.ToFriendlyString()];
        }
    }
}
