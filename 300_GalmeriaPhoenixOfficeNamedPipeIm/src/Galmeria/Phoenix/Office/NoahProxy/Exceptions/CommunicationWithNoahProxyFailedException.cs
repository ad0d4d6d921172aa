/*
 * Signals a failed exchange with the proxy, such as an unexpected message or a failed disconnect;
 * because it derives from AggregateException, handlers that catch AggregateException also catch
 * it.
 */
using System;

namespace Galmeria.Phoenix.Office.NoahProxy.Exceptions
{
    public class CommunicationWithNoahProxyFailedException : AggregateException
    {
        public CommunicationWithNoahProxyFailedException(string message)
                : base(message)
        {
        }

        public CommunicationWithNoahProxyFailedException(string message, Exception innerException)
                : base(message, innerException)
        {
        }

        public CommunicationWithNoahProxyFailedException()
        {
        }
    }
}
