/*
 * Warns when a detected instrument matches the session's selected instrument on its side by family
 * and model style but carries a different serial number. ShouldBeDisplayed requires a selected
 * side and returns false when that side has a missing smart speaker module conflict. Otherwise it
 * compares against the session instruments, which it reads through the lazily resolved selection
 * support.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class DifferentSerialNumberNotification : OneWindowNotificationBase
    {
        /// <summary>
        /// Lazy, so the selection support is resolved only when ShouldBeDisplayed first reads
        /// Value.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        public override string Key => "String.ConnectDetect.Status.DifferentSerialNumber";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

        [ImportingConstructor]
        public DifferentSerialNumberNotification(Lazy<ISelectionSupport> selectionSupport)
        {
            this.selectionSupport = selectionSupport;
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // A selected side is a precondition: an unselected instrument throws here rather than
            // simply returning false.
            if (!instrumentData.SelectedSide.HasValue)
            {
                throw new InvalidOperationException("Cannot get notification for an instrument that is not selected.");
            }

            var side = instrumentData.SelectedSide.Value;
            // A missing smart speaker module conflict on this side suppresses the serial warning.
            if (HasConnectionConflict(connectionConflicts[side], ConnectConflictType.SmartSpeakerModuleMissing))
            {
                return false;
            }

            var sessionInstruments = selectionSupport.Value.Instruments;
            return HasDifferentSerialNumber(instrumentData, side, sessionInstruments);
        }

        private static bool HasDifferentSerialNumber(IInstrumentData instrumentData, StrictSide side, ObservableSideable<InstrumentKey> instruments)
        {
            // If the session has no instrument on this side, the family and style comparisons
            // yield null on the left and fail unless the detected value is also null. A different
            // family or style means a different product, so no serial warning is raised.
            var isSameFamily = instruments[side]?.Family?.ToString() == instrumentData.Family;
            var isSameModel = instruments[side]?.InstrumentId?.Style() == instrumentData.InstrumentKey.InstrumentId.Style();

            if (!isSameFamily || !isSameModel)
            {
                return false;
            }

            if (instruments.HasAny)
            {
                // Example: the session has serial A on the left and B on the right. A left-side
                // detection with serial B returns false, because it matches the other side's
                // instrument. A detection with serial C returns true. An empty serial on either
                // compared side never warns.
                var hasValidSerialNumbers = !string.IsNullOrEmpty(instruments[side]?.SerialNumber) && !string.IsNullOrEmpty(instrumentData.SerialNumber);
                var selectedSerialNumber = instruments[side]?.SerialNumber;
                var detectedSerialNumber = instrumentData.SerialNumber;
                if (hasValidSerialNumbers && selectedSerialNumber != detectedSerialNumber)
                {
                    var otherSideSerialNumber = instruments[side.Flip()]?.SerialNumber;
                    return otherSideSerialNumber != detectedSerialNumber;
                }
            }

            return false;
        }
    }
}
