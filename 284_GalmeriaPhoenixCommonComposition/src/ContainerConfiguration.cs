/*
 * Registers the logging, tracing, sensor and usage-logging services in a Microsoft
 * dependency-injection collection. Most entries are singletons built by factory lambdas, which run
 * only when a service is first resolved, so the order of registration here does not matter. Many
 * constructor arguments are wrapped in Lazy<T>, which defers building each dependency until it is
 * used. GetService hands the constructor null when nothing is registered, while GetRequiredService
 * throws.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.DataDriven.Analytics;

namespace Galmeria.Phoenix.Common.Composition.Windows
{        
    /// <summary>
    /// Container configuration that registers the logging and usage logging services.
    /// </summary>
    public sealed class ContainerConfiguration
    {
        /// <summary>
        /// Configures the specified service collection so it holds the required container configuration.
        /// </summary>
        /// <param name="serviceCollection">The service collection to configure.</param>

        public void Configure(IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton(typeof(ILogging<>), typeof(Logging<>));
            // Logging<> backs both interfaces, but each registration keeps its own cache, so
            // ILogging<T> and ILogger<T> resolve to different instances for the same T.
            serviceCollection.AddSingleton(typeof(Microsoft.Extensions.Logging.ILogger<>), typeof(Logging<>));
            // This needs the Microsoft ILoggerFactory registered below, and that factory takes a
            // Lazy of this manager, so the Lazy wrapper is what keeps resolution from looping.
            serviceCollection.AddSingleton<IPerformanceSensorManager>(provider => new PerformanceSensorManagerImplementation(provider.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>(), null));
            serviceCollection.AddSingleton<ISensorManager>(provider => new SensorManagerImplementation(provider.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>(), null));
            // Each of these two factories builds its own TraceProvider, so ITraceProvider and
            // ILogFileProvider do not share state.
            serviceCollection.AddSingleton<ITraceProvider>(provider => new TraceProvider(provider.GetService<ITraceLogConfiguration>()));
            serviceCollection.AddSingleton<ILogFileProvider>(provider => new TraceProvider(provider.GetService<ITraceLogConfiguration>()));
            serviceCollection.AddSingleton<IOFULogging>(provider => new OFULogging());
            // ILoggingConfigurationProvider is transient, so this cache holds a separate provider
            // instance from the other singletons that take one.
            serviceCollection.AddSingleton<Galmeria.Phoenix.ApplicationService.LoggingService.ILogLevelCache>(provider => new LogLevelCache(
                                                        provider.GetService<ILoggingConfiguration>(),
                                                        provider.GetRequiredService<ILoggingConfigurationProvider>()));
            // LoggerFactory takes Lazy<ISensorLogging>, and SensorLogging takes
            // Lazy<ILoggerFactory>; without the Lazy wrappers each would need the other to be
            // built first. The Microsoft registration below constructs a second, separate
            // LoggerFactory.
            serviceCollection.AddSingleton<ILoggerFactory>(provider => new LoggerFactory(
                provider.GetService<Lazy<ILogLevelCache>>(),
                provider.GetService<Lazy<ISensorLogging>>(),
                provider.GetService<Lazy<ITraceProvider>>(),
                provider.GetService<Lazy<ISensorManager>>(),
                provider.GetService<Lazy<IPerformanceSensorManager>>()));

            // Add Microsoft ILoggerFactory
            serviceCollection.AddSingleton<Microsoft.Extensions.Logging.ILoggerFactory>(provider => new LoggerFactory(
                provider.GetService<Lazy<ILogLevelCache>>(),
                provider.GetService<Lazy<ISensorLogging>>(),
                provider.GetService<Lazy<ITraceProvider>>(),
                provider.GetService<Lazy<ISensorManager>>(),
                provider.GetService<Lazy<IPerformanceSensorManager>>()));

            // As a singleton, this configuration captures one provider instance for its whole
            // lifetime.
            serviceCollection.AddSingleton<ILoggingConfiguration>(provider => new LoggingConfiguration(
                                                                        provider.GetRequiredService<ILoggingConfigurationProvider>()));

            // Transient, so every resolution, including each factory lambda above, creates a new
            // provider.
            serviceCollection.AddTransient<ILoggingConfigurationProvider>(
                    provider => new LoggingConfigurationProvider());

            serviceCollection.AddSingleton<ILoggingConfigurator>(provider => new LoggingConfigurator(provider.GetRequiredService<ILoggingConfigurationProvider>()));
            // Transient, so each consumer gets a new SensorLogging, while its lazily resolved
            // dependencies are the shared singletons.
            serviceCollection.AddTransient<ISensorLogging>(provider => new SensorLogging(
                    provider.GetService<Lazy<ISensorManager>>(),
                    provider.GetService<Lazy<IPerformanceSensorManager>>(),
                    provider.GetService<Lazy<ILoggerFactory>>(),
                    provider.GetService<Lazy<ISensorSerializer>>()
                ));
            // IEventStorageFactory and IAnonymizer are registered just below, which works because
            // this lambda runs only at resolution.
            serviceCollection.AddSingleton<IApplicationUsageLogging>(provider => new ApplicationUsageLogging(
                provider.GetRequiredService<IEventStorageFactory>(),
                provider.GetRequiredService<IAnonymizer>(),
                provider.GetService<Lazy<ILogging<ApplicationUsageLogging>>>()));
            serviceCollection.AddSingleton<IAnonymizer>(provider => new Anonymizer());
            serviceCollection.AddSingleton<IEventStorageFactory>(provider => new EventStorageFactory(provider.GetService<Lazy<ILogging<EventStorageFactory>>>()));
            // Sensor events go through the single shared usage-logging instance.
            serviceCollection.AddSingleton<IPerformanceGodzillaSensorFactory>(provider => new PerformanceGodzillaSensorFactory(provider.GetRequiredService<IApplicationUsageLogging>()));
            // The container picks the constructor and supplies its arguments itself.
            serviceCollection.AddTransient<IListKnownGodzillaEvents, GodzillaEventListProvider>();
            serviceCollection.AddSingleton<IPhoenixApplicationSettings, PhoenixApplicationSettings>();
        }
    }
}
