/*
 * Declares an OasDataProviderException subclass, so any handler that catches that base type also
 * catches this one.
 */
namespace Galmeria.Office.DataProvider
{
    using System;
    using Galmeria.Office.DataProvider;

    public class SaveInstrumentLoggingException : OasDataProviderException
    {
        public SaveInstrumentLoggingException()
        {
        }

        public SaveInstrumentLoggingException(string message) : base(message)
        {
        }

        /// <summary>
        /// Hands both arguments to the base constructor, so the causing exception stays available
        /// as InnerException.
        /// </summary>
        public SaveInstrumentLoggingException(
            string message,
            Exception innerException) :
            base(message, innerException)
        {
        }

    }
}
