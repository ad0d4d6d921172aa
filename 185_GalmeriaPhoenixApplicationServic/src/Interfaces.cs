using System;
using log4net;
using Microsoft.Extensions.Logging;
// using Galmeria.Phoenix.ApplicationService.LoggingServiceInterface;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// Provides access logger instance.
    /// </summary>
    public interface ILoggerEngine : IDisposable
    {
        /// <inheritdoc />
        ILog GetLogger(string name);

        /// <inheritdoc />
        ILog GetLogger(System.Type type);

        /// <summary>
        /// Gets a logger based on the current state in the call stack.
        /// </summary>
        /// <param name="stackTraceOffset">When 0, the logger will be based on the environment where the GetLog call was made. Each increase becomes one frame higher in the stack.</param>
        /// <returns>Logger instance</returns>
        ILog GetLogger(ushort stackTraceOffset = 2);

        /// <summary>
        /// Gets the paths of the log files.
        /// </summary>
        /// <returns>Log file paths</returns>
        string[] GetLogFilesPaths();
    }

    /// <summary>
    /// Configuration for trace logs
    /// </summary>
    public interface ITraceLogConfiguration
    {
        /// <summary>Gets trace file's name.</summary>
        string TraceLogFilename { get; }

        /// <summary>
        /// Gets the total line count.
        /// </summary>
        /// <returns>Line count</returns>
        int GetLineCount();
    }

    /// <summary>
    /// Cache of enabled log levels that can be cleared with ResetCache so the configuration is read
    /// again.
    /// </summary>
    public interface ILogLevelCache : ILoggingConfiguration, IDisposable
    {
        /// <summary>
        /// Returns true when LogLevel is enabled.
        /// </summary>
        /// <param name="level">LogLevel</param>
        /// <returns></returns>
        bool IsEnabled(Microsoft.Extensions.Logging.LogLevel level);

        void ResetCache();

        /// <summary>
        /// The level set in configuration that the cache is built from.
        /// </summary>
        Microsoft.Extensions.Logging.LogLevel ConfigurationLogLevel { get; }

    }

    /// <summary>
    /// Receiver for trace lines added to a queue.
    /// </summary>
    public interface ITraceProvider
    {
        void Enqueue(string traceMessage);
    }

    /// <summary>
    /// Describes a named sensor and which serializer writes its data.
    /// </summary>
    public interface ISensor
    {
        string SensorType { get; }
        string SensorName { get; }
        string SerializerType { get; set; }
        string Description { get; set; }
    }
}
