/*
 * Defines log levels and the host logger interface, and lets the analytics engine hold one host
 * logger, set through SetLogger, and pass messages and exceptions to it. Until a logger is set, or
 * while it reports itself disabled, everything sent to the facility is dropped.
 */
using System;

namespace Galmeria.DataDriven.Analytics.Base.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        None
    }

    /// <summary>The host application's log the analytics engine writes to.</summary>
    public interface ILogger
    {
        void Log(LogLevel level, string message);

        void LogException(Exception exception);

        bool IsEnabled { get; }

        LogLevel LogLevel { get; }
    }

    /// <summary>The engine's own log: forwards to the host's logger at or above its level.</summary>
    public interface ILoggingFacility
    {
        void SetLogger(ILogger logger);

        void Log(LogLevel level, string message);

        void LogException(Exception exception);
    }

    public sealed class LoggingFacility : ILoggingFacility
    {
        private ILogger logger;

        public void SetLogger(ILogger logger)
        {
            this.logger = logger;
        }

        public void Log(LogLevel level, string message)
        {
            var target = logger;
            // Levels compare by declaration order, so with the host at Warning, Info is dropped
            // and Error passes. A message at None is never written, and a host at None receives no
            // messages. Exceptions below skip this level check.
            if (target != null && target.IsEnabled && level != LogLevel.None && level >= target.LogLevel)
            {
                target.Log(level, message);
            }
        }

        public void LogException(Exception exception)
        {
            var target = logger;
            if (target != null && target.IsEnabled)
            {
                target.LogException(exception);
            }
        }
    }
}
