/*
 * Adapts the analytics library's logger interface onto the app logger. Every message is sent
 * through one structured template, and library levels are mapped to app levels.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;
using Galmeria.DataDriven.Analytics.Base.Logging;

namespace Syrora.OneApp.Lib.LogPoints.Core.Configuration;

internal sealed class AnalyticsLogger : ILogger
{
    /// <summary>
    /// A single named placeholder makes each message a structured AnalyticsMessage property, rather
    /// than text parsed as a template.
    /// </summary>
    private const string Format = "{AnalyticsMessage}";
    private readonly IAppLogger<AnalyticsLogger> _logger;

    public AnalyticsLogger(IAppLogger<AnalyticsLogger> logger)
    {
        _logger = logger;
    }

    public void Log(global::Galmeria.DataDriven.Analytics.Base.Logging.LogLevel level, string message)
    {
        // Any level not listed here falls out of the switch and is not logged.
        switch (level)
        {
            // Debug messages are raised to Information on the app logger.
            case global::Galmeria.DataDriven.Analytics.Base.Logging.LogLevel.Debug:
                _logger.Information(Format, new object[] { message });
                break;
            case global::Galmeria.DataDriven.Analytics.Base.Logging.LogLevel.Info:
                _logger.Information(Format, new object[] { message });
                break;
            case global::Galmeria.DataDriven.Analytics.Base.Logging.LogLevel.Warning:
                _logger.Warning(Format, new object[] { message });
                break;
            case global::Galmeria.DataDriven.Analytics.Base.Logging.LogLevel.Error:
                _logger.Error(Format, new object[] { message });
                break;
            // None is logged at Error, the same as Error.
            case global::Galmeria.DataDriven.Analytics.Base.Logging.LogLevel.None:
                _logger.Error(Format, new object[] { message });
                break;
        }
    }

    /// <summary>
    /// Exceptions are always logged at Fatal, with their message also captured as a property.
    /// </summary>
    public void LogException(System.Exception exception) => _logger.Fatal(exception, "Fatal exception {Message}", new object[] { exception.Message });

    public bool IsEnabled
    {
        // This depends only on whether Error is enabled in the app logger and is unrelated to the
        // fixed LogLevel below.
        get { return _logger.IsLevelEnabled(global::Syrora.OneApp.Lib.Diagnostics.Contracts.Enums.LogLevel.Error); }
    }

    /// <summary>
    /// The value is fixed at Warning, whatever the app logger's settings are.
    /// </summary>
    public global::Galmeria.DataDriven.Analytics.Base.Logging.LogLevel LogLevel => global::Galmeria.DataDriven.Analytics.Base.Logging.LogLevel.Warning;
}
