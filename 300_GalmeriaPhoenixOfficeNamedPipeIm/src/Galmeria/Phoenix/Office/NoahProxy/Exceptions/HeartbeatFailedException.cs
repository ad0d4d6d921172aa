/*
 * Returned as a faulted task by the server's call helpers once a heartbeat has failed, so later
 * calls fail at once without touching the pipe.
 */
using System;

namespace Galmeria.Phoenix.Office.NoahProxy.Exceptions
{
    public class HeartbeatFailedException : Exception
    {
        public HeartbeatFailedException(string message)
                : base(message)
        {
        }

        public HeartbeatFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public HeartbeatFailedException()
        {
        }
    }
}
