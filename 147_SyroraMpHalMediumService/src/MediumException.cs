/*
 * Base exception for medium errors, carrying an ErrorId and a recoverable flag and exposing a
 * business error id derived from that ErrorId. Constructors without an ErrorId chain to the main
 * ones with ErrorId.Undefined and recoverable set to false; the parameterless one also supplies
 * the message "No message defined".
 */
namespace Syrora.MpHal.MediumService
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class MediumException : Exception
    {
        public MediumException()
           : this(ErrorId.Undefined, false, "No message defined")
        {
        }

        public MediumException(string message, Exception innerException)
            : this(ErrorId.Undefined, false, message, innerException)
        {
        }

        public MediumException(string message)
            : this(ErrorId.Undefined, false, message)
        {
        }

        protected MediumException(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {
        }

        public MediumException(ErrorId communicationErrorId, bool recoverable, string message)
            : base(message)
        {
            this.CommunicationErrorId = communicationErrorId;
            this.Recoverable = recoverable;
        }

        public MediumException(ErrorId communicationErrorId, bool recoverable, string message, Exception innerException)
            : base(message, innerException)
        {
            this.CommunicationErrorId = communicationErrorId;
            this.Recoverable = recoverable;
        }

        public bool Recoverable { get; private set; }

        public ErrorId CommunicationErrorId { get; private set; }

        /// <summary>
        /// Looked up on every read through ErrorIdMapping, so reading it can throw:
        /// ArgumentException when the id has no entry, or whatever loading the XML resource throws
        /// on first use.
        /// </summary>
        public string BusinessErrorId
        {
            get { return ErrorIdMapping.Instance().GetBusinessErrorId(this.CommunicationErrorId); }
        }
    }
}
