/*
 * Creates port advertisement callbacks that share one identification flow factory and logger
 * provider, adding the session id, medium parameters, event handler, advertisement limit and token
 * given for each detection.
 */
using System;
using System.Threading;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HIConnectionManager.Identification;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager
{
    public class PortAdvertisementCallbackFactory : IPortAdvertisementCallbackFactory
    {
        private readonly IInstrumentIdentificationFlowFactory instrumentIdentificationFlowFactory;
        private readonly ILoggerProvider loggerProvider;

        public PortAdvertisementCallbackFactory(IInstrumentIdentificationFlowFactory instrumentIdentificationFlowFactory, ILoggerProvider loggerProvider)
        {
            // Only the flow factory is required; a null logger provider is accepted, and the
            // callback then runs without logging.
            this.instrumentIdentificationFlowFactory = instrumentIdentificationFlowFactory ?? throw new ArgumentNullException(nameof(instrumentIdentificationFlowFactory));
            this.loggerProvider = loggerProvider;
        }

        public IPortAdvertisementCallback Create(string sessionId, MediumParameters mediumParameters,
            IDetectionEventCallbackHandler detectionEventCallbackHandler, int stopAfterNumberOfAdvertisements, CancellationToken cancellationToken)
        {
            return new PortAdvertisementCallback(instrumentIdentificationFlowFactory, loggerProvider, sessionId,
                detectionEventCallbackHandler, mediumParameters, stopAfterNumberOfAdvertisements, cancellationToken);
        }

        /// <summary>
        /// Passes 0 as the limit, which the callback treats as no limit on handled advertisements.
        /// </summary>
        public IPortAdvertisementCallback Create(string sessionId, MediumParameters mediumParameters,
            IDetectionEventCallbackHandler detectionEventCallbackHandler, CancellationToken cancellationToken)
        {
            return Create(sessionId, mediumParameters,
                detectionEventCallbackHandler, 0, cancellationToken);
        }
    }
}
