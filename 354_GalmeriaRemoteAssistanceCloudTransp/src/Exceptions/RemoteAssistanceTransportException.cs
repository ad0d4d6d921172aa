namespace Galmeria.RemoteAssistance.CloudTransportInterface.Exceptions
{
    using System;

    /// <summary>Raised by a transport when a channel operation on a session fails.</summary>
    public class RemoteAssistanceTransportException : Exception
    {
        public RemoteAssistanceTransportException(string message)
            : base(message)
        {
        }

        public RemoteAssistanceTransportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
