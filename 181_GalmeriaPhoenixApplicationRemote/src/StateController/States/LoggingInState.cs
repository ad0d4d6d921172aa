using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class represents the logging in state.
    /// </summary>
    public sealed class LoggingInState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingInState"/> class.
        /// </summary>
        /// <param name="requestId">
        /// The request id.
        /// </param>
        public LoggingInState(Guid requestId)
        {
            // The request id ties the log-on result event to this attempt.
            this.RequestId = requestId;
        }

        /// <summary>
        /// Gets the request id.
        /// </summary>
        public Guid RequestId { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            // The request id is printed so log-on attempts can be matched in logs.
            return $"{nameof(LoggingInState)}: [{nameof(this.RequestId)}: {this.RequestId}]";
        }
    }
}
