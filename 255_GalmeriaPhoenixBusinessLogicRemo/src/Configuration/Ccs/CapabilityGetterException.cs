using System;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Ccs
{
    /// <summary>
    /// Exception that gets thrown when the capability getter can not get the result in question.
    /// </summary>
    public class CapabilityGetterException : System.Exception
    {
        public CapabilityGetterException()
        {
        }

        public CapabilityGetterException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException, so callers can see why the capability
        /// lookup failed.
        /// </summary>
        public CapabilityGetterException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
