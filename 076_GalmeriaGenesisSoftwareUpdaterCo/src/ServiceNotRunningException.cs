/*
 * Defines a serializable error type for a service that is not running, adding only the standard
 * exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    [Serializable]
    public class ServiceNotRunningException : SoftwareUpdaterException
    {
        public ServiceNotRunningException() : base()
        {
        }

        public ServiceNotRunningException(string message) : base(message)
        {
        }

        public ServiceNotRunningException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization is left entirely to the base class, since this type stores nothing of
        /// its own.
        /// </summary>
        protected ServiceNotRunningException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
