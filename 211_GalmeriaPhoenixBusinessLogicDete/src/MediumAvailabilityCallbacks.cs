/*
 * Forwards medium availability changes during monitoring to the fitting engine, bound to one
 * fitting session. Each change is converted to a ProgrammingMediumDevice. Mediums that do not
 * convert, and ALRETRA mediums while bonding support is switched off, are dropped. Every other
 * medium is logged and sent as a one-element serialized list.
 */
using Phoenix.Serialize;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;
// using Galmeria.Phoenix.BusinessLogic.Migration;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal class MediumAvailabilityCallbacks : ILoggable, IMediumAvailabilityCallbacks
    {
        public ILogging Logging { get; private set; }
        private readonly IFittingEngineEventBroker _fittingEngineEventBroker;
        private readonly string _fittingSessionId;
        private readonly IQueryFeatureTogglesConfiguration _featureTogglesConfiguration;

        public MediumAvailabilityCallbacks(string fittingId, IFittingEngineEventBroker fittingEngineEventBroker, IQueryFeatureTogglesConfiguration featureTogglesConfiguration, ILogging logger)
        {
            _fittingEngineEventBroker = fittingEngineEventBroker;
            _featureTogglesConfiguration = featureTogglesConfiguration;
            _fittingSessionId = fittingId;
            Logging = logger;
        }

        public void AvailabilityChanged(string sessionId, ProgrammingMedium programmingMedium)
        {
            // A null conversion result means the medium type is not recognized. A warning is
            // logged and nothing is reported.
            var programmingMediumDevice = programmingMedium.ToProgrammingMediumDevice();

            if (programmingMediumDevice == null)
            {
                Logging.Warn($"Medium not identified= {programmingMedium.MediumType}");
                return;
            }

            // ALRETRA mediums are hidden while the bonding feature toggle is off.
            if (!_featureTogglesConfiguration.IsEnabled(FeatureName.AlretraBondingSupported) &&
                programmingMediumDevice?.CommunicationMediumDescription.Medium == CommunicationMedium.ALRETRA)
            {
                //The OTA adapter is not supported, hence not returned to phoenix
                return;
            }

            programmingMedium.LogMedium("device availability changed", Logging);

            var serializedDevice = programmingMediumDevice.ToXmlString();
            // The stored fitting session ID is used, not the sessionId argument. Each change is
            // reported on its own through the same event that quick-scan results use.
            _fittingEngineEventBroker?.RequestAvailableMediumsCompleted(_fittingSessionId, new[] { serializedDevice });
        }
    }
}
