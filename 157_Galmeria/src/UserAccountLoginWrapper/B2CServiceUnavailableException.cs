using System;

namespace Galmeria.UserAccountLoginWrapper
{
    /// <summary>
    /// Signals that the B2C service could not be reached. It derives directly from Exception and
    /// adds no members, so a handler can tell it apart only by type, and any detail such as a
    /// status code must travel in Message or InnerException. ExternalProviderException is a
    /// sibling, not a base or subclass, so catching one of them never catches the other.
    /// </summary>
    public class B2CServiceUnavailableException : Exception
    {
        /// <summary>
        /// Creates a new <see cref="B2CServiceUnavailableException"/> with its properties set to
        /// default values.
        /// </summary>
        public B2CServiceUnavailableException()
        {
        }

        /// <summary>
        /// Creates a new <see cref="B2CServiceUnavailableException"/> which uses the value of
        /// <paramref name="message" /> as the value of its <see cref="Exception.Message"/>
        /// property and sets the remainder of its properties to default values.
        /// </summary>
        /// <param name="message">
        /// The message to use as the value of the
        /// <see cref="Exception.Message"/> property of the new <see cref="B2CServiceUnavailableException"/>.
        /// </param>
        public B2CServiceUnavailableException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates a new <see cref="B2CServiceUnavailableException"/> which uses the value of
        /// <paramref name="message" /> as the value of its <see cref="Exception.Message"/>
        /// property, sets its <see cref="Exception.InnerException"/> property to the value of
        /// <paramref name="innerException"/> and sets the remainder of its properties to default values.
        /// </summary>
        /// <param name="message">
        /// The message to use as the value of the
        /// <see cref="Exception.Message"/> property of the new <see cref="B2CServiceUnavailableException"/>.
        /// </param>
        /// <param name="innerException">
        /// The value to use as the value of the <see cref="Exception.InnerException"/>
        /// property of the new <see cref="B2CServiceUnavailableException"/>.
        /// </param>
        /// <remarks>
        /// If <paramref name="innerException"/> is not null then the current <see cref="B2CServiceUnavailableException"/>
        /// was raised in a catch block handling that exception.
        /// </remarks>
        public B2CServiceUnavailableException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
