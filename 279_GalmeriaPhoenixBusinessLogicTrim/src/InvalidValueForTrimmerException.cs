using System;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// Represents an exception that occurs when a trimmer value is invalid.
    /// </summary>
    public class InvalidValueForTrimmerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidValueForTrimmerException"/> class.
        /// </summary>
        public InvalidValueForTrimmerException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidValueForTrimmerException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidValueForTrimmerException(string message) : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidValueForTrimmerException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public InvalidValueForTrimmerException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
