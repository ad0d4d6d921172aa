// using Syrora.MpHal.HardwareAbstractionInterfaces.Services;
using Syrora.MpHal.HIConnectionManager;
// using Syrora.MpHal.WorkflowProcessorInterface;

// using Galmeria.Phoenix.BusinessLogic.StateMachines.UsingDetection;
using DetectionState = Galmeria.Phoenix.BusinessLogic.HIConnection.DetectionState;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Contains extension methods to apply the DetectionCallbacksWrapper.
    /// </summary>
    internal static class DetectionCallbacksExtensions
    {
        /// <summary>
        /// Applies the <see cref="DetectionCallbacksWrapper"/> to the provided <see cref="IDetectionCallbacks"/>.
        /// </summary>
        /// <param name="detectionCallbacks">The <see cref="IDetectionCallbacks"/> to pass it through.</param>
        /// <returns>The <see cref="DetectionCallbacksWrapper"/> paired with the provided <see cref="IDetectionCallbacks"/>.</returns>
        internal static DetectionCallbacksWrapper ApplyHalWrapping(this IDetectionCallbacks detectionCallbacks)
        {
            // A new wrapper is created on every call. No session is set until SubscribeToEvents
            // runs.
            return new DetectionCallbacksWrapper(detectionCallbacks);
        }

    }

    /// <summary>
    /// Wraps known <see cref="IDetectionCallbacks"/>.
    /// </summary>
    internal class DetectionCallbacksWrapper : IDetectionCallbacks
    {
        /// <summary>
        /// The contained <see cref="IDetectionCallbacks"/>.
        /// </summary>
        private readonly IDetectionCallbacks detectionCallbacks;

        /// <summary>
        /// The session id used to determine if callbacks are for the correct state.
        /// </summary>
        private string sessionId;

        /// <summary>
        /// Initializes a new instance of the <see cref="DetectionCallbacksWrapper"/>.
        /// </summary>
        /// <param name="detectionCallbacks">A <see cref="IDetectionCallbacks"/> that is safe to access.</param>
        public DetectionCallbacksWrapper(IDetectionCallbacks detectionCallbacks)
        {
            this.detectionCallbacks = detectionCallbacks;
        }

        /// <summary>
        /// Dummy implementation to know if detection has an error.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="errorId">The error id.</param>
        /// <param name="infoMessage">The info message.</param>
        public void DetectError(string sessionId, string errorId, string infoMessage)
        {
            // This does nothing itself. Errors reach the wrapped callbacks only through the event
            // handlers below.
            return;
        }

        /// <summary>
        /// Dummy implementation to know if detection has state has changed.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="detectState">The detect state.</param>
        public void DetectStateChanged(string sessionId, DetectionState detectState)
        {
            // This does nothing itself. State changes are forwarded by OnDetectStateChanged.
            return;
        }

        /// <summary>
        /// Dummy implementation to know if detection has detected a instrument.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="instrument">The instrument</param>
        public void InstrumentDetected(string sessionId, HalDataTypes.DetectedInstrumentBase instrument)
        {
            // This does nothing itself. Detected instruments are forwarded by
            // OnInstrumentDetected.
            return;
        }

        /// <summary>
        /// Subscribes to underlying HAL events.
        /// </summary>
        /// <param name="hiConnectionManager">The HIConnectionManager.</param>
        /// <param name="sessionId">The session id to listen for.</param>
        public void SubscribeToEvents(global::Syrora.MpHal.HIConnectionManager.IHIConnectionManager hiConnectionManager, string sessionId)
        {
            // Sets the sessionId to be used for filtering
            this.sessionId = sessionId;

            // Subscribes to relevant events
            hiConnectionManager.DetectError += this.OnDetectError;
            // Calling this twice attaches every handler twice, so each event would be forwarded
            // twice. The session id is overwritten by the last call.
            hiConnectionManager.DetectStateChanged += this.OnDetectStateChanged;
            hiConnectionManager.InstrumentDetected += this.OnInstrumentDetected;
            hiConnectionManager.CommunicationError += this.OnCommunicationError;
        }

        /// <summary>
        /// Un-subscribes to underlying HAL events.
        /// </summary>
        /// <param name="hiConnectionManager">The HIConnectionManager.</param>
        public void UnsubscribeFromEvents(global::Syrora.MpHal.HIConnectionManager.IHIConnectionManager hiConnectionManager)
        {
            // Un-subscribes to the relevant events.
            hiConnectionManager.DetectError -= this.OnDetectError;
            // Removing a handler that was never attached has no effect, so calling this without
            // subscribing is harmless.
            hiConnectionManager.DetectStateChanged -= this.OnDetectStateChanged;
            hiConnectionManager.InstrumentDetected -= this.OnInstrumentDetected;
            hiConnectionManager.CommunicationError -= this.OnCommunicationError;
        }

        /// <summary>
        /// Handles <see cref="IHIConnectionManager.DetectError"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="InstrumentDetectErrorEventArgs"/> instance containing the event data.</param>
        private void OnDetectError(object sender, InstrumentDetectErrorEventArgs e)
        {
            // Session ids are compared as ordinal strings. Events for any other session are
            // dropped.
            if (this.sessionId == e.SessionId)
            {
                detectionCallbacks.DetectError(e.SessionId, e.ErrorId, e.InfoMessage);
            }
        }

        /// <summary>
        /// Handles <see cref="IHIConnectionManager.DetectStateChanged"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DetectStateChangedEventArgs"/> instance containing the event data.</param>
        private void OnDetectStateChanged(object sender, DetectStateChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // The converted state is unwrapped with .Value, so a state with no Phoenix
                // equivalent throws here inside the event raise.
                this.detectionCallbacks.DetectStateChanged(e.SessionId, e.DetectState.ToPhoenixType().Value);
            }
        }

        /// <summary>
        /// Handles <see cref="IHIConnectionManager.InstrumentDetected"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="InstrumentDetectedEventArgs"/> instance containing the event data.</param>
        private void OnInstrumentDetected(object sender, InstrumentDetectedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // Each case calls the ToPhoenixType overload for that concrete type, and the first
                // matching case wins. A null instrument falls through to default and is forwarded
                // as null.
                switch (e.Instrument)
                {
                    case DetectedInstrument hi:
                        detectionCallbacks.InstrumentDetected(e.SessionId, hi?.ToPhoenixType());
                        break;
                    case DetectedPartialInstrument hi:
                        detectionCallbacks.InstrumentDetected(e.SessionId, hi?.ToPhoenixType());
                        break;
                    case DetectedFusionJump3Instrument hi:
                        detectionCallbacks.InstrumentDetected(e.SessionId, hi?.ToPhoenixType());
                        break;
                    default:
                        this.detectionCallbacks.InstrumentDetected(e.SessionId, e.Instrument?.ToPhoenixType());
                        break;
                }
            }
        }

        /// <summary>
        /// Handles <see cref="IHIConnectionManager.CommunicationError"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CommunicationErrorEventArgs"/> instance containing the event data.</param>
        private void OnCommunicationError(object sender, CommunicationErrorEventArgs e)
        {
            // Only handle the event for HI sessions
            if (this.sessionId == e.SessionId && string.IsNullOrEmpty(e.Port))
            {
                // The error is reported through DetectError, so the callbacks cannot tell a
                // communication error from a detection error.
                this.detectionCallbacks.DetectError(e.SessionId, e.ErrorId, e.InfoMessage);
            }
        }
    }
}
