/*
 * Turns detection callbacks into .NET events for subscribers. Each callback method builds its
 * event arguments and invokes its event inside a delegate handed to the external callback wrapper,
 * keyed by session id, so the wrapper decides when the subscribers run. ProcessOutgoingCallbacks
 * hands the same session id back to the wrapper and returns the wrapper's task.
 */
using System;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;

namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Map from IDetectionEventCallbackHandler to the appropriate EventHandler.
    /// </summary>
    public class DetectionEventCallbackHandler : IDetectionEventCallbackHandler
    {
        /// <summary>
        /// The constructor does not check this for null, so a null wrapper only fails when the
        /// first callback or ProcessOutgoingCallbacks is called.
        /// </summary>
        private readonly IExternalCallbackWrapper externalCallbackWrapper;

        /// <summary>
        /// The InstrumentDetected event handler.
        /// </summary>
        public event EventHandler<InstrumentDetectedEventArgs> InstrumentDetectedEvent;

        /// <summary>
        /// The DetectError event handler.
        /// </summary>
        public event EventHandler<InstrumentDetectErrorEventArgs> DetectErrorEvent;

        /// <summary>
        /// The DetectStateChanged event handler.
        /// </summary>
        public event EventHandler<DetectStateChangedEventArgs> DetectStateChangedEvent;

        /// <summary>
        /// Create a new DetectionEventCallbackHandler.
        /// </summary>
        /// <param name="externalCallbackWrapper">Wrapper to be use when outgoing callbacks are invoked.</param>
        public DetectionEventCallbackHandler(IExternalCallbackWrapper externalCallbackWrapper)
        {
            this.externalCallbackWrapper = externalCallbackWrapper;
        }

        /// <inheritdoc />
        public void DetectError(string sessionId, string errorId, string infoMessage)
        {
            // The event arguments are built inside the delegate, so nothing is allocated until the
            // wrapper runs it. Every detection callback passes null as the third argument.
            externalCallbackWrapper.RaiseCallbacks(sessionId, () =>
            {
                var detectEventArgs = new InstrumentDetectErrorEventArgs(sessionId, errorId, infoMessage);
                // With no subscriber the event is null and the delegate does nothing.
                DetectErrorEvent?.Invoke(this, detectEventArgs);
            }, null);
        }

        /// <inheritdoc />
        public void DetectStateChanged(string sessionId, DetectionState status)
        {
            externalCallbackWrapper.RaiseCallbacks(sessionId, () =>
            {
                var detectStateArgs = new DetectStateChangedEventArgs(sessionId, status);
                DetectStateChangedEvent?.Invoke(this, detectStateArgs);
            }, null);
        }

        /// <inheritdoc />
        public void InstrumentDetected(string sessionId, DetectedInstrumentBase instrument)
        {
            externalCallbackWrapper.RaiseCallbacks(sessionId, () =>
            {
                var instrumentEventArgs = new InstrumentDetectedEventArgs(sessionId, instrument);
                InstrumentDetectedEvent?.Invoke(this, instrumentEventArgs);
            }, null);
        }

        /// <inheritdoc />
        public System.Threading.Tasks.Task ProcessOutgoingCallbacks(string sessionId)
        {
            // Uses the same session id key as the RaiseCallbacks calls above.
            return externalCallbackWrapper.ProcessOutgoingCallbacks(sessionId);
        }
    }
}
