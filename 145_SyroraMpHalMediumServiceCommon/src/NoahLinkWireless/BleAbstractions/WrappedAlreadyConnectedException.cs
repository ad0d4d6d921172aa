using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// This exception is thrown when STM device tries
    /// to connect another instrument without disconnecting
    /// the current one.
    /// </summary>
    [Serializable]
    public class WrappedAlreadyConnectedException : Exception
    {
        /// <summary>
        /// Serializable exception with the standard set of four constructors. The wording of the
        /// message is left entirely to the code that raises it.
        /// </summary>
        public WrappedAlreadyConnectedException()
        {
        }

        public WrappedAlreadyConnectedException(string message)
            : base(message)
        {
        }

        public WrappedAlreadyConnectedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WrappedAlreadyConnectedException(SerializationInfo serializationInfo,
                                                   StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
