/*
 * Generic logger adapter serving both the application's ILogging<T> and ILogger<T>. Every text-log
 * call is forwarded to an inner ILogger<T>, created lazily from the optional logger factory. The
 * level-named methods and the LogMessage overloads map onto LoggerExtensions calls. The
 * Func-taking overloads check IsEnabled first, so their message and argument delegates run only
 * when the level is on. Sensor and performance calls go to the lazily resolved sensor logging
 * service, and performance messages get a prefix from an async-local context set through
 * SetContext.
 */
using Microsoft.Extensions.Logging;
using System.Xml.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.LoggingService;

[Export(typeof(ILogging<>))]
[Export(typeof(Microsoft.Extensions.Logging.ILogger<>))]
public sealed class Logging<T> : ILogging<T>, ILoggingContext
{
    /// <summary>
    /// Resolved on first sensor call; every sensor method dereferences it, so they require it to
    /// have been supplied.
    /// </summary>
    private readonly Lazy<ISensorLogging> sensorLogging;
    private readonly Lazy<ITraceProvider> traceProvider;

    /// <summary>
    /// Async-local, so a context set in one async flow is not seen by concurrent flows. It is also
    /// per instance.
    /// </summary>
    private readonly AsyncLocal<string> asyncLocalString = new();
    /// <summary>
    /// Not read by this class beyond being passed on to loggers made by CreateLogger&lt;TValue&gt;.
    /// </summary>
    private readonly Lazy<ISensorManager> sensorManager;
    private readonly Lazy<IPerformanceSensorManager> performanceSensorManager;
    private readonly Microsoft.Extensions.Logging.ILoggerFactory loggerFactory;

    // ReSharper disable once InconsistentNaming
    private Lazy<Microsoft.Extensions.Logging.ILogger<T>> logger;

    /// <summary>
    /// Without a factory, the lazy yields null and NullLogger takes over, so text-logging calls do
    /// nothing instead of throwing.
    /// </summary>
    private Microsoft.Extensions.Logging.ILogger<T> InnerLogger { get => logger?.Value ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<T>.Instance; }

    [ImportingConstructor]
    public Logging(
        [Instance(IsOptional = true)] Lazy<ISensorLogging> sensorLogging = null,
        [Instance(IsOptional = true)] Lazy<ITraceProvider> traceProvider = null,
        [Instance(IsOptional = true)] Lazy<ISensorManager> sensorManager = null,
        [Instance(IsOptional = true)] Lazy<IPerformanceSensorManager> performanceSensorManager = null,
        [Instance(IsOptional = true)] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory = null)
    {
        // ReSharper disable once InconsistentNaming
        logger = new Lazy<Microsoft.Extensions.Logging.ILogger<T>>(() => loggerFactory?.CreateLogger<T>());
        this.traceProvider = traceProvider;
        this.sensorManager = sensorManager;
        this.performanceSensorManager = performanceSensorManager;
        this.loggerFactory = loggerFactory;
        this.sensorLogging = sensorLogging;
    }

    /// <inheritdoc/>
    public IDisposable BeginScope<TState>(TState state) where TState : notnull => InnerLogger.BeginScope(state);

    /// <inheritdoc/>
    public bool IsEnabled(LogLevel logLevel) => InnerLogger.IsEnabled(logLevel);

    /// <inheritdoc/>
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => InnerLogger.Log(logLevel, eventId, state, exception, formatter);

    public bool IsTraceEnabled => IsEnabled(LogLevel.Trace);

    public bool IsDebugEnabled => IsEnabled(LogLevel.Debug);

    public bool IsInfoEnabled => IsEnabled(LogLevel.Information);

    public bool IsWarnEnabled => IsEnabled(LogLevel.Warning);

    public bool IsErrorEnabled => IsEnabled(LogLevel.Error);

    public bool IsFatalEnabled => IsEnabled(LogLevel.Critical);

    public void LogMessage(string loggerName, Level level, string message)
    {
        // loggerName is not used. The level goes through LoggingUtils, which throws
        // KeyNotFoundException for a Level outside its table.
        LoggerExtensions.Log(InnerLogger, LoggingUtils.GetLogLevelFromLevel(level), message);
    }

    public void LogMessage(string loggerName, Level level, string format, object[] args)
    {
        LoggerExtensions.Log(InnerLogger, LoggingUtils.GetLogLevelFromLevel(level), format, args);
    }

    public void LogMessage(string loggerName, Level level, string message, Exception exception)
    {
        // LoggerExtensions takes the exception before the message, hence the swapped order.
        LoggerExtensions.Log(InnerLogger, LoggingUtils.GetLogLevelFromLevel(level), exception, message);
    }

    public void LogMessage(string loggerName, Level level, Func<string> messageFunc)
    {
        // The check runs before messageFunc, so an expensive message is built only when the level
        // is enabled. The conversion is done twice.
        if (InnerLogger.IsEnabled(LoggingUtils.GetLogLevelFromLevel(level)))
        {
            LoggerExtensions.Log(InnerLogger, LoggingUtils.GetLogLevelFromLevel(level), messageFunc());
        }
    }

    public void LogMessage(string loggerName, Level level, string format, Func<object>[] argsFuncs)
    {
        if (InnerLogger.IsEnabled(LoggingUtils.GetLogLevelFromLevel(level)))
        {
            // Each argument delegate is invoked once, in order, and only after the enabled check.
            LoggerExtensions.Log(InnerLogger, LoggingUtils.GetLogLevelFromLevel(level), format,
                argsFuncs.Select(f => f()).ToArray());
        }
    }

    public void Debug(string message)
    {
        LoggerExtensions.LogDebug(InnerLogger, message);
    }

    public void Debug(Func<string> messageFunc)
    {
        if (InnerLogger.IsEnabled(LogLevel.Debug))
        {
            LoggerExtensions.LogDebug(InnerLogger, messageFunc());
        }
    }

    public void Debug(string format, object[] args)
    {
        LoggerExtensions.LogDebug(InnerLogger, format, args);
    }

    /// <summary>
    /// Unlike Debug(string, object[]), the arguments here are delegates, evaluated only when Debug
    /// is enabled.
    /// </summary>
    public void Debug(string format, params Func<object>[] argsFuncs)
    {
        if (InnerLogger.IsEnabled(LogLevel.Debug))
        {
            LoggerExtensions.LogDebug(InnerLogger, format, argsFuncs.Select(f => f()).ToArray());
        }
    }

    public void Error(string message)
    {
        LoggerExtensions.LogError(InnerLogger, message);
    }

    public void Error(string format, object[] args)
    {
        LoggerExtensions.LogError(InnerLogger, format, args);
    }

    public void Error(string message, Exception exception)
    {
        LoggerExtensions.LogError(InnerLogger, exception, message);
    }

    public void Fatal(string message)
    {
        // The Fatal methods write at Critical, matching IsFatalEnabled.
        LoggerExtensions.LogCritical(InnerLogger, message);
    }

    public void Fatal(string format, object[] args)
    {
        LoggerExtensions.LogCritical(InnerLogger, format, args);
    }

    public void Fatal(string message, Exception exception)
    {
        LoggerExtensions.LogCritical(InnerLogger, exception, message);
    }

    public void Info(string message)
    {
        LoggerExtensions.LogInformation(InnerLogger, message);
    }

    public void Info(Func<string> messageFunc)
    {
        if (InnerLogger.IsEnabled(LogLevel.Information))
        {
            LoggerExtensions.LogInformation(InnerLogger, messageFunc());
        }
    }

    public void Info(string format, object[] args)
    {
        LoggerExtensions.LogInformation(InnerLogger, format, args);
    }

    public void Info(string format, params Func<object>[] argsFuncs)
    {
        if (InnerLogger.IsEnabled(LogLevel.Information))
        {
            LoggerExtensions.LogInformation(InnerLogger, format, argsFuncs.Select(f => f()).ToArray());
        }
    }

    public void Warn(string message)
    {
        LoggerExtensions.LogWarning(InnerLogger, message);
    }

    public void Warn(Func<string> messageFunc)
    {
        if (InnerLogger.IsEnabled(LogLevel.Warning))
        {
            LoggerExtensions.LogWarning(InnerLogger, messageFunc());
        }
    }

    public void Warn(string format, object[] args)
    {
        LoggerExtensions.LogWarning(InnerLogger, format, args);
    }

    public void Warn(string format, params Func<object>[] argsFuncs)
    {
        if (InnerLogger.IsEnabled(LogLevel.Warning))
        {
            LoggerExtensions.LogWarning(InnerLogger, format, argsFuncs.Select(f => f()).ToArray());
        }
    }

    public void Warn(string message, Exception exception)
    {
        LoggerExtensions.LogWarning(InnerLogger, exception, message);
    }

    /// <inheritdoc/>
    public void Sensor<TSensor>(TSensor item, string sensorName, string description = null,
        Func<TSensor, XElement> customSerializer = null, string loggerName = null)
    {
        sensorLogging.Value.Sensor(item, sensorName, description, customSerializer, loggerName);
    }

    /// <inheritdoc/>
    public ICompositeSensor CreateCompositeSensor()
    {
        return sensorLogging.Value.CreateCompositeSensor();
    }

    /// <inheritdoc/>
    public IPerformanceSensor CreatePerformanceSensor(string sensorName, string description = null)
    {
        return sensorLogging.Value.CreatePerformanceSensor(sensorName, description);
    }

    /// <inheritdoc/>
    public bool IsSensorEnabled(string sensorName)
    {
        return sensorLogging.Value.IsSensorEnabled(sensorName);
    }

    /// <inheritdoc/>
    public bool IsPerformanceSensorEnabled(string sensorName)
    {
        return sensorLogging.Value.IsPerformanceSensorEnabled(sensorName);
    }

    /// <inheritdoc/>
    public void LogPerformanceMessage(string message)
    {
        // Only performance messages get the context prefix. For example, context "Import" with
        // "took 5 ms" becomes "[Context: Import]took 5 ms".
        message = AddContextToMessageIfExist(message);
        sensorLogging.Value.LogPerformanceMessage(message);
    }

    /// <inheritdoc/>
    public void SetContext(string context)
    {
        asyncLocalString.Value = context;
    }

    /// <inheritdoc/>
    public void ClearContext()
    {
        // Null makes AddContextToMessageIfExist pass messages through unchanged.
        asyncLocalString.Value = null;
    }

    /// <inheritdoc/>
    public void Dispose()
    {
    }

    /// <inheritdoc/>
    public void Enqueue(string traceMessage)
    {
        // When no trace provider was injected, the message is dropped.
        traceProvider?.Value.Enqueue(traceMessage);
    }

    private string AddContextToMessageIfExist(string message)
    {
        // A null, empty or whitespace-only context leaves the message as is.
        return string.IsNullOrWhiteSpace(asyncLocalString.Value) ? message : $"[Context: {asyncLocalString.Value}]{message}";
    }

    public ILogging CreateLogger<TValue>()
    {
        // The new logger shares the same lazy dependencies but has its own async-local context, so
        // a context set here does not carry over.
        return new Logging<TValue>(sensorLogging, traceProvider, sensorManager, performanceSensorManager, loggerFactory);
    }

    public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName)
    {
        // Uses the factory directly, so unlike the text-log path this throws when no factory was
        // injected.
        return loggerFactory.CreateLogger(categoryName);
    }

    public void AddProvider(Microsoft.Extensions.Logging.ILoggerProvider provider)
    {
        // Registers the provider on the shared factory, which also serves every sibling made by
        // CreateLogger<TValue>.
        loggerFactory.AddProvider(provider);
    }
}
