/*
 * Serializable exception that can carry an integer error code alongside its message. It also
 * offers the usual parameterless, message, inner-exception and deserialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    [Serializable]
    public class WrappedSmpDeviceException : Exception
    {
        public WrappedSmpDeviceException()
        {
        }

        public WrappedSmpDeviceException(string message)
            : base(message)
        {
        }

        public WrappedSmpDeviceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public WrappedSmpDeviceException(int errorCode, string message)
            : base(message)
        {
            // ErrorCode is set only by this constructor; every other constructor, the
            // deserializing one included, leaves it at 0.
            ErrorCode = errorCode;
        }

        protected WrappedSmpDeviceException(SerializationInfo serializationInfo,
                                            StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        public int ErrorCode { get; private set; }
    }
}
