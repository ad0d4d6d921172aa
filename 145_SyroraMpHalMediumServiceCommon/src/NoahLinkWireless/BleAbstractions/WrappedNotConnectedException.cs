using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// The exception that is thrown when communication
    /// with the device fails.
    /// </summary>
    [Serializable]
    public class WrappedNotConnectedException : Exception
    {
	    ///<summary>
	    ///Initializes a new instance of the <see cref="WrappedNotConnectedException" /> class.
	    ///</summary>
        public WrappedNotConnectedException(string message)
            : base(message)
        {
        }

        ///<summary>
        ///Initializes a new instance of the <see cref="WrappedNotConnectedException" /> class.
        ///</summary>
        public WrappedNotConnectedException(string message, Exception innerException) : base(message, innerException)
        {
        }
        ///<summary>Initializes a new instance of the <see cref="WrappedNotConnectedException" /> class.</summary>
        public WrappedNotConnectedException()
        {
        }

        ///<summary>Initializes a new instance of the <see cref="WrappedNotConnectedException" /> class.</summary>
        ///<param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        ///<param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected WrappedNotConnectedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
