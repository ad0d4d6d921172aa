/*
 * Forwards firmware-upgrade, price-point and trial-period notifications to the fitting engine
 * event broker. Each call is tagged with the fitting session id and side fixed at construction.
 * The export is not a singleton, so each call of the Factory delegate yields a separate instance
 * bound to the session id and side passed in.
 */
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    [Export(typeof(NotificationCallbacks), IsSingleton = false)]
    public sealed class NotificationCallbacks
    {
        /// <summary>
        /// Callers supply the session id and side at run time, while the importing constructor
        /// receives the broker from the container.
        /// </summary>
        [ImportingFactory]
        public delegate NotificationCallbacks Factory(string fittingSessionId, StrictSide side);

        private readonly string fittingSessionId;
        private readonly StrictSide side;
        private readonly IFittingEngineEventBroker fittingEngineEventBroker;

        [ImportingConstructor]
        public NotificationCallbacks(string fittingSessionId, StrictSide side, IFittingEngineEventBroker fittingEngineEventBroker)
        {
            this.fittingSessionId = fittingSessionId;
            this.side = side;
            this.fittingEngineEventBroker = fittingEngineEventBroker;
        }

        public void FirmwareUpgradeIsAvailable(string firmwareUpgradeAvailabilityData)
        {
            this.fittingEngineEventBroker.FirmwareUpgradeAvailabilityChanged(this.fittingSessionId, this.side, firmwareUpgradeAvailabilityData);
        }

        public void FirmwareUpgradeIsNotAvailable()
        {
            // "Not available" travels through the same availability event as "available". It
            // carries the XML of a default FirmwareUpgradeAvailabilityData instead of using an
            // event of its own.
            this.fittingEngineEventBroker.FirmwareUpgradeAvailabilityChanged(this.fittingSessionId, this.side, new FirmwareUpgradeAvailabilityData().ToXmlString());
        }

        public void FirmwareUpgradePackageRemoved()
        {
            this.fittingEngineEventBroker.FirmwareUpgradePackageRemoved(this.fittingSessionId, this.side);
        }

        public void NotifyPricePointsAvailable(string pricePointsAvailabilityData)
        {
            this.fittingEngineEventBroker.PricePointsAvailabilityChanged(this.fittingSessionId, this.side, pricePointsAvailabilityData);
        }

        public void NotifyPricePointApplied(string resultData)
        {
            this.fittingEngineEventBroker.PricePointApplied(this.fittingSessionId, this.side, resultData);
        }

        public void NotifyTrialPeriodChanged(string data)
        {
            this.fittingEngineEventBroker.TrialPeriodChanged(this.fittingSessionId, this.side, data);
        }
    }
}
