/*
 * Serializable exception raised for failures connecting to a programming device, with the four
 * usual exception constructors. The protected constructor rebuilds an instance from serialized
 * data, and the class adds no state beyond Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// The exception that is thrown when the connecting
    /// to a Programming Device fails.
    /// </summary>
    [Serializable]
    public class WrappedCPDException : Exception
    {
        public WrappedCPDException()
        {
        }

        public WrappedCPDException(string message)
            : base(message)
        {
        }

        public WrappedCPDException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WrappedCPDException(SerializationInfo serializationInfo,
                                                   StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
