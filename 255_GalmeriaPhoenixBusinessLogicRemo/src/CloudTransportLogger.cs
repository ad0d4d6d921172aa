/*
 * Adapts the remote assistance ILogger contract onto the application's logging service. Each level
 * method and each IsXxxEnabled query is forwarded unchanged to this.Log(), which is backed by the
 * ILoggable Logging property. Because the logging instance arrives wrapped in Lazy, it is created
 * only on the first log call. When no instance is injected, Logging yields null.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using ILogger = GALMERIA.RemoteAssistance.Common.ILogger;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <inheritdoc />
    [Export(new[] { typeof(ILogger) }, IsSingleton = false)]
    public class CloudTransportLogger : ILogger, ILoggable
    {
        // Optional import. Lazy defers creating the typed logging instance until Logging is first
        // read, not when this logger is composed.
        private readonly Lazy<ILogging<CloudTransportLogger>>? logging;

        /// <inheritdoc />
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudTransportLogger"/> class.
        /// </summary>
        /// <param name="logging">Logging instance.</param>
        [ImportingConstructor]
        public CloudTransportLogger([Instance(IsOptional = true)] Lazy<ILogging<CloudTransportLogger>>? logging = null)
        {
            // Stored as given. A null argument leaves Logging returning null on every read.
            this.logging = logging;
        }

        /// <inheritdoc />
        public void Debug(string message)
        {
            // Message text and exception objects are passed through without formatting or level
            // filtering here. Filtering is left to the underlying logger, which callers can query
            // through the IsXxxEnabled properties below.
            this.Log().Debug(message);
        }

        /// <inheritdoc />
        public void Error(string message)
        {
            this.Log().Error(message);
        }

        /// <inheritdoc />
        public void Error(string message, Exception exception)
        {
            this.Log().Error(message, exception);
        }

        /// <inheritdoc />
        public void Fatal(string message)
        {
            this.Log().Fatal(message);
        }

        /// <inheritdoc />
        public void Warn(string message)
        {
            this.Log().Warn(message);
        }

        /// <inheritdoc />
        public void Warn(string message, Exception exception)
        {
            this.Log().Warn(message, exception);
        }

        /// <inheritdoc />
        public bool IsDebugEnabled => this.Log().IsDebugEnabled;

        /// <inheritdoc />
        public bool IsErrorEnabled => this.Log().IsErrorEnabled;

        /// <inheritdoc />
        public bool IsFatalEnabled => this.Log().IsFatalEnabled;

        /// <inheritdoc />
        public bool IsWarnEnabled => this.Log().IsWarnEnabled;

        /// <inheritdoc />
        public bool IsInfoEnabled => this.Log().IsInfoEnabled;
    }
}
