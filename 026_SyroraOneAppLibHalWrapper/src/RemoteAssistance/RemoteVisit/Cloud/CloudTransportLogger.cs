/*
 * Adapts the cloud transport's logger interface to the app's diagnostics logger, and the
 * composition registers it as a singleton. Every message is passed as the single value of a fixed
 * template, so it lands in one structured property instead of being parsed as a template itself.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.RemoteVisit.Cloud;

internal sealed class CloudTransportLogger : GALMERIA.RemoteAssistance.Common.ILogger
{
    private const string Format = "{CloudTransportMessage}";
    private readonly IAppLogger<CloudTransportLogger> _logger;

    public CloudTransportLogger(IAppLogger<CloudTransportLogger> logger)
    {
        _logger = logger;
    }

    public void Debug(string message)
    {
        _logger.Debug(Format, message);
    }

    public void Error(string message)
    {
        _logger.Error(Format, message);
    }

    public void Error(string message, Exception exception)
    {
        _logger.Error(exception, Format, message);
    }

    public void Fatal(string message)
    {
        // This call passes an exception built from the message text; it is created but never
        // thrown, so it carries no stack trace.
        _logger.Fatal(new Exception(message), Format, message);
    }

    public void Warn(string message)
    {
        _logger.Warning(Format, message);
    }

    public void Warn(string message, Exception exception)
    {
        _logger.Warning(exception, Format, message);
    }

    public bool IsDebugEnabled => _logger.IsLevelEnabled(LogLevel.Debug);

    public bool IsErrorEnabled => _logger.IsLevelEnabled(LogLevel.Error);

    public bool IsFatalEnabled => _logger.IsLevelEnabled(LogLevel.Fatal);

    public bool IsWarnEnabled => _logger.IsLevelEnabled(LogLevel.Warning);

    public bool IsInfoEnabled => _logger.IsLevelEnabled(LogLevel.Info);
}
