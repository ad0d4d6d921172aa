using System;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    /// <summary>
    /// Exception for external errors in the state machine engine.
    /// </summary>
    public class StateMachineEngineExternalException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StateMachineEngineExternalException"/> class.
        /// </summary>
        public StateMachineEngineExternalException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateMachineEngineExternalException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public StateMachineEngineExternalException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateMachineEngineExternalException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public StateMachineEngineExternalException(string message, Exception innerException) : base(message, innerException) { }
    }
}
