/*
 * Defines two exception types that each carry a cause value with the message; their internal
 * constructors let only this assembly raise them.
 */
using System;

namespace Galmeria.Nebula.Programmer
{
    public class ALRETRAException : Exception
    {
        internal ALRETRAException(ExceptionCause cause, string message) : base(message) { Cause = cause; }
        /// <summary>
        /// Without arguments, the cause falls back to Unspecified and the message is the base
        /// Exception default.
        /// </summary>
        internal ALRETRAException() { Cause = ExceptionCause.Unspecified; }
        public ExceptionCause Cause { get; private set; }
    }

    /// <summary>
    /// Derives from Exception, not ALRETRAException, so catching ALRETRAException never catches link
    /// failures.
    /// </summary>
    public class ALRETRALinkException : Exception
    {
        internal ALRETRALinkException(LinkExceptionCause cause, string message) : base(message) { Cause = cause; }
        internal ALRETRALinkException() { Cause = LinkExceptionCause.Unspecified; }
        public LinkExceptionCause Cause { get; private set; }
    }
}
