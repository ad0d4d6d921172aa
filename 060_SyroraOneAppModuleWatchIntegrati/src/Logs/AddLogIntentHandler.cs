using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Logs;

/// <summary>
/// Handles AddLogIntents.
/// </summary>
public sealed class AddLogIntentHandler : WatchIntentHandlerBase<AddLogRequest>
{
    private IAppLogger<AddLogIntentHandler> _logger;
        
    /// <summary>
    /// A structured template with a single placeholder keeps the message text from the watch from
    /// being read as a format string.
    /// </summary>
    private const string LogFormat = "{log}";
        
    /// <summary>
    /// <see cref="AddLogIntentHandler"/> constructor.
    /// </summary>
    /// <param name="logger">Logger instance for logging into the Application log.</param>
    public AddLogIntentHandler(IAppLogger<AddLogIntentHandler> logger)
    {
        _logger = logger;
    }
        
    /// <summary>
    /// Writes the log message to the application log.
    /// </summary>
    /// <param name="requestData">Request carrying the message and its log level.</param>
    protected override Task Handle(AddLogRequest requestData)
    {
        // The tag is added at the front so entries that came from the watch can be told apart from
        // the app's own log lines.
        var messageWithTag = LogConstants.LogTag + requestData.Message;
            
        switch (requestData.Level)
        {
            // Notice (the lowest level) falls through to Debug, so those messages from the watch are written at
            // debug level.
            case LogLevel.Notice:
            case LogLevel.Debug: _logger.Debug(LogFormat, messageWithTag);
                break;
            case LogLevel.Information: _logger.Information(LogFormat, messageWithTag);
                break;
            case LogLevel.Warning: _logger.Warning(LogFormat, messageWithTag);
                break;
            case LogLevel.Error: _logger.Error(LogFormat, messageWithTag);
                break;
            // Fatal entries get a new exception that wraps the message, so they carry an exception
            // object like other fatal logs. The exception is created but never thrown.
            case LogLevel.Fatal: _logger.Fatal(new AppleWatchException(messageWithTag), LogFormat, messageWithTag);
                break;
            // Any level not listed above is dropped without being logged.
            default: break;
        }
            
        return Task.CompletedTask;
    }
}
