/*
 * Turns detection callbacks for one medium session into a task and a stream of instruments that a
 * caller can await. Callbacks for any other session id are ignored. Each complete instrument is
 * converted and queued, and Instruments hands the queued items out to its consumer. A detection
 * error faults DetectionTask, and a Completed or Aborted state completes it with true. Either
 * outcome ends the instrument stream.
 */
#nullable enable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    /// <summary>
    /// Adapter for Detection Callbacks to await an event.
    /// </summary>
    [Export(typeof(AsyncDetectionCallbacks), IsSingleton = false)]
    public sealed class AsyncDetectionCallbacks : IDetectionCallbacks, IDisposable, ILoggable
    {
        /// <summary>
        /// Callers supply only the medium session id; the composition container supplies the
        /// converters and the optional logging.
        /// </summary>
        [ImportingFactory]
        public delegate AsyncDetectionCallbacks Factory(string mediumSessionId);

        /// <summary>
        /// Every callback compares its session id with this value and returns without effect when
        /// they differ.
        /// </summary>
        private readonly string mediumSessionid;
        private readonly IConverters converters;
        private readonly Lazy<ILogging<AsyncDetectionCallbacks>>? logging;
        /// <summary>
        /// Holds the outcome: true when detection completes or aborts, or a DetectionErrorException
        /// on error. Only the first outcome counts, because both paths use the Try methods.
        /// </summary>
        private readonly TaskCompletionSource<bool> tcs = new();
        /// <summary>
        /// An unbounded queue. InstrumentDetected fills it, Instruments drains it, and the first
        /// Completed, Aborted or error callback closes it with CompleteAdding.
        /// </summary>
        private readonly BlockingCollection<PhoenixCompleteInstrument> instruments = new();

        [ImportingConstructor]
        public AsyncDetectionCallbacks(string mediumSessionId, IConverters converters, [Instance(IsOptional = true)] Lazy<ILogging<AsyncDetectionCallbacks>>? logging = null)
        {
            mediumSessionid = mediumSessionId;
            this.converters = converters;
            this.logging = logging;
        }

        /// <summary>
        /// Awaiting this rethrows the DetectionErrorException when the first outcome was an error.
        /// </summary>
        public Task DetectionTask => tcs.Task;

        public ILogging? Logging => logging?.Value;

        /// <summary>
        /// Enumeration removes each item it yields. It blocks while the queue is empty and still
        /// open, and ends once CompleteAdding has been called and the queue is drained. Two
        /// enumerators would split the items between them.
        /// </summary>
        public IEnumerable<PhoenixCompleteInstrument> Instruments => instruments.GetConsumingEnumerable();

        public void DetectError(string sessionId, string errorId, string infoMessage)
        {
            if (sessionId != mediumSessionid)
                return;
            // TrySetException does nothing if the task has already completed, for example after a
            // second error or an error after the result.
            tcs.TrySetException(new DetectionErrorException(infoMessage, errorId));
            // Closing the queue releases consumers blocked in Instruments, so they stop when an
            // error is reported.
            instruments.CompleteAdding();
        }

        public void InstrumentDetected(string sessionId, DetectedInstrumentBase instrumentBase)
        {
            if (sessionId != mediumSessionid)
                return;

            // Only a full DetectedInstrument reaches Instruments. Partial and legacy instruments
            // are converted only to be logged, and any other subtype is ignored.
            switch (instrumentBase)
            {
                case DetectedInstrument instrument:
                    var businessLogicInstrument = converters.ConvertToBusinessLogicRepresentationOfPhoenixInstrument(instrument);
                    instruments.TryAdd(businessLogicInstrument);
                    this.Log().Debug($"Instrument detected {businessLogicInstrument.Chip}. s/n {businessLogicInstrument.Serial} in medium session {mediumSessionid}");
                    break;
                case DetectedPartialInstrument partialInstrument:
                    var businessLogicPartialInstrument = converters.ConvertToBusinessLogicRepresentationOfPartialInstrument(partialInstrument);
                    this.Log().Debug($"Partial instrument detected {businessLogicPartialInstrument.Chip} with UpdateId {businessLogicPartialInstrument.UpgradeId} in medium session {mediumSessionid}");
                    break;
                case DetectedFusionJump3Instrument legacyInstrument:
                    {
                        var businessLogicLegacyInstrument = converters.ConvertToBusinessLogicRepresentationOfFusionJump3Instrument(legacyInstrument);
                        this.Log().Info("Legacy instrument detected " + businessLogicLegacyInstrument.Chip + " in medium session " + mediumSessionid);
                        break;
                    }
            }
        }

        public void DetectStateChanged(string sessionId, DetectionState detectState)
        {
            if (sessionId != mediumSessionid)
                return;
            switch (detectState)
            {
                // The completed or aborted detection ends the collection, so enumerating
                // Instruments stops.
                case DetectionState.Completed:
                // Any other state falls through the switch and leaves the task and the queue
                // unchanged.
                case DetectionState.Aborted:
                    tcs.TrySetResult(true);
                    instruments.CompleteAdding();
                    break;
            }
        }

        public void Dispose()
        {
            // Only the queue is disposed; DetectionTask keeps whatever state it has.
            instruments.Dispose();
        }
    }
}
