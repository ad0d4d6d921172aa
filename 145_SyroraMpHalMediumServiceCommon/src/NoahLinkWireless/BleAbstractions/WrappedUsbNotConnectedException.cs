/*
 * Serializable exception for a USB connection that is not present, adding no state beyond
 * Exception. It has the usual parameterless, message, inner-exception and deserialization
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    [Serializable]
    public class WrappedUsbNotConnectedException : Exception
    {
        public WrappedUsbNotConnectedException()
        {
        }

        public WrappedUsbNotConnectedException(string message)
            : base(message)
        {
        }

        public WrappedUsbNotConnectedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WrappedUsbNotConnectedException(SerializationInfo serializationInfo,
                                                  StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
