using System;

namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Used to transfer any errors that may occur during detection.
    /// </summary>
    public sealed class DetectionException : Exception
    {
        /// <summary>
        /// Get business-level error Id as a three-character string. 
        /// </summary>
        public string BusinessErrorId => ErrorIdMapping.Instance().GetBusinessErrorId(CommunicationErrorId);

        /// <summary>
        /// Whether this is recoverable on a business level.
        /// </summary>
        public bool Recoverable { get; private set; }

        /// <summary>
        /// Get the HAL error Id.
        /// </summary>
        public ErrorId CommunicationErrorId { get; private set; }

        /// <inheritdoc />
        public DetectionException() : this(ErrorId.Undefined, false, "No message defined")
        {
        }

        /// <inheritdoc />
        public DetectionException(string message, Exception innerException) :
            this(ErrorId.Undefined, false, message, innerException)
        {
        }

        /// <inheritdoc />
        public DetectionException(string message) : this(ErrorId.Undefined, false, message)
        {
        }

        /// <inheritdoc />
        public DetectionException(ErrorId communicationErrorId, bool recoverable, string message) : base(message)
        {
            // Both ids are set only here and in the overload below; the other constructors chain
            // to these with Undefined and not recoverable.
            CommunicationErrorId = communicationErrorId;
            Recoverable = recoverable;
        }

        /// <inheritdoc />
        public DetectionException(ErrorId communicationErrorId, bool recoverable, string message, Exception innerException) : base(message, innerException)
        {
            CommunicationErrorId = communicationErrorId;
            Recoverable = recoverable;
        }
    }
}
