/*
 * Derives all logger settings once, in the constructor, from the app configuration, so later
 * configuration changes are not seen by this instance. The minimum level name is parsed into the
 * app's LogLevel and then mapped to Serilog's level. The directory name and enrichment value come
 * from the app brand and type.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

internal sealed class LoggerParameterProvider : ILoggerParameterProvider
{
    public LoggerParameterProvider(IAppConfiguration appConfiguration)
    {
        var appType = appConfiguration.ApplicationType;
        var appBrand = appConfiguration.ApplicationBrand;

        MinimumLevel = GetMinimumLogLevel(appConfiguration.LogMinimumLevel);
        FileCount = appConfiguration.LogFileCount;
        FileSize = appConfiguration.LogFileSize;
        // For brand "B" and type "T" the directory name is "B.T.logs".
        LogDirectoryName = $"{appBrand}.{appType}.logs";
        ThreadIdName = "ThreadId";
        MessageTemplate =
            $"{{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz}} [{{Level}}] [{appBrand}][Thread: {{{ThreadIdName}}}] ({{Scope}} {{SourceContext}} {{SourceMethod}}) {{Message}}{{NewLine}}{{Exception}}";
        AppEnrichmentName = "app";
        AppEnrichmentValue = appType;
    }

    // Logger settings

    public Serilog.Events.LogEventLevel MinimumLevel { get; }

    public int FileCount { get; }

    public long FileSize { get; }

    public string LogDirectoryName { get; }

    public string MessageTemplate { get; }

    public string AppEnrichmentName { get; }

    public string AppEnrichmentValue { get; }
    
    public string ThreadIdName { get; }

    // Private Methods

    private static Serilog.Events.LogEventLevel GetMinimumLogLevel(string logLevel)
    {
        // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown level
        // name, so a bad configured value fails construction.
        var unifiedLoggingLogLevel = Enum.Parse<LogLevel>(logLevel);
        var serilogLogEventLevel = unifiedLoggingLogLevel.ToSerilogLogEventLevel();
        return serilogLogEventLevel;
    }
}
