/*
 * Defines a separate exception type that adds no members of its own, so callers can catch it apart
 * from other exceptions.
 */
using System;

namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    public class AccessTokenMissingException : Exception
    {
        public AccessTokenMissingException()
        {
        }

        public AccessTokenMissingException(string message) : base(message)
        {
        }

        public AccessTokenMissingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
