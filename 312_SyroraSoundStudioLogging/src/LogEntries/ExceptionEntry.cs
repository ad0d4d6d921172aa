/*
 * Wraps an exception with an optional message, category and custom properties through chained
 * constructors.
 */
namespace Syrora.SoundStudio.Logging.LogEntries
{
    using System;
    using System.Collections.Generic;

    public class ExceptionEntry : BaseLogEntryWithMessage
    {
        public ExceptionEntry(Exception exception)
        {
            this.Exception = exception;
        }

        public ExceptionEntry(Exception exception, string message)
            : this(exception)
        {
            this.Message = message;
        }

        public ExceptionEntry(Exception exception, string message, string category)
            : this(exception, message)
        {
            this.Category = category;
        }

        public ExceptionEntry(Exception exception, string message, string category, IEnumerable<KeyValuePair<string, object>> customProperties)
            : this(exception, message, category)
        {
            this.CopyCustomPropertiesFrom(customProperties);
        }

        /// <summary>
        /// No dictionary keys are added for this type. The exception and message reach NLog through
        /// the log event's Exception and message instead of its properties.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
