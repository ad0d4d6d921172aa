using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// AttMediumException is used to propagate GATT errors initiated by a GATT server to clients of IProgrammingMedium.
    /// </summary>
    [Serializable]
    public class AttMediumException : MediumException
    {
        /// <summary>
        /// Gets the status code of the GATT operation that caused this exception.
        /// </summary>
        public int StatusCode { get; }

        /// <summary>
        /// Gets a human readable error description from the underlying MP-HAL implementation.
        /// These error descriptions are not meant to be displayed directly to the end users.
        /// </summary>
        public string GattErrorDescription { get; }

        /// <summary>
        /// Gets the context of this error.
        /// </summary>
        public string Context { get; }

        /// <summary>
        /// This and the statusCode constructor chain to MediumException(): ErrorId.Undefined, not
        /// recoverable, and the message "No message defined".
        /// </summary>
        public AttMediumException()
        {
        }

        /// <summary>
        /// StatusCode is an int here, unlike the byte in AttResponse. Values outside 0-255 are kept
        /// as given.
        /// </summary>
        public AttMediumException(int statusCode)
        {
            this.StatusCode = statusCode;
        }

        public AttMediumException(ErrorId errorId, int statusCode, string gattErrorDescription, string context, bool recoverable, string errorMessage)
            : base(errorId, recoverable, errorMessage)
        {
            this.StatusCode = statusCode;
            this.GattErrorDescription = gattErrorDescription;
            this.Context = context;
        }

        public AttMediumException(string message)
            : base(message)
        {
        }

        public AttMediumException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// StatusCode, GattErrorDescription and Context are not restored here and stay 0 or null.
        /// </summary>
        protected AttMediumException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
