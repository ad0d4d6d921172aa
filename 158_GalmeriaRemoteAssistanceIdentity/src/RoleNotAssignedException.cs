/*
 * Defines a second exception type whose constructors pass the message and inner exception
 * unchanged to the base Exception.
 */
using System;

namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    public class RoleNotAssignedException : Exception
    {
        public RoleNotAssignedException()
        {
        }

        public RoleNotAssignedException(string message) : base(message)
        {
        }

        public RoleNotAssignedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
