/*
 * Facade exposing the application's own logging interfaces over any Microsoft.Extensions.Logging
 * ILogger. Every call is forwarded to the wrapped logger, with NullLogger substituted when none
 * was supplied, so callers never need a null check. Level methods map onto the LogDebug,
 * LogInformation, LogWarning, LogError and LogCritical extension methods. Most delegate overloads
 * check IsEnabled first, so message text and arguments are built only when the level will be
 * written.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public class Logger : Microsoft.Extensions.Logging.ILogger, ILogger
    {
        private Microsoft.Extensions.Logging.ILogger logger;

        /// <summary>
        /// Resolved on each call; a null constructor argument yields NullLogger.Instance, which
        /// drops writes and reports every level disabled.
        /// </summary>
        private Microsoft.Extensions.Logging.ILogger InnerLogger => this.logger ?? NullLogger.Instance;

        public Logger(Microsoft.Extensions.Logging.ILogger logger)
        {
            this.logger = logger;
        }

        #region ILogger

        public IDisposable BeginScope<TState>(TState state)
        {
            return this.InnerLogger.BeginScope(state);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return this.InnerLogger.IsEnabled(logLevel);
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            this.InnerLogger.Log(logLevel, eventId, state, exception, formatter);
        }

        #endregion

        #region ILogging

        public bool IsDebugEnabled() => this.IsEnabled(LogLevel.Debug);
        public bool IsInformationEnabled() => this.IsEnabled(LogLevel.Information);
        public bool IsWarningEnabled() => this.IsEnabled(LogLevel.Warning);
        public bool IsErrorEnabled() => this.IsEnabled(LogLevel.Error);
        public bool IsCriticalEnabled() => this.IsEnabled(LogLevel.Critical);

        /// <summary>
        /// No LogMessage overload uses loggerName; the wrapped logger's category names the entry,
        /// and the level is translated through GetLogLevelFromLevel.
        /// </summary>
        public void LogMessage(string loggerName, Level level, string message)
        {
            // The message is passed to the extension method as a message template, so braces
            // inside it are read as placeholders.
            this.InnerLogger.Log(level.GetLogLevelFromLevel(), message);
        }

        public void LogMessage(string loggerName, Level level, string format, object[] args)
        {
            this.InnerLogger.Log(level.GetLogLevelFromLevel(), format, args);
        }

        public void LogMessage(string loggerName, Level level, string message, Exception exception)
        {
            // In this extension overload the exception comes first, so it is attached to the entry
            // rather than formatted into the text.
            this.InnerLogger.Log(level.GetLogLevelFromLevel(), exception, message);
        }

        public void LogMessage(string loggerName, Level level, Func<string> messageFunc)
        {
            // Check if current level is enabled, to avoid unnecessary function evaluation
            if (this.InnerLogger.IsEnabled(level.GetLogLevelFromLevel()))
            {
                this.InnerLogger.Log(level.GetLogLevelFromLevel(), messageFunc(), null);
            }
        }

        public void LogMessage(string loggerName, Level level, string format, Func<object>[] argsFuncs)
        {
            // Check if current level is enabled, to avoid unnecessary function evaluation
            if (this.InnerLogger.IsEnabled(level.GetLogLevelFromLevel()))
            {
                // Each delegate is invoked once, in order, only after the level check passes; the
                // results become format's positional arguments.
                this.InnerLogger.Log(level.GetLogLevelFromLevel(), format, argsFuncs.Select(f => f()).ToArray());
            }
        }

        #region IloggingService

        public void Debug(string message)
        {
            this.InnerLogger.LogDebug(message);
        }

        public void Debug(Func<string> messageFunc)
        {
            if (this.InnerLogger.IsEnabled(LogLevel.Debug))
            {
                this.InnerLogger.LogDebug(messageFunc());
            }
        }

        /// <summary>
        /// The array is passed as template values for format, matched to its placeholders by
        /// position.
        /// </summary>
        public void Debug(string format, object[] args)
        {
            this.InnerLogger.LogDebug(format, args);
        }

        public void Debug(string format, params Func<object>[] argsFuncs)
        {
            if (this.InnerLogger.IsEnabled(LogLevel.Debug))
            {
                this.InnerLogger.LogDebug(format, argsFuncs.Select(f => f()).ToArray());
            }
        }

        public void Error(string message)
        {
            this.InnerLogger.LogError(message);
        }

        public void Error(string format, object[] args)
        {
            this.InnerLogger.LogError(format, args);
        }

        /// <summary>
        /// Exception is attached to the entry; message stays the text.
        /// </summary>
        public void Error(string message, Exception exception)
        {
            this.InnerLogger.LogError(exception, message);
        }

        /// <summary>
        /// Fatal has no matching Microsoft.Extensions.Logging level and is written as Critical.
        /// </summary>
        public void Fatal(string message)
        {
            this.InnerLogger.LogCritical(message);
        }

        public void Fatal(string format, object[] args)
        {
            this.InnerLogger.LogCritical(format, args);
        }

        public void Fatal(string message, Exception exception)
        {
            this.InnerLogger.LogCritical(exception, message);
        }

        public void Info(string message)
        {
            this.InnerLogger.LogInformation(message);
        }

        public void Info(Func<string> messageFunc)
        {
            if (this.InnerLogger.IsEnabled(LogLevel.Information))
            {
                this.InnerLogger.LogInformation(messageFunc());
            }
        }

        public void Info(string format, object[] args)
        {
            this.InnerLogger.LogInformation(format, args);
        }

        public void Info(string format, params Func<object>[] argsFuncs)
        {
            if (this.InnerLogger.IsEnabled(LogLevel.Information))
            {
                this.InnerLogger.LogInformation(format, argsFuncs.Select(f => f()).ToArray());
            }
        }

        public void Warn(string message)
        {
            this.InnerLogger.LogWarning(message);
        }

        public void Warn(Func<string> messageFunc)
        {
            if (this.InnerLogger.IsEnabled(LogLevel.Warning))
            {
                this.InnerLogger.LogWarning(messageFunc());
            }
        }

        public void Warn(string format, object[] args)
        {
            this.InnerLogger.LogWarning(format, args);
        }

        public void Warn(string format, params Func<object>[] argsFuncs)
        {
            this.InnerLogger.LogWarning(format, argsFuncs.Select(f => f()).ToArray());
        }

        public void Warn(string message, Exception exception)
        {
            this.InnerLogger.LogWarning(exception, message);
        }

        #endregion

        #endregion
    }
}
