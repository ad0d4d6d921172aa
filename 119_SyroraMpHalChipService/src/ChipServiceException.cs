using System;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Unrecoverable fault occured in the ChipService.
    /// </summary>
    public sealed class ChipServiceException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipServiceException"/> class.
        /// </summary>
        public ChipServiceException() : this(ErrorId.Undefined, false, "No message defined") { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipServiceException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ChipServiceException(string message, Exception innerException) : this(ErrorId.Undefined, false, message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipServiceException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ChipServiceException(string message) : this(ErrorId.Undefined, false, message) { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ChipServiceException"/> class.
        /// </summary>
        /// <param name="communicationErrorId">The error id.</param>
        /// <param name="recoverable">True if the error is recoverable. Indicates that the retried action might work. False if the exception is unrecoverable.</param>
        /// <param name="message">The message.</param>
        public ChipServiceException(ErrorId communicationErrorId, bool recoverable, string message) : base(message)
        {
            // Error id and recoverability are fixed once here. The constructors without them use
            // ErrorId.Undefined and non-recoverable. BusinessErrorId looks the stored id up in
            // ErrorIdMapping on every read and throws ArgumentException when the resource has no
            // entry for it.
            CommunicationErrorId = communicationErrorId;
            Recoverable = recoverable;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipServiceException"/> class.
        /// </summary>
        /// <param name="communicationErrorId">The error id.</param>
        /// <param name="recoverable">True if the error is recoverable. Indicates that the retried action might work. False if the exception is unrecoverable.</param>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ChipServiceException(ErrorId communicationErrorId, bool recoverable, string message, Exception innerException) : base(message, innerException)
        {
            // Same as the three-argument constructor, with the inner exception kept as the cause.
            CommunicationErrorId = communicationErrorId;
            Recoverable = recoverable;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True if the error is recoverable. Indicates that the retried action might work. False if the exception is unrecoverable.
        /// </summary>
        public bool Recoverable { get; private set; }

        /// <summary>
        /// Gets the error id.
        /// </summary>
        public ErrorId CommunicationErrorId { get; private set; }

        /// <summary>
        /// Gets the business error id which may be tracked in an external system. Or none if there is no relevant id.
        /// </summary>
        public string BusinessErrorId => ErrorIdMapping.Instance().GetBusinessErrorId(CommunicationErrorId);

        #endregion
    }
}
