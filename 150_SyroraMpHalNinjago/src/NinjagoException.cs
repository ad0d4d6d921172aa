using System;

namespace Syrora.MpHal.Ninjago
{
    /// <summary>
    /// Exception raised by Ninjago, carrying an error identifier and whether the error is recoverable.
    /// </summary>
    public sealed class NinjagoException : Exception
    {
        /// <summary>
        /// Parameterless and message-only forms use ErrorId.Undefined and are marked not
        /// recoverable.
        /// </summary>
        public NinjagoException()
            : this(ErrorId.Undefined, false, "No message defined")
        {
        }

        public NinjagoException(string message, Exception innerException)
            : this(ErrorId.Undefined, false, message, innerException)
        {
        }

        public NinjagoException(string message)
            : this(ErrorId.Undefined, false, message)
        {
        }

        public NinjagoException(ErrorId errorId, bool recoverable, string message)
            : base(message)
        {
            CommunicationErrorId = errorId;
            Recoverable = recoverable;
        }

        public NinjagoException(ErrorId errorId, bool recoverable, string message, Exception innerException)
            : base(message, innerException)
        {
            CommunicationErrorId = errorId;
            Recoverable = recoverable;
        }

        /// <summary>
        /// Gets a value indicating whether the error is recoverable.
        /// </summary>
        public bool Recoverable { get; private set; }

        /// <summary>
        /// Gets the communication error identifier.
        /// </summary>
        public ErrorId CommunicationErrorId { get; private set; }

        /// <summary>
        /// The legacy error code the instrument answered with, when it answered with one.
        /// </summary>
        public LegacyErrorId LegacyError { get; init; }

        /// <summary>
        /// Gets the business error identifier that matches the communication error identifier.
        /// </summary>
        public string? BusinessErrorId => ErrorIdMapping.Instance().GetBusinessErrorId(CommunicationErrorId);
    }
}
