using Syrora.MpHal.LoggingInterface;
using Microsoft.Extensions.Logging;
using System.Xml.Linq;
using ILogger = Syrora.MpHal.LoggingInterface.ILogger;

namespace Syrora.MpHal.Logging;

/// <summary>
/// Logger Wrapper and interface to trapp all logging execptions
/// </summary>
/// <seealso cref="ILogger" />
public class LoggerWrapper : ILogger
{
    /// <summary>
    /// Static and AsyncLocal, so the current scope is shared by all wrappers but follows each async
    /// flow separately. A scope set in one task is not seen by unrelated tasks.
    /// </summary>
    private static readonly AsyncLocal<LoggingScope?> LoggingScope = new();
    private readonly ISensorLogging? sensorLogging;
    private readonly Microsoft.Extensions.Logging.ILogger logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="LoggerWrapper"/> class.
    /// </summary>
    /// <param name="logger">logger including all parametrization</param>
    /// <param name="sensorLogging">the sensor logging.</param>
    public LoggerWrapper(Microsoft.Extensions.Logging.ILogger? logger, ISensorLogging? sensorLogging)
    {
        this.sensorLogging = sensorLogging;
        // Substituting the library's no-op logger lets every member call logger without null
        // checks.
        this.logger = logger
                      ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
    }

    /// <summary>
    /// sensor logging function for complex structures which are serialized using
    /// the DataContractSerializer.
    /// For serialization all send structured types should work with DataContract attribute
    /// with DataMember attributes
    ///  </summary>
    /// <typeparam name="T">Item to send</typeparam>
    /// <param name="item">item to serialize and send</param>
    /// <param name="sensorName">sensor name for target system</param>
    /// <param name="description">Optional description of sensor</param>
    /// <param name="customSerializer">Optional customized serializer mapping the item to sensor to enable logging</param> 
    public void Sensor<T>(T item, string sensorName, string? description = null, Func<T, XElement>? customSerializer = null)
    {
        try
        {
            // Without sensor logging, the call is a no-op.
            sensorLogging?.Sensor(item, sensorName, description, customSerializer);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Checks if a specific sensor is enabled and should be logged
    /// </summary>
    /// <param name="sensorName">sensor name of the sensor to check</param>
    /// <returns>
    /// true if the sensor has been enabled
    /// </returns>
    public bool IsSensorEnabled(string sensorName)
    {
        try
        {
            // Reports false both when no sensor logging is configured and when the check throws.
            return sensorLogging?.IsSensorEnabled(sensorName) ?? false;
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
        return false;
    }

    /// <summary>
    /// Checks if a specific performance sensor is enabled and should be logged
    /// </summary>
    /// <param name="sensorName">sensor name of the sensor to check</param>
    /// <returns>
    /// true if the sensor has been enabled
    /// </returns>
    public bool IsPerformanceSensorEnabled(string sensorName)
    {
        try
        {
            return sensorLogging?.IsPerformanceSensorEnabled(sensorName) ?? false;
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
        return false;
    }

    /// <summary>
    /// Create a performance sensor
    /// </summary>
    /// <returns>performance sensor instance / interface</returns>
    /// <param name="sensorName">unique sensor name</param>
    /// <param name="description">optional description of sensor</param> 
    public IPerformanceSensor CreatePerformanceSensor(string sensorName, string? description = null)
    {
        try
        {
            // Always returns a usable sensor, so callers can put the result in a using block
            // without a null check.
            return sensorLogging?.CreatePerformanceSensor(sensorName, description) ?? new NullPerformanceSensor();
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }

        return new NullPerformanceSensor();
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="LoggerWrapper"/> is trace enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if trace enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsTraceEnabled
    {
        get
        {
            try
            {
                // The IsXxxEnabled properties return false when the underlying check throws, so
                // guarded log calls are then skipped.
                return logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace);
            }
            catch (Exception)
            {
                // there is nothing we can do!
            }
            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="LoggerWrapper"/> is debug enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if debug enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsDebugEnabled
    {
        get
        {
            try
            {
                return logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug);
            }
            catch (Exception)
            {
                // there is nothing we can do!
            }
            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="LoggerWrapper"/> is error enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if error enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsErrorEnabled
    {
        get
        {
            try
            {
                return logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Error);
            }
            catch (Exception)
            {
                // there is nothing we can do!
            }
            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="LoggerWrapper"/> is fatal enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if fatal enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsFatalEnabled
    {
        get
        {
            try
            {
                // Fatal maps to the Critical level of Microsoft.Extensions.Logging.
                return logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Critical);
            }
            catch (Exception)
            {
                // there is nothing we can do!
            }
            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="LoggerWrapper"/> is information enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if information enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsInfoEnabled
    {
        get
        {
            try
            {
                return logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Information);
            }
            catch (Exception)
            {
                // there is nothing we can do!
            }
            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="LoggerWrapper"/> is warn enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if warn enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsWarnEnabled
    {
        get
        {
            try
            {
                return logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Warning);
            }
            catch (Exception)
            {
                // there is nothing we can do!
            }
            return false;
        }
    }

    /// <summary>
    /// Logs a debug message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="lineNumber">the current line number for tracking the log message.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Debug(string logMessage, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0,
        [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            // The caller name and line go in as named template values, so structured sinks keep
            // them as separate properties. Example output: "Connect(42): opened".
            logger.LogDebug("{Caller}({LineNumber}): {LogMessage}", caller, lineNumber, logMessage);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Debugs the specified log message function.
    /// </summary>
    /// <param name="logMessageFunc">The log message function.</param>
    /// <param name="lineNumber">the current line number for tracking the log message.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Debug(Func<string> logMessageFunc, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0,
        [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            // The check comes first so the message delegate is only evaluated when Debug is
            // enabled, keeping costly message building off the normal path.
            if (IsDebugEnabled)
            {
                logger.LogDebug($"{caller}({lineNumber}): {logMessageFunc()}");
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a debug message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="lineNumber">the current line number for tracking the log message.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Debug(string logMessage, object[] args,
        [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0,
        [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsDebugEnabled)
            {
                logger.LogDebug($"{caller}({lineNumber}): {logMessage}", args);
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a debug message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="argsFuncs">any message parameter functions.</param>
    /// <param name="lineNumber">the current line number for tracking the log message.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Debug(string logMessage, Func<object>[] argsFuncs,
        [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0,
        [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsDebugEnabled)
            {
                // Each argument delegate is evaluated once, in array order, and only when Debug is
                // enabled. An exception from any delegate drops the whole entry.
                logger.LogDebug($"{caller}({lineNumber}): {logMessage}", argsFuncs.Select(f => f()).ToArray());
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a error message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Error(string logMessage, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            logger.LogError("{Caller}: {LogMessage}", caller, logMessage);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a error message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Error(string logMessage, object[] args, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            // The args overloads are skipped when the level is disabled. The overloads without
            // args always call the logger and leave filtering to it.
            if (IsErrorEnabled)
            {
                // The caller name is prepended to the caller's template, so logMessage's
                // placeholders keep their positions in args. Example: caller "Open" and "port
                // {Port}" become "Open: port {Port}".
                logger.LogError(caller + ": " + logMessage, args);
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs an exception with the specified message.
    /// The exception.ToString will be written in the message file.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="exception">the exception.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Error(string logMessage, Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            // The exception is passed separately, so the sink records it with its stack trace
            // instead of folding it into the text.
            logger.LogError(exception, "{Caller}: {LogMessage}", caller, logMessage);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a fatal error message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Fatal(string logMessage, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            logger.LogCritical("{Caller}: {LogMessage}", caller, logMessage);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a fatal error message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Fatal(string logMessage, object[] args, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsFatalEnabled)
            {
                logger.LogCritical(caller + ": " + logMessage, args);
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs an exception with the specified message.
    /// The exception.ToString will be written in the message file.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="exception">the exception.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Fatal(string logMessage, Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            logger.LogCritical(exception, "{Caller}: {LogMessage}", caller, logMessage);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Gets the current logging scope.
    /// </summary>
    /// <returns>the current logging scope</returns>
    public LoggingScope GetScope()
    {
        // Returns the scope stored for the current async flow by SetScopedContext.
        return LoggingScope.Value!;
    }

    /// <summary>
    /// Logs the information.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Info(string logMessage, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            logger.LogInformation("{Caller}: {LogMessage}", caller, logMessage);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs the information.
    /// </summary>
    /// <param name="logMessageFunc">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Info(Func<string> logMessageFunc, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsInfoEnabled)
            {
                // The delegate runs only when Info is enabled.
                logger.LogInformation(caller + ": " + logMessageFunc());
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs the information.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Info(string logMessage, object[] args, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsInfoEnabled)
            {
                logger.LogInformation(caller + ": " + logMessage, args);
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs the information.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="argsFuncs">any message parameter functions.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Info(string logMessage, Func<object>[] argsFuncs, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsInfoEnabled)
            {
                logger.LogInformation(caller + ": " + logMessage, argsFuncs.Select(f => f()).ToArray());
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a warning message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(string logMessage, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            logger.LogWarning("{Caller}: {LogMessage}", caller, logMessage);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a Warning message.
    /// </summary>
    /// <param name="logMessageFunc">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(Func<string> logMessageFunc, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsWarnEnabled)
            {
                logger.LogWarning(caller + ": " + logMessageFunc());
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs a warning message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(string logMessage, object[] args, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsWarnEnabled)
            {
                logger.LogWarning(caller + ": " + logMessage, args);
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs the warning.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="argsFuncs">any message parameter functions.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(string logMessage, Func<object>[] argsFuncs, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            if (IsWarnEnabled)
            {
                logger.LogWarning(caller + ": " + logMessage, argsFuncs.Select(f => f()).ToArray());
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Logs an exception with the specified message.
    /// The exception.ToString will be written in the message file.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="exception">the exception.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(string logMessage, Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
    {
        try
        {
            logger.LogWarning(exception, "{Caller}: {LogMessage}", caller, logMessage);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }
    }

    /// <summary>
    /// Wraps the handle returned by BeginScope so that disposing the scope also restores the
    /// previous AsyncLocal scope.
    /// </summary>
    private class ScopeDisposalInterceptor : IDisposable
    {
        private readonly IDisposable? externalLoggerDisposeHandle;
        private readonly LoggerWrapper loggerWrapper;
        private readonly Action<LoggerWrapper> resetAction;
        private bool disposed = false;

        public ScopeDisposalInterceptor(IDisposable? externalLoggerDisposeHandle, LoggerWrapper loggerWrapper, Action<LoggerWrapper> resetAction)
        {
            this.externalLoggerDisposeHandle = externalLoggerDisposeHandle;
            this.loggerWrapper = loggerWrapper;
            this.resetAction = resetAction;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Idempotent: the restore and the inner dispose happen at most once, so disposing
            // twice cannot reset a scope set later.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The AsyncLocal value is restored before the external scope is closed.
                    resetAction?.Invoke(loggerWrapper);
                    externalLoggerDisposeHandle?.Dispose();
                }
            }

            disposed = true;
        }
    }

    /// <summary>
    /// Sets the scoped context and returns a dispose handler that removes the scope.
    /// Callers can use 'using(...)' for automatic scope removal.
    /// </summary>
    /// <param name="newLoggingScope">scope details</param>
    /// <param name="logMethodStart">
    /// if <c>true</c>, the new scope detail object will be logged -
    /// this is useful to add class and method start to your log files
    /// </param>
    /// <param name="description">
    /// adds a description string if <c>[logMethodStart]</c> is true
    /// </param>
    /// <returns>logger IDisposable</returns>
    public IDisposable SetScopedContext(LoggingScope newLoggingScope, bool logMethodStart = false, string description = "")
    {
        // Stays null if BeginScope throws. The returned interceptor then only restores the
        // AsyncLocal value.
        IDisposable? scopeDisposal = null;

        var oldScopeValue = LoggingScope.Value;

        // avoid setting the current scope again
        if (newLoggingScope == oldScopeValue)
            return NullScope.Instance;

        // A copy is taken so the value restored on dispose is the old scope as it was now, even if
        // that object is changed later.
        var oldScopeValueCopy = oldScopeValue?.Copy();

        try
        {
            // The AsyncLocal value is set before BeginScope. If BeginScope throws, the scope is
            // still set and the interceptor still restores the old one.
            LoggingScope.Value = newLoggingScope;
            scopeDisposal = logger.BeginScope(newLoggingScope);

            if (logMethodStart && IsDebugEnabled)
            {
                // Written only when both logMethodStart is true and Debug is enabled. Description
                // is appended after a fixed text.
                logger.LogDebug("Manager method started. " + description);
            }
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }

        // The reset captures the copy. Disposing puts back the scope that was current when this
        // call was made, so nested scopes must be disposed innermost first.
        return new ScopeDisposalInterceptor(scopeDisposal, this, lw => lw?.ResetScope(oldScopeValueCopy));
    }

    /// <summary>
    /// Sets a prefix for all logging. Used when LoggingScope is not useable
    /// </summary>
    /// <param name="prefix">nullable prefix</param>
    public IDisposable AddPrefix(string prefix)
    {
        try
        {
            // The prefix is handed to the underlying logger's scope mechanism and does not touch
            // the AsyncLocal scope.
            var scopeDisposal = logger.BeginScope(prefix);
            return scopeDisposal!;
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }

        // Returned when BeginScope threw, so callers still get something they can dispose.
        return NullScope.Instance;
    }

    private void ResetScope(LoggingScope? oldScopeValue)
    {
        LoggingScope.Value = oldScopeValue;
    }
}
