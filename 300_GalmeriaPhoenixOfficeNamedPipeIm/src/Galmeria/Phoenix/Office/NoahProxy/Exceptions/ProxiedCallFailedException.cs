/*
 * Plain exception type for a failed proxied call, offering message, message-plus-inner and
 * parameterless constructors.
 */
using System;

namespace Galmeria.Phoenix.Office.NoahProxy.Exceptions
{
    public class ProxiedCallFailedException : Exception
    {
        public ProxiedCallFailedException(string message) 
            : base(message)
        {
        }

        public ProxiedCallFailedException(string message, Exception innerException)
                : base(message, innerException)
        {
        }

        public ProxiedCallFailedException()
        {
        }
    }
}
