/*
 * Adds a rolling file sink under the app log directory, unless the file count or size settings
 * disable it.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Serilog;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

public sealed class FileSinkConfigurator : ISerilogSinkConfigurator
{
    private readonly ILoggerParameterProvider _parameterProvider;
    private readonly ILogFilesDirectoryProvider _loggerDirectory;

    public FileSinkConfigurator(ILoggerParameterProvider parameterProvider, ILogFilesDirectoryProvider loggerDirectory)
    {
        _parameterProvider = parameterProvider;
        _loggerDirectory = loggerDirectory;
    }

    public LoggerConfiguration ConfigureSink(LoggerConfiguration loggerConfiguration)
    {
        // A zero or negative count or size turns file logging off by returning the configuration
        // unchanged.
        if (_parameterProvider.FileCount <= 0 || _parameterProvider.FileSize <= 0)
        {
            return loggerConfiguration;
        }

        var appLoggerDirectory = _loggerDirectory.GetAppLoggerDirectory();
        // With daily rolling the date is inserted before the extension, giving names like
        // log-yyyyMMdd.log, and size-based rolls add a numeric suffix.
        var logFilePath = Path.Combine(appLoggerDirectory, "log-.log");

        return loggerConfiguration
            .WriteTo.File(logFilePath,
                _parameterProvider.MinimumLevel,
                _parameterProvider.MessageTemplate,
                fileSizeLimitBytes: _parameterProvider.FileSize,
                rollingInterval: RollingInterval.Day,
                rollOnFileSizeLimit: true,
                retainedFileCountLimit: _parameterProvider.FileCount);
    }
}
