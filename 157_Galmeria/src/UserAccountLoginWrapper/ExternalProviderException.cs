using System;

namespace Galmeria.UserAccountLoginWrapper
{
    /// <summary>
    /// Signals a failure in an outside sign-in provider. Like B2CServiceUnavailableException, it
    /// derives straight from Exception and carries nothing beyond Message and InnerException, so
    /// the provider's own error is kept only if it is passed as the inner exception. The
    /// parameterless constructor leaves InnerException null and Message at the default text
    /// supplied by Exception.
    /// </summary>
    public class ExternalProviderException : Exception
    {
        /// <summary>
        /// Creates a new <see cref="ExternalProviderException"/> with its properties set to
        /// default values.
        /// </summary>
        public ExternalProviderException()
        {
        }

        /// <summary>
        /// Creates a new <see cref="ExternalProviderException"/> which uses the value of
        /// <paramref name="message" /> as the value of its <see cref="Exception.Message"/>
        /// property and sets the remainder of its properties to default values.
        /// </summary>
        /// <param name="message">
        /// The message to use as the value of the
        /// <see cref="Exception.Message"/> property of the new <see cref="ExternalProviderException"/>.
        /// </param>
        public ExternalProviderException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates a new <see cref="ExternalProviderException"/> which uses the value of
        /// <paramref name="message" /> as the value of its <see cref="Exception.Message"/>
        /// property, sets its <see cref="Exception.InnerException"/> property to the value of
        /// <paramref name="innerException"/> and sets the remainder of its properties to default values.
        /// </summary>
        /// <param name="message">
        /// The message to use as the value of the
        /// <see cref="Exception.Message"/> property of the new <see cref="ExternalProviderException"/>.
        /// </param>
        /// <param name="innerException">
        /// The value to use as the value of the <see cref="Exception.InnerException"/>
        /// property of the new <see cref="ExternalProviderException"/>.
        /// </param>
        /// <remarks>
        /// If <paramref name="innerException"/> is not null then the current <see cref="ExternalProviderException"/>
        /// was raised in a catch block handling that exception.
        /// </remarks>
        public ExternalProviderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
