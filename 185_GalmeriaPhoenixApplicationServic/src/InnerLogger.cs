/*
 * Adapts a log4net logger to the Microsoft.Extensions.Logging ILogger contract. Each Log call
 * formats the message and hands it, with a time, thread and level prefix, to the trace provider
 * whatever the level; only then does it consult the shared level cache before writing to log4net.
 * Scopes live in an AsyncLocal chain of ImmutableScope objects mirrored into log4net's
 * LogicalThreadContext "Context" property, so nested BeginScope calls concatenate and each
 * disposal restores the outer value. When the level cache reports a configuration change, the
 * log4net logger's level is reset from it.
 */
using System;
using System.Globalization;
using System.Threading;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.Util;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    internal class InnerLogger : Microsoft.Extensions.Logging.ILogger
    {
        private static readonly Type OwnType = typeof(InnerLogger);
        /// <summary>
        /// Static, so every InnerLogger shares the current scope; AsyncLocal makes it flow with
        /// async calls instead of staying bound to one thread.
        /// </summary>
        private static readonly AsyncLocal<ImmutableScope> ContexInformationSource = new AsyncLocal<ImmutableScope>();
        private const string Context = "Context";
        private readonly ILog logger;
        private readonly Lazy<ITraceProvider> traceProvider;
        private readonly Lazy<ILogLevelCache> loggingLevelEnable;

        internal InnerLogger(ILog logger, Lazy<ITraceProvider> traceProvider, Lazy<ILogLevelCache> loggingLevelEnable)
        {
            this.traceProvider = traceProvider;
            this.loggingLevelEnable = loggingLevelEnable;
            // Reading Value creates the level cache at construction; the handler then keeps the
            // log4net level in step with it.
            this.loggingLevelEnable.Value.ConfigurationChanged += this.OnConfigurationChanged;
            this.logger = logger;
        }

        /// <summary>
        /// OwnType is the boundary type log4net uses to skip this adapter when finding caller
        /// location; any exception from formatting, tracing or writing is swallowed.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            try
            {
                // Without a formatter the state's ToString becomes the message.
                var message = formatter != null ? formatter(state, exception) : state.ToString();
                // always enqueue to trace provider
                this.traceProvider.Value?.Enqueue(this.GetTracePrefix(((ILoggerWrapper) logger)?.Logger.Name, logLevel) + message);
                if (!IsEnabled(logLevel))
                {
                    return;
                }

                // in case of logging enabled
                ((ILoggerWrapper) logger)?.Logger.Log(OwnType, logLevel.GetL4NLevelFromLogLevel(), message, exception);
            }
            catch
            {
                // Not important, ignore
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Decided only by the shared level cache, not by the log4net logger's own level.
            return this.loggingLevelEnable.Value.IsEnabled(logLevel);
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            var scopeValue = state?.ToString();

            if (string.IsNullOrEmpty(scopeValue))
            {
                // Null or empty scope text leaves the current scope untouched and returns the
                // no-op scope.
                return NullLogger.Instance.BeginScope(state);
            }

            // Captured before replacement so the disposer restores exactly this outer scope, or
            // removes the property when it was null.
            var scope = ContexInformationSource.Value;
            ContexInformationSource.Value = new ImmutableScope(scopeValue, ContexInformationSource.Value);
            LogicalThreadContext.Properties[Context] = ContexInformationSource.Value.ToString();

            // Disposing restores both the async-local value and the log4net property to the
            // outer scope.
            return new ScopeResetter(() =>
            {
                ContexInformationSource.Value = scope;
                if (scope == null)
                {
                    LogicalThreadContext.Properties.Remove(Context);
                }
                else
                {
                    LogicalThreadContext.Properties[Context] = scope.ToString();
                }
            });
        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            // Only a hierarchy Logger has a settable Level; other logger implementations are left
            // unchanged.
            if (((ILoggerWrapper) this.logger)?.Logger is log4net.Repository.Hierarchy.Logger logger)
            {
                logger.Level = this.loggingLevelEnable.Value.ConfigurationLogLevel.GetL4NLevelFromLogLevel();
            }
        }

        private string GetTracePrefix(string loggerName, LogLevel level)
        {
            // Yields "time [thread id] level - logger name " with millisecond time, e.g. thread 7,
            // Debug, logger Foo gives "… [7] Debug - Foo ".
            return string.Format(CultureInfo.InvariantCulture, "{0} [{1}] {2} - {3} ",
                DateTime.Now.ToString("yyy-MM-dd HH:mm:ss,fff"), Thread.CurrentThread.ManagedThreadId,
                level.ToString(), loggerName);
        }

        private class ScopeResetter : IDisposable
        {
            private readonly Action reset;

            public ScopeResetter(Action reset)
            {
                this.reset = reset;
            }

            public void Dispose()
            {
                this.reset?.Invoke();
            }
        }
    }
}
