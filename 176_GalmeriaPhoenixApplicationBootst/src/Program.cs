/*
 * Declares an Exception subclass with no added state, whose constructors pass their arguments
 * unchanged to the matching System.Exception constructors.
 */
using System;
using System.Windows;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// This exception is encapsulating Office initialization errors
    /// </summary>
    public class OfficeInitializationException : Exception
    {
        public OfficeInitializationException()
        {
        }

        public OfficeInitializationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The wrapped failure is kept as InnerException, so whoever catches this can still reach
        /// the original cause and its stack trace.
        /// </summary>
        public OfficeInitializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
