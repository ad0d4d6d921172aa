using System;
using System.Globalization;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Mapi
{
    /// <summary>
    /// The mapi exception class.
    /// </summary>
    public class MapiException : Exception
    {
        /// <summary>
        /// Constructor for MapiException. Default.
        /// </summary>
        public MapiException()
            : base()
        {
        }

        /// <summary>
        /// Constructor for MapiException. Create exception with message.
        /// </summary>
        /// <param name="message">The message.</param>
        public MapiException(string message)
            : base(message)
        {
            this.hasMessage = true;
        }

        /// <summary>
        /// Constructor for MapiException. Create exception with message and inner exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        public MapiException(string message, Exception exception)
            : base(message, exception)
        {
            this.hasMessage = true;
        }

        /// <summary>
        /// Constructor for MapiException. Create exception with mapi error
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        public MapiException(int errorCode)
        {
            // Only this constructor sets ErrorCode. The others leave it at 0.
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public int ErrorCode { get; }

        /// <summary>
        /// Whether the exception was created with a message.
        /// </summary>
        private readonly bool hasMessage;

        /// <summary>
        /// Gets the message text.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public override string Message
        {
            get
            {
                if (this.hasMessage)
                {
                    return base.Message;
                }

                try
                {
                    // Casting does not check the value. A number without an enum member formats as
                    // its digits, so the key then ends in the plain number.
                    MapiErrorCode code = (MapiErrorCode)this.ErrorCode;
                    string resourceKey = string.Format(CultureInfo.CurrentCulture, "String.Mapi.ErrorCode.{0}", code);
                    string message = resourceKey.GetString();

                    // A lookup result equal to the key wrapped in question marks counts as a
                    // missing translation, and the generic text with the raw number is used
                    // instead.
                    if (string.Format(CultureInfo.CurrentCulture, "?{0}?", resourceKey) == message)
                    {
                        message = string.Format(CultureInfo.CurrentCulture, "MAPI error number {0} occured", this.ErrorCode);
                    }

                    return message;
                }
                catch (Exception exception)
                {
                    this.Logger<MapiException>().Error(exception.Message, exception);
                    // The failure is logged and then rethrown, so reading Message can throw.
                    throw;
                }
            }
        }
    }
}
