using System;
using System.Threading.Tasks.Dataflow;
using Syrora.MpHal.InSituAudiometryManager;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.InSituAudiometryManager
{
    /// <summary>
    /// Decouples status reporting from the state machine: events are queued and raised one at a
    /// time on a dataflow worker, so the controller never waits on or fails because of a listener.
    /// </summary>
    public class InSituEventCallbackHandler : IInSituEventCallbackHandler
    {
        /// <summary>
        /// Handles the InSituStatusChanged event.
        /// </summary>
        public event EventHandler<InSituStatusChangedEventArgs> InSituStatusChanged;

        private readonly ActionBlock<(MeasurementStatus, LoggingScope, string, string)> externalEventQueue;
        private readonly ILogger logger;

        /// <summary>
        /// Constructor for the EventCallbackHandler class.
        /// </summary>
        /// <param name="logger">The logger</param> 
        public InSituEventCallbackHandler(ILogger logger)
        {
            this.logger = logger;

            // Default options give one consumer at a time, so listeners see events in posting
            // order.
            externalEventQueue =
                new ActionBlock<(MeasurementStatus, LoggingScope, string, string)>(RaiseStatusChange);
        }

        /// <summary>
        /// Sends the state that the in-situ audiometry is changed to.
        /// </summary>
        /// <param name="measurementStatus">The current state of the measurement</param>
        /// <param name="sessionId">The session id.</param>
        /// <param name="port">The port.</param>
        public void RaiseStatusChange(MeasurementStatus measurementStatus, string sessionId, string port)
        {
            // The caller's logging scope is captured now, because the handler runs later on
            // another thread where the ambient scope would be gone.
            externalEventQueue.Post((measurementStatus, logger?.GetScope(), sessionId, port));
        }

        private void RaiseStatusChange((MeasurementStatus, LoggingScope, string, string) input)
        {
            (MeasurementStatus measurementStatus, LoggingScope loggingScope, string sessionId, string port) = input;
            // The captured scope is restored so log entries from listeners correlate with the
            // operation that raised the event.
            using (logger?.SetScopedContext(loggingScope))
            {
                try
                {
                    InSituStatusChanged?.Invoke(this, new InSituStatusChangedEventArgs(sessionId, port, measurementStatus));
                }
                catch (Exception ex)
                {
                    // Swallowing listener exceptions keeps the action block alive; an unhandled
                    // exception would fault it and drop every later event.
                    logger?.Error("An error occurred when raising the callbacks inside InSituController.", ex);
                }
            }
        }
    }
}
