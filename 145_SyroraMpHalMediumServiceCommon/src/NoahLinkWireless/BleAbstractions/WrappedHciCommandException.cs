/*
 * Serializable exception for a failed HCI command, with the four usual exception constructors; it
 * adds no state beyond Exception. StopScanning in the medium controller catches it and rethrows it
 * as a MediumException.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// This exception is thrown when a HCI command
    /// sent to a device fails.
    /// </summary>
    [Serializable]
    public class WrappedHciCommandException : Exception
    {
        public WrappedHciCommandException()
        {
        }

        public WrappedHciCommandException(string message)
            : base(message)
        {
        }

        public WrappedHciCommandException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WrappedHciCommandException(SerializationInfo serializationInfo,
                                             StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
