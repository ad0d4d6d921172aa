using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// This exception is thrown when there is a timeout in command communication
    /// to the CPD
    /// </summary>
    [Serializable]
    public class WrappedCPDTimeoutException : Exception
    {
        /// <summary>
        /// Serializable wrapper exception with the standard constructors, for command timeouts
        /// toward the programming device.
        /// </summary>
        public WrappedCPDTimeoutException()
        {
        }

        public WrappedCPDTimeoutException(string message)
            : base(message)
        {
        }

        public WrappedCPDTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WrappedCPDTimeoutException(SerializationInfo serializationInfo,
                                                   StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
