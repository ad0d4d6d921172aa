/*
 * Sits between the hardware layer and another IMediumDetectionCallbacks. Each event is logged at
 * info level when a logger is present. Status changes and detected mediums are put on the action
 * queue under the detection session ID instead of being passed on directly, and errors are only
 * logged, marked as ignored, and never forwarded.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System;
    using System.Runtime.CompilerServices;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.BusinessLogic.MediumDetection;

    /// <summary>
    /// Implements IMediumDetectionCallbacks and queues actions to be passed on to another IMediumDetectionCallbacks.
    /// </summary>
    internal class QueuingMediumDetectionCallbacks : IMediumDetectionCallbacks, ILoggable
    {
        private readonly IActionQueue actionQueue;
        /// <summary>
        /// This is the inner callback target; it is called only from the actions queued below.
        /// </summary>
        private readonly IMediumDetectionCallbacks callbacks;

        public ILogging? Logging { get; private set; }

        public QueuingMediumDetectionCallbacks(IActionQueue actionQueue, IMediumDetectionCallbacks callbacks, ILogging? logger)
        {
            Logging = logger;
            this.actionQueue = actionQueue;
            this.callbacks = callbacks;
        }

        public void DetectError(string mediumDetectionSessionId, string errorId, string message)
        {
            if (this.Logging is not null)
            {
                string logMessage = FormattableString.Invariant(FormattableStringFactory.Create(
                    "[IGNORED] HAL callback: " +
                    "event->IMediumDetectionCallbacks.{0}, " +
                    "mediumDetectionSessionId->{1}, " +
                    "error->{2}, " +
                    "message->{3}",
                    nameof(DetectError),
                    mediumDetectionSessionId,
                    errorId,
                    message));
                this.Logging.Info(logMessage);
            }
        }

        public void DetectStatusChanged(string mediumDetectionSessionId, MediumDetectStatus status)
        {
            // NoConnection statuses are dropped completely: they are neither logged nor queued.
            if (status != MediumDetectStatus.NoConnection)
            {
                if (this.Logging is not null)
                {
                    string logMessage = FormattableString.Invariant(FormattableStringFactory.Create(
                        "HAL callback: " +
                        "event->IMediumDetectionCallbacks.{0}, " +
                        "mediumDetectionSessionId->{1}, " +
                        "status->{2}",
                        nameof(DetectStatusChanged),
                        mediumDetectionSessionId,
                        status));
                    this.Logging.Info(logMessage);
                }

                // The lambda captures the session ID and status. The inner DetectStatusChanged
                // runs only when the action queue runs it, and the event name labels the queued
                // action.
                this.actionQueue.QueueAction(mediumDetectionSessionId, () => this.callbacks.DetectStatusChanged(mediumDetectionSessionId, status), nameof(DetectStatusChanged));
            }
        }

        public void MediumDetected(string mediumDetectionSessionId, ProgrammingMedium programmingMedium)
        {
            if (this.Logging is not null)
            {
                // The medium appears in the log through its ToString form.
                string logMessage = FormattableString.Invariant(FormattableStringFactory.Create(
                    "HAL callback: " +
                    "event->IMediumDetectionCallbacks.{0}, " +
                    "mediumDetectionSessionId->{1}, " +
                    "programmingMedium->{2}",
                    nameof(MediumDetected),
                    mediumDetectionSessionId,
                    programmingMedium));
                this.Logging.Info(logMessage);
            }

            this.actionQueue.QueueAction(mediumDetectionSessionId, () => this.callbacks.MediumDetected(mediumDetectionSessionId, programmingMedium), nameof(MediumDetected));
        }
    }
}
