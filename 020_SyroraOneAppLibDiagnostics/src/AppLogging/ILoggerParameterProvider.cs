/*
 * Settings read by Serilog setup: the minimum level, message template, log file count and size,
 * directory name, and enrichment and thread property names.
 */
namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

public interface ILoggerParameterProvider
{
    Serilog.Events.LogEventLevel MinimumLevel { get; }

    string MessageTemplate { get; }

    int FileCount { get; }

    long FileSize { get; }

    string LogDirectoryName { get; }

    string AppEnrichmentName { get; }

    string AppEnrichmentValue { get; }
    
    string ThreadIdName { get; }
}
