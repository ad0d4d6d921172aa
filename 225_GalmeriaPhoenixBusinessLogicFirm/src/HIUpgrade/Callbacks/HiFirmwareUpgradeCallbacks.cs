/*
 * Adapts firmware-upgrade notifications to the fitting engine event broker, as a single
 * composition-exported instance. Each Raise method forwards its arguments in the same order. Enum
 * values are turned into their names with ToString, and the two-sided detection data is turned
 * into an XML string, so the broker receives only strings, sides and flags.
 */
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    [Export(typeof(IHiFirmwareUpgradeCallbacks), IsSingleton = true)]
    internal sealed class HiFirmwareUpgradeCallbacks : IHiFirmwareUpgradeCallbacks
    {
        /// <summary>
        /// The only dependency; every Raise method is one call on this broker, with no state kept
        /// between calls.
        /// </summary>
        private readonly IFittingEngineEventBroker eventBroker;

        [ImportingConstructor]
        public HiFirmwareUpgradeCallbacks(IFittingEngineEventBroker eventBroker)
        {
            this.eventBroker = eventBroker;
        }

        public void RaiseInstrumentDetectionStatusChanged(string upgradeSessionId, string detectId, DetectionStatus status, Sideable<HiDetectionData> detectedHIs)
        {
            // The detection status travels as its enum name, and the detected instruments for both
            // sides are serialized to XML before they are sent.
            eventBroker.InstrumentDetectionStatusChanged(upgradeSessionId, detectId, status.ToString(), detectedHIs.ToXmlString());
        }

        public void RaiseInstrumentUpgradeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, string newVersion, BondingListRestoreStatus bondingListRestoreStatus)
        {
            // The bonding list restore status is passed as its enum name alongside the new
            // firmware version.
            eventBroker.InstrumentUpgradeSucceeded(upgradeSessionId, detectId, side, serialNumber, newVersion, bondingListRestoreStatus.ToString());
        }

        public void RaisePricePointChangeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string newInternalInstrumentModel, string oldInternalInstrumentModel)
        {
            // Old and new internal instrument models are forwarded unchanged, new first, matching
            // the broker method's parameter order.
            eventBroker.PricePointChangeSucceeded(upgradeSessionId, detectId, side, newInternalInstrumentModel, oldInternalInstrumentModel);
        }

        public void RaiseInstrumentUpgradeError(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, UpgradeError error)
        {
            // The error enum is sent by name. Side and serial number identify the failing
            // instrument within the upgrade session.
            eventBroker.InstrumentUpgradeError(upgradeSessionId, detectId, side, serialNumber, error.ToString());
        }

        public void RaiseInstrumentUpgradeCloudCommunicationOccurred(string upgradeSessionId, string detectId, StrictSide side, string serialNumber)
        {
            eventBroker.InstrumentUpgradeCloudCommunicationOccurred(upgradeSessionId, detectId, side, serialNumber);
        }

        public void RaiseBondingListBackupFailed(string upgradeSessionId, string detectId, bool rechargeable)
        {
            // Carries only the rechargeable flag, with no side or serial number.
            eventBroker.BondingListBackupFailed(upgradeSessionId, detectId, rechargeable);
        }

        public void RaiseInstrumentUpgradeAborted(string upgradeSessionId, string detectId, UpgradeAbortionReason upgradeAbortionReason)
        {
            // The abortion reason enum is converted with ToString before it is forwarded.
            eventBroker.InstrumentUpgradeAborted(upgradeSessionId, detectId, upgradeAbortionReason.ToString());
        }

        public void RaiseInstrumentUpgradeStarted(string upgradeSessionId, string detectId, StrictSide side)
        {
            eventBroker.InstrumentUpgradeStarted(upgradeSessionId, detectId, side);
        }

        public void RaiseInstrumentDetectedOnWrongSide(string upgradeSessionId, string detectId)
        {
            eventBroker.InstrumentDetectedOnWrongSide(upgradeSessionId, detectId);
        }
    }
}
