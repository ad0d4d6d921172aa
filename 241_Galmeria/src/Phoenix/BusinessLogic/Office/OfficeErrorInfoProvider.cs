using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// Provides the error information for the exceptions
    /// </summary>
    [Export(
        new Type[] { typeof(OfficeErrorInfoProvider) },
        IsSingleton = false)]
    public sealed class OfficeErrorInfoProvider : ILoggable
    {
        private readonly Lazy<ILogging<OfficeErrorInfoProvider>> logging;

        /// <summary>
        /// Defines the abstraction for the logging.
        /// </summary>
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeErrorInfoProvider" /> class.
        /// </summary>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public OfficeErrorInfoProvider(
            [Instance(IsOptional = true)] Lazy<ILogging<OfficeErrorInfoProvider>> logging = null)
        {
            this.logging = logging;
        }

        /// <summary>
        /// Gets the error information for an exception
        /// </summary>
        /// <param name="ex">Exception to get the error information for </param>
        /// <returns>Error type as <see cref="OfficeError"/></returns>
        public OfficeError GetError(Exception ex)
        {
            // Logs every classification at info level, including the full exception text.
            this.Log().Info($"Determining {nameof(OfficeError)} type for exception {ex} in {nameof(this.GetError)}");
            // Only this exception type gets a specific error; every other exception, including
            // subclasses of other types, falls through to a generic operation error.
            if (ex is Galmeria.Office.DataProvider.SaveInstrumentLoggingException)
            {
                return OfficeError.SaveInstrumentLoggingError;
            }

            return OfficeError.OperationError;
        }

        /// <summary>
        /// Gets a value indicating whether an exception is retryable.
        /// </summary>
        /// <param name="ex">Exception to check </param>
        /// <returns>true if the exception is retryable</returns>
        public bool CanRetry(Exception ex)
        {
            return true;
        }
    }
}
