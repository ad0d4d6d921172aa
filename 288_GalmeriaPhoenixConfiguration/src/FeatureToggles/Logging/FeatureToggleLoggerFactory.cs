using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;

namespace Galmeria.Phoenix.Configuration.FeatureToggles.Logging
{
    /// <summary>
    /// Overrides the logger that a class uses. By overriding it, certain implementations can easily disable the logging of a dependant chain of classes.
    /// </summary>
    internal sealed class FeatureToggleLoggerFactory : ILoggerFactory
    {
        private readonly ILoggerFactory loggerFactory;

        private readonly IKnowFeatureToggleLoggingEnabled knowFeatureToggleLoggingEnabled;

        public FeatureToggleLoggerFactory(ILoggerFactory loggerFactory, IKnowFeatureToggleLoggingEnabled knowFeatureToggleLoggingEnabled)
        {
            this.loggerFactory = loggerFactory;
            this.knowFeatureToggleLoggingEnabled = knowFeatureToggleLoggingEnabled;
        }

        public void Dispose() { } // Nothing to do here

        /// <summary>
        /// Wraps the logger creation to use a logger which can be disabled for certain classes.
        /// </summary>
        /// <param name="categoryName">The name which is passed when a new logger is created. Should be type(T).FullName.</param>
        public ILogger CreateLogger(string categoryName)
        {
            return new FeatureTogglesLogger(loggerFactory?.CreateLogger(categoryName) ?? NullLogger.Instance, knowFeatureToggleLoggingEnabled);
        }

        /// <summary>
        /// Providers added here are ignored; the wrapped factory's providers are used.
        /// </summary>
        public void AddProvider(ILoggerProvider provider) { }
    }

    /// <summary>
    /// Filters Trace, Debug and Information by the logging setting; Warning and above depend only
    /// on the wrapped logger.
    /// </summary>
    internal class FeatureTogglesLogger : ILogger
    {
        private readonly ILogger logger;

        private readonly IKnowFeatureToggleLoggingEnabled knowFeatureToggleLoggingEnabled;

        public FeatureTogglesLogger(ILogger logger, IKnowFeatureToggleLoggingEnabled knowFeatureToggleLoggingEnabled)
        {
            this.logger = logger;
            this.knowFeatureToggleLoggingEnabled = knowFeatureToggleLoggingEnabled;
        }

        /// <summary>
        /// Checking here as well keeps callers that skip IsEnabled from logging when silenced.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }

            logger.Log(logLevel, eventId, state, exception, formatter);
        }

        /// <summary>
        /// The setting is read on every call, so changes take effect without recreating loggers.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            // Don't log if the implementation relies on this object,
            // because that would cause an infinite loop of logs.
            if (logLevel == LogLevel.Trace || logLevel == LogLevel.Debug || logLevel == LogLevel.Information)
            {
                // Check internal toggle and original enabled state
                return knowFeatureToggleLoggingEnabled.IsFeatureToggleLoggingEnabled
                    && logger.IsEnabled(logLevel);
            }

            // Check original enabled state
            return logger.IsEnabled(logLevel);
        }

        /// <summary>
        /// Scopes are not forwarded to the wrapped logger; callers get null and must tolerate it.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }
    }
}
