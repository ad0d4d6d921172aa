/*
 * An exception that carries an error id and a recoverable flag alongside its message. The three
 * shorter constructors chain to the two full ones and pass ErrorId.Undefined and false, so an
 * exception built through them reports itself as not recoverable.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.ChipService
{
    public class ChipServiceException : Exception
    {
        public ChipServiceException() : this(ErrorId.Undefined, false, "No message defined")
        {
        }

        public ChipServiceException(string message, Exception innerException)
            : this(ErrorId.Undefined, false, message, innerException)
        {
        }

        public ChipServiceException(string message) : this(ErrorId.Undefined, false, message)
        {
        }

        public ChipServiceException(ErrorId communicationErrorId, bool recoverable, string message)
            : base(message)
        {
            CommunicationErrorId = communicationErrorId;
            Recoverable = recoverable;
        }

        public ChipServiceException(ErrorId communicationErrorId, bool recoverable, string message, Exception innerException)
            : base(message, innerException)
        {
            CommunicationErrorId = communicationErrorId;
            Recoverable = recoverable;
        }

        /// <summary>
        /// The private setters fix both values once a constructor has run.
        /// </summary>
        public bool Recoverable { get; private set; }
        public ErrorId CommunicationErrorId { get; private set; }
    }
}
