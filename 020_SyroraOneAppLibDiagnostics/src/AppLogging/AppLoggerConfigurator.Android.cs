/*
 * Builds the process-wide Serilog logger once and assigns it to Log.Logger. CreateLogger adds
 * enrichers for log context, managed thread id and a fixed app property, then a masking enricher
 * unless sensitive data may be logged, then every injected sink configurator, and finally the
 * minimum level. The _isInitialized flag makes every later call to EnsureLoggerConfigured do
 * nothing.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

public sealed class AppLoggerConfigurator : IAppLoggerConfigurator
{
    private readonly IEnumerable<ISerilogSinkConfigurator> _serilogSinkConfigurators;
    private readonly IAppConfiguration _appConfiguration;
    private readonly ILoggerParameterProvider _parameterProvider;
    private readonly IEnumerable<ILogSensitiveDataMasker> _logSensitiveDataMaskers;
    /// <summary>
    /// Set only after Log.Logger has been assigned, so if CreateLogger throws, the next call tries
    /// again.
    /// </summary>
    private bool _isInitialized;

    public AppLoggerConfigurator(IEnumerable<ISerilogSinkConfigurator> serilogSinkConfigurators,
        IAppConfiguration appConfiguration, ILoggerParameterProvider parameterProvider,
        IEnumerable<ILogSensitiveDataMasker> logSensitiveDataMaskers)
    {
        _serilogSinkConfigurators = serilogSinkConfigurators;
        _appConfiguration = appConfiguration;
        _parameterProvider = parameterProvider;
        _logSensitiveDataMaskers = logSensitiveDataMaskers;
    }

    public void EnsureLoggerConfigured()
    {
        if (!_isInitialized)
        {
            Log.Logger = CreateLogger();
            _isInitialized = true;
        }
    }

    private ILogger CreateLogger()
    {
        var loggerConfiguration = new LoggerConfiguration();

        loggerConfiguration = Enrich(loggerConfiguration);

        loggerConfiguration = MaskSensitiveData(loggerConfiguration);

        // Aggregate passes the configuration through each sink configurator in enumeration order,
        // each receiving the previous result; with no configurators no sink is added and events go
        // nowhere.
        loggerConfiguration = _serilogSinkConfigurators.Aggregate(loggerConfiguration,
            (configuration, configurator) => { return configurator.ConfigureSink(configuration); });

        loggerConfiguration = ConfigureLogLevel(loggerConfiguration);

        return loggerConfiguration.CreateLogger();
    }

    private LoggerConfiguration ConfigureLogLevel(LoggerConfiguration configuration)
    {
        return configuration.MinimumLevel
            .Is(_parameterProvider.MinimumLevel);
    }

    private LoggerConfiguration Enrich(LoggerConfiguration loggerConfiguration)
    {
        return loggerConfiguration.Enrich
            .FromLogContext()
            .Enrich.With(new ThreadIdEnricher(_parameterProvider.ThreadIdName))
            .Enrich.WithProperty(_parameterProvider.AppEnrichmentName, _parameterProvider.AppEnrichmentValue, false);
    }

    private LoggerConfiguration MaskSensitiveData(LoggerConfiguration loggerConfiguration)
    {
        // When sensitive data may be logged no masker runs; otherwise one enricher receives all
        // maskers together.
        if (_appConfiguration.EnableLoggingSensitiveData)
        {
            return loggerConfiguration;
        }

        // Added after the other enrichers, so it sees the properties they attached.
        return loggerConfiguration.Enrich.With(new SensitiveDataEnricher(_logSensitiveDataMaskers));
    }

    private sealed class ThreadIdEnricher : ILogEventEnricher
    {
        private readonly string _threadIdPropertyName;

        public ThreadIdEnricher(string threadIdPropertyName)
        {
            _threadIdPropertyName = threadIdPropertyName;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var threadIdProperty =
                new LogEventProperty(_threadIdPropertyName,
                    new ScalarValue(Environment.CurrentManagedThreadId)
                );
            // AddPropertyIfAbsent keeps a thread id property already present, for example one
            // pushed through the log context, and records the managed id of the thread writing the
            // event.
            logEvent.AddPropertyIfAbsent(threadIdProperty);
        }
    }
}
