/*
 * Scans one medium connection for instruments with the requested serial numbers, and checks a
 * detected instrument against the fitting session. DetectInstrumentsAsync creates a callbacks
 * object for the connection and passes it to the connection manager's DetectAsync. It then reads
 * the reported instruments from that object and waits for both the scan task and the callbacks'
 * own detection task. CompareDeviceData needs a ConnectSession in the session's temporary data.
 * The scenario of that session picks which checks DiscoverDetectionConflicts runs, and the
 * findings are logged before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.GenericSystemDataValues;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core.Utilities;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    [Export(typeof(IDetectEngine))]
    public class DetectEngine : IDetectEngine, ILoggable
    {
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryHipcModel queryHipcModel;
        private readonly IHIConnectionManager hiConnectionManager;
        private readonly AsyncDetectionCallbacks.Factory callbacksFactory;
        public ILogging? Logging { get; private set; }

        [ImportingConstructor]
        public DetectEngine(
            [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
            AsyncDetectionCallbacks.Factory callbacksFactory,
            IQueryVariabilityModel variabilityModel,
            IQueryHipcModel queryHipcModel,
            [Instance(IsOptional = true)] ILogging<DetectEngine>? logging = default)
        {
            this.hiConnectionManager = hiConnectionManager;
            this.callbacksFactory = callbacksFactory;
            this.variabilityModel = variabilityModel;
            this.queryHipcModel = queryHipcModel;
            this.Logging = logging;
        }

        /// <summary>
        /// The result depends on how many of the requested serials were seen. Example: with serials
        /// A, B, C and a scan reporting A, X, A, C, A takes slot 0, X is not requested, the second
        /// A is a duplicate and C takes slot 1, so the result is SomeNotDetected with A and C.
        /// </summary>
        public async Task<DetectionFlowResult> DetectInstrumentsAsync(string mediumConnectionId, IEnumerable<string> serials, InstrumentScanMode scanMode)
        {
            // The serials are copied to an array once because they are counted and searched for
            // every reported instrument. An empty list fills no slot and sends no abort, so once
            // the scan ends it gives Success with no instruments.
            var lookup = serials.ToArray();
            var detectedInstruments = new PhoenixCompleteInstrument[lookup.Length];
            var idx = 0;

            using var callbacks = callbacksFactory(mediumConnectionId);
            var hiDetect = hiConnectionManager.DetectAsync(
                mediumConnectionId,
                callbacks,
                scanMode);

            foreach (var instrument in callbacks.Instruments)
            {
                if (instrument != null)
                {
                    // The idx bound keeps writes inside the array, and Take(idx) looks only at
                    // slots already filled, so unset entries are never read.
                    if (idx < lookup.Length && lookup.Contains(instrument.Serial)
                        && !detectedInstruments.Take(idx).Any(d => d.Serial == instrument.Serial))
                    {
                        // Each matching instrument takes the next free slot. A serial reported
                        // twice keeps only its first slot.
                        detectedInstruments[idx] = instrument;
                        // The abort call below is not awaited. The cancellation it leads to is
                        // caught around the WhenAll further down.
                        idx++;

                        // Last serial number found.
                        if (idx == lookup.Length)
                        {
                            // Abort when we have the complete set.
                            hiConnectionManager.AbortAsync(mediumConnectionId);
                        }
                    }
                }
            }

            try
            {
                await Task.WhenAll(hiDetect, callbacks.DetectionTask).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Silent swallow Operation canceled due to early abort when instrument found.
            }
            catch (DetectionErrorException e)
            {
                // A detection error replaces the whole result, so instruments matched so far are
                // not returned. The using declaration still disposes the callbacks.
                return new DetectionFlowResult(e);
            }

            var result = idx == lookup.Length ? DetectionFlowResult.DetectionResult.Success :
                         idx == 0 ? DetectionFlowResult.DetectionResult.NoDetection :
                         DetectionFlowResult.DetectionResult.SomeNotDetected;

            return new DetectionFlowResult(result, detectedInstruments.Take(idx).ToArray());
        }

        /// <summary>
        /// Throws InvalidOperationException when the temporary data holds no ConnectSession.
        /// Otherwise the returned array lists the conflicts in the order the checks ran.
        /// </summary>
        public ConnectConflictType[] CompareDeviceData(SessionData sessionData, MediumConnectionSession mediumConnection, StrictSide side)
        {
            var connectSession = sessionData.TemporaryData.GetBinauralValue<ConnectSession>("ConnectSession")
                                 ?? throw new InvalidOperationException("Cannot process conflicts when there is no connect session.");
            var discevrDetectionConflicts = new DiscoverDetectionConflicts(mediumConnection, sessionData, side, connectSession.ConnectScenario, queryHipcModel, variabilityModel);

            var differences = discevrDetectionConflicts.DiscoverConflicts();

            Dump(differences);

            return differences.ToArray();
        }

        private void Dump(List<ConnectConflictType> differences)
        {
            this.Log().Info("Found differences:");
            if (differences != null)
            {
                foreach (var connectConflictType in differences)
                {
                    this.Log().Info(connectConflictType.ToString());
                }
            }
        }
    }
}
