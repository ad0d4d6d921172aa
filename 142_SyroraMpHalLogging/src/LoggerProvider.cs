using Syrora.MpHal.LoggingInterface;
using Microsoft.Extensions.Logging;
using ILogger = Syrora.MpHal.LoggingInterface.ILogger;
using ILoggerProvider = Syrora.MpHal.LoggingInterface.ILoggerProvider;

namespace Syrora.MpHal.Logging;

/// <summary>
/// Logger Provider
/// </summary>
/// <seealso cref="ILoggerProvider" />
public sealed class LoggerProvider : ILoggerProvider
{
    private readonly ISensorLogging? sensorLogging;
    private Microsoft.Extensions.Logging.ILoggerFactory? loggerFactory;
    private bool disposed = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="LoggerProvider"/> class.
    /// </summary>
    /// <param name="loggerFactory">The logger factory.</param>
    /// <param name="sensorLogging">The sensor logging.</param>
    public LoggerProvider(Microsoft.Extensions.Logging.ILoggerFactory? loggerFactory = null, ISensorLogging? sensorLogging = null)
    {
        this.sensorLogging = sensorLogging;
        this.loggerFactory = loggerFactory;
    }

    /// <summary>
    /// Gets the logger.
    /// </summary>
    /// <param name="name">The name.</param>
    public ILogger GetLogger(string name)
    {
        try
        {
            // When no factory is set, this gives null, and the wrapper then substitutes the no-op
            // logger.
            var microsoftLogger = loggerFactory?.CreateLogger(name);
            return new LoggerWrapper(microsoftLogger, sensorLogging);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }

        // Reached only when creating the logger or the wrapper threw.
        return new NullLogger();
    }

    /// <summary>
    /// Gets the logger.
    /// </summary>
    public ILogger GetLogger<T>()
    {
        try
        {
            var microsoftLogger = loggerFactory?.CreateLogger<T>();
            return new LoggerWrapper(microsoftLogger, sensorLogging);
        }
        catch (Exception)
        {
            // there is nothing we can do!
        }

        return new NullLogger();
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
    private void Dispose(bool disposing)
    {
        // The guard makes a second Dispose harmless: the factory is disposed at most once.
        if (!this.disposed)
        {
            if (disposing)
            {
                loggerFactory?.Dispose();
                // Clearing the field means later GetLogger calls return wrappers around the no-op
                // logger instead of using a disposed factory.
                loggerFactory = null;
            }
        }

        disposed = true;
    }
}
