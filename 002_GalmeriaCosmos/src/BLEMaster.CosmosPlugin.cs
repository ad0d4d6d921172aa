/*
 * Declares a serializable exception whose constructors are internal, so only this assembly can
 * create it while any caller can catch it.
 */
using System;
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    [Serializable]
    public class LeyLineProxyDeviceException : Exception
    {
        internal LeyLineProxyDeviceException() : base()
        {

        }

        internal LeyLineProxyDeviceException(string message) : base(message)
        {

        }

        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        internal LeyLineProxyDeviceException(string message, Exception inner) : base(message, inner)
        {

        }
    }
}
