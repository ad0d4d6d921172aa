/*
 * Sends Serilog output to the Android log, using the configured minimum level and message
 * template. It returns the resulting configuration so callers can keep chaining.
 */
using Serilog;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

public sealed class PlatfomSinkConfigurator : ISerilogSinkConfigurator
{
    private readonly ILoggerParameterProvider _parameterProvider;

    public PlatfomSinkConfigurator(ILoggerParameterProvider parameterProvider)
    {
        _parameterProvider = parameterProvider;
    }

    public Serilog.LoggerConfiguration ConfigureSink(Serilog.LoggerConfiguration loggerConfiguration)
    {
        var androidLogConfiguration = loggerConfiguration.WriteTo;
        var logConfiguration = androidLogConfiguration.AndroidLog(_parameterProvider.MinimumLevel,
            outputTemplate: _parameterProvider.MessageTemplate);

        return logConfiguration;
    }
}
