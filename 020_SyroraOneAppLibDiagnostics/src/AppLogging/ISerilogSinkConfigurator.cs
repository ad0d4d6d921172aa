using Serilog;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

/// <summary>
/// Adds a Serilog output sink to a configuration and returns it.
/// </summary>
public interface ISerilogSinkConfigurator
{
    LoggerConfiguration ConfigureSink(LoggerConfiguration loggerConfiguration);
}
