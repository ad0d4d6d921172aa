using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// The exception that is thrown when the connecting
    /// to an instrument fails.
    /// </summary>
    [Serializable]
    public class WrappedConnectException : Exception
    {
	    /// <summary>
	    /// Initializes a new instance of the <see cref="WrappedConnectException"/> class.
	    /// </summary>
        public WrappedConnectException(string message)
            : base(message)
        {
        }

	    /// <summary>
	    /// Initializes a new instance of the <see cref="WrappedConnectException"/> class.
	    /// </summary>
        public WrappedConnectException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

	    /// <summary>
	    /// Initializes a new instance of the <see cref="WrappedConnectException"/> class.
	    /// </summary>
        public WrappedConnectException()
        {
        }

	    /// <summary>
	    /// Initializes a new instance of the <see cref="WrappedConnectException"/> class.
	    /// </summary>
        protected WrappedConnectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
