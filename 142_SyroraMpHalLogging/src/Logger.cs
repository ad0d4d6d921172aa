using Syrora.MpHal.LoggingInterface;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Syrora.MpHal.Logging;

/// <summary>
/// Typed logger forwarding all calls to the logger provided for <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T">The type the logger is created for.</typeparam>
/// <seealso cref="ILogger{T}" />
public class Logger<T> : ILogger<T>
{
    /// <summary>
    /// Gets the target logger implementation
    /// </summary>
    /// <value>
    /// The specific  target logger
    /// </value>
    protected readonly ILogger logger;

    /// <summary>
    /// Gets a value indicating whether this <see cref="Logger{T}"/> is trace enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if trace enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsTraceEnabled => logger.IsTraceEnabled;

    /// <summary>
    /// Gets a value indicating whether this <see cref="Logger{T}"/> is debug enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if debug enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsDebugEnabled => logger.IsDebugEnabled;

    /// <summary>
    /// Gets a value indicating whether this <see cref="Logger{T}"/> is error enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if error enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsErrorEnabled => logger.IsErrorEnabled;

    /// <summary>
    /// Gets a value indicating whether this <see cref="Logger{T}"/> is fatal enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if fatal enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsFatalEnabled => logger.IsFatalEnabled;

    /// <summary>
    /// Gets a value indicating whether this <see cref="Logger{T}"/> is information enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if information enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsInfoEnabled => logger.IsInfoEnabled;

    /// <summary>
    /// Gets a value indicating whether this <see cref="Logger{T}"/> is warn enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if warn enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsWarnEnabled => logger.IsWarnEnabled;

    /// <summary>
    /// Initializes a new instance of the <see cref="Logger{T}" /> class.
    /// </summary>
    /// <param name="loggerProvider">The logger provider.</param>
    public Logger(ILoggerProvider? loggerProvider = null)
    {
        // Without a provider, every call goes to a no-op logger. No member of this class needs a
        // null check.
        this.logger = loggerProvider?.GetLogger<T>() ?? new NullLogger();
    }

    /// <summary>
    /// Sets a prefix for all logging. Used when LoggingScope is not usable
    /// </summary>
    /// <param name="prefix">nullable prefix</param>
    public IDisposable AddPrefix(string prefix)
    {
        // This class adds no exception handling. Failure isolation depends on the logger obtained
        // from the provider.
        var result = logger.AddPrefix(prefix);
        return result;
    }

    /// <summary>
    /// Create a performance sensor
    /// </summary>
    /// <returns>performance sensor instance / interface</returns>
    /// <param name="sensorName">unique sensor name</param>
    /// <param name="description">optional description of sensor</param> 
    public IPerformanceSensor CreatePerformanceSensor(string sensorName, string? description = null)
    {
        var result = logger.CreatePerformanceSensor(sensorName, description);
        return result;
    }

    /// <summary>
    /// Logs a debug message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="lineNumber">the current line number for tracking the log message.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Debug(string logMessage, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = "")
    {
        // The caller and line captured here are passed on explicitly. If they were left to
        // default, the inner logger would record this forwarding method instead of the real call
        // site.
        logger.Debug(logMessage, lineNumber, caller);
    }

    /// <summary>
    /// Debugs the specified log message function.
    /// </summary>
    /// <param name="logMessageFunc">The log message function.</param>
    /// <param name="lineNumber">the current line number for tracking the log message.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Debug(Func<string> logMessageFunc, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = "")
    {
        // Forwarded as a delegate, so it is evaluated only if the inner logger decides to log.
        logger.Debug(logMessageFunc, lineNumber, caller);
    }

    /// <summary>
    /// Logs a debug message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="lineNumber">the current line number for tracking the log message.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Debug(string logMessage, object[] args, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = "")
    {
        logger.Debug(logMessage, args, lineNumber, caller);
    }

    /// <summary>
    /// Logs a debug message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="argsFuncs">any message parameter functions.</param>
    /// <param name="lineNumber">the current line number for tracking the log message.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Debug(string logMessage, Func<object>[] argsFuncs, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = "")
    {
        // The argument delegates are forwarded unevaluated, so their cost is paid only when Debug
        // is enabled.
        logger.Debug(logMessage, argsFuncs, lineNumber, caller);
    }

    /// <summary>
    /// Logs a error message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Error(string logMessage, [CallerMemberName] string caller = "")
    {
        // The explicit caller keeps the user's member name; Error has no line number parameter.
        logger.Error(logMessage, caller);
    }

    /// <summary>
    /// Logs a error message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Error(string logMessage, object[] args, [CallerMemberName] string caller = "")
    {
        logger.Error(logMessage, args, caller);
    }

    /// <summary>
    /// Logs an exception with the specified message.
    /// The exception.ToString will be written in the message file.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="exception">the exception.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Error(string logMessage, Exception exception, [CallerMemberName] string caller = "")
    {
        // Overload resolution picks the Exception overload here, because the argument is
        // statically typed as Exception.
        logger.Error(logMessage, exception, caller);
    }

    /// <summary>
    /// Logs a fatal error message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Fatal(string logMessage, [CallerMemberName] string caller = "")
    {
        logger.Fatal(logMessage, caller);
    }

    /// <summary>
    /// Logs a fatal error message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Fatal(string logMessage, object[] args, [CallerMemberName] string caller = "")
    {
        logger.Fatal(logMessage, args, caller);
    }

    /// <summary>
    /// Logs an exception with the specified message.
    /// The exception.ToString will be written in the message file.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="exception">the exception.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Fatal(string logMessage, Exception exception, [CallerMemberName] string caller = "")
    {
        logger.Fatal(logMessage, exception, caller);
    }

    /// <summary>
    /// Gets the current logging scope.
    /// </summary>
    /// <returns>the current logging scope</returns>
    public LoggingScope GetScope()
    {
        // Whatever the inner logger reports as the current scope, passed through unchanged.
        var result = logger.GetScope();
        return result;
    }

    /// <summary>
    /// Logs the information.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Info(string logMessage, [CallerMemberName] string caller = "")
    {
        logger.Info(logMessage, caller);
    }

    /// <summary>
    /// Logs the information.
    /// </summary>
    /// <param name="logMessageFunc">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Info(Func<string> logMessageFunc, [CallerMemberName] string caller = "")
    {
        logger.Info(logMessageFunc, caller);
    }

    /// <summary>
    /// Logs the information.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Info(string logMessage, object[] args, [CallerMemberName] string caller = "")
    {
        logger.Info(logMessage, args, caller);
    }

    /// <summary>
    /// Logs the information.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="argsFuncs">any message parameter functions.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Info(string logMessage, Func<object>[] argsFuncs, [CallerMemberName] string caller = "")
    {
        logger.Info(logMessage, argsFuncs, caller);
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
        var result = logger.IsPerformanceSensorEnabled(sensorName);
        return result;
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
        var result = logger.IsSensorEnabled(sensorName);
        return result;
    }

    /// <summary>
    /// sensor logging function which uses the Debug Info mechanism with a pre-defined
    /// string format to enable sensor log analyse.
    /// </summary>
    /// <typeparam name="T1">Item to send</typeparam>
    /// <param name="item">item to serialize and send</param>
    /// <param name="sensorName">unique sensor name</param>
    /// <param name="description">optional description of sensor</param>
    /// <param name="customSerializer">optional custom XML serializer</param>
    public void Sensor<T1>(T1 item, string sensorName, string? description = null, Func<T1, System.Xml.Linq.XElement>? customSerializer = null)
    {
        // The type argument is given explicitly, so the custom serializer's parameter type matches
        // the item type.
        logger.Sensor<T1>(item, sensorName, description, customSerializer);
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
        // The handle must be disposed to restore the previous scope. Returning it unwrapped keeps
        // the inner logger's nesting rules.
        var disposable = logger.SetScopedContext(newLoggingScope, logMethodStart, description);
        return disposable;
    }

    /// <summary>
    /// Logs a warning message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(string logMessage, [CallerMemberName] string caller = "")
    {
        logger.Warn(logMessage, caller);
    }

    /// <summary>
    /// Logs a Warning message.
    /// </summary>
    /// <param name="logMessageFunc">the log message, or message template.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(Func<string> logMessageFunc, [CallerMemberName] string caller = "")
    {
        logger.Warn(logMessageFunc, caller);
    }

    /// <summary>
    /// Logs a warning message.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="args">any message parameters.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(string logMessage, object[] args, [CallerMemberName] string caller = "")
    {
        logger.Warn(logMessage, args, caller);
    }

    /// <summary>
    /// Logs the warning.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="argsFuncs">any message parameter functions.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(string logMessage, Func<object>[] argsFuncs, [CallerMemberName] string caller = "")
    {
        // Forwarded unevaluated; the inner logger decides whether the delegates run.
        logger.Warn(logMessage, argsFuncs, caller);
    }

    /// <summary>
    /// Logs an exception with the specified message.
    /// The exception.ToString will be written in the message file.
    /// </summary>
    /// <param name="logMessage">the log message, or message template.</param>
    /// <param name="exception">the exception.</param>
    /// <param name="caller">the caller name for tracking the log message.</param>
    public void Warn(string logMessage, Exception exception, [CallerMemberName] string caller = "")
    {
        logger.Warn(logMessage, exception, caller);
    }
}
