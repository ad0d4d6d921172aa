/*
 * Builds the chain of identification flows that runs against one detected port. Every flow gets
 * the same session id, cancellation token and chip service, and the Phoenix, Cosmic, partial and
 * legacy flows share one detected-instrument builder. For wireless media the Phoenix flow is
 * returned on its own. Otherwise a pre-identification flow is returned whose branches, keyed by
 * detection flow type, lead to Phoenix (followed by the partial flow), Cosmic or legacy
 * identification.
 */
using System.Threading;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager.Identification
{
    public class InstrumentIdentificationFlowFactory : IInstrumentIdentificationFlowFactory
    {
        private readonly IChipService chipService;
        private readonly ILogger? logger;
        private readonly ILoggerProvider? loggingProvider;
        private readonly IInstrumentFilterProvider? instrumentFilterProvider;
        private readonly IHiidTransformationEngine? hiidTransformationEngine;

        public InstrumentIdentificationFlowFactory(IChipService chipService, IHiidTransformationEngine? hiidTransformationEngine, ILoggerProvider? loggerProvider, IInstrumentFilterProvider? instrumentFilterProvider)
        {
            this.chipService = chipService;
            logger = loggerProvider?.GetLogger(GetType().ToString());
            loggingProvider = loggerProvider;
            this.instrumentFilterProvider = instrumentFilterProvider;
            this.hiidTransformationEngine = hiidTransformationEngine;
        }

        public IInstrumentIdentificationFlow Create(string sessionId, IDetectionEventCallbackHandler detectionEventCallbackHandler, 
            CancellationToken cancellationToken, bool isBonded, bool supportWireless)
        {
            // One builder instance goes to the Phoenix, Cosmic, partial and legacy flows, so
            // whichever of them runs works on the same object.
            var instrument = new DetectedInstrumentBuilder(); 
            var preFlow = new PreInstrumentIdentificationFlow(sessionId, cancellationToken, chipService);
            // Built with the same arguments as the Cosmic flow below but kept as a separate
            // instance, so setting its NextFlow later does not chain the partial flow after the
            // Cosmic branch.
            var newPhoenixFlow = new PhoenixInstrumentIdentificationFlow(sessionId,
                cancellationToken,
                detectionEventCallbackHandler, chipService, loggingProvider, instrumentFilterProvider, instrument, hiidTransformationEngine);
            var phoenixFlow = new PhoenixInstrumentIdentificationFlow(sessionId, cancellationToken,
                detectionEventCallbackHandler, chipService, loggingProvider, instrumentFilterProvider, instrument, hiidTransformationEngine);
            var phoenixPartialFlow = new PhoenixPartialInstrumentIdentificationFlow(sessionId, cancellationToken,
                detectionEventCallbackHandler, chipService, loggingProvider, instrument);
            var legacyFlow = new LegacyInstrumentIdentificationFlow(sessionId, cancellationToken, detectionEventCallbackHandler, chipService, loggingProvider, instrument);

            preFlow.AddFlowBranch(InstrumentDetectionFlowType.Phoenix, newPhoenixFlow);
            preFlow.AddFlowBranch(InstrumentDetectionFlowType.Cosmic, phoenixFlow);
            // The wireless path returns the Phoenix flow itself, so the pre-flow, the partial
            // follow-up and the legacy branch never run for it.
            if (supportWireless)
            {
                return newPhoenixFlow;
            }
            
            // Only on the wired path does Phoenix identification hand over to the partial flow.
            newPhoenixFlow.NextFlow = phoenixPartialFlow;
            preFlow.AddFlowBranch(InstrumentDetectionFlowType.Legacy, legacyFlow);
            return preFlow;
        }
    }
}
