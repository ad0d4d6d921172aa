/*
 * Serializable exception with no state of its own beyond Exception, so catch blocks tell this case
 * apart by type alone. It offers the four usual constructors, including the protected one used for
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    [Serializable]
    public class WrappedNoNoahLINKWirelessFoundException : Exception
    {
        public WrappedNoNoahLINKWirelessFoundException()
        {
        }

        public WrappedNoNoahLINKWirelessFoundException(string message)
            : base(message)
        {
        }

        public WrappedNoNoahLINKWirelessFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WrappedNoNoahLINKWirelessFoundException(SerializationInfo serializationInfo,
                                                          StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
