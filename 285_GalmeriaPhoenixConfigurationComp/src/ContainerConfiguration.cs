/*
 * Registers this assembly's configuration components in a Microsoft dependency injection
 * container, after the Syrora library's own setup under the name "PhoenixConfig" with SQLite data
 * access. Nearly every registration is a singleton built by a factory lambda, so dependencies are
 * resolved when a service is first requested, not in the order they are added here. Backend
 * reader, updater and development-model services are fetched by that same "PhoenixConfig" name.
 * The feature-toggle interfaces all forward to one shared FeatureTogglesService, and the XML file
 * provider also serves as the toggle-logging switch.
 */
namespace Galmeria.Phoenix.Configuration.Composition;

using System;
using System.Net.Http;
using Syrora.MpConfig;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.Core.Composition;
using FeatureTogglesService.FsvmSource;
using FeatureTogglesService.XmlSource;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Configuration.FeatureToggles.Logging;
using Galmeria.Phoenix.Configuration.LegacyHandling;
using Galmeria.Phoenix.Configuration.PortfolioConfiguration;

public sealed class ContainerConfiguration
{
    /// <summary>
    /// Keep the Syrora setup first: the TryAdd registrations below only take effect when no service
    /// of that type has been registered yet, whether by the host before this call or by that setup.
    /// </summary>
    public void Configure(IServiceCollection serviceCollection)
    {
        Syrora.MpConfig.Core.Composition.ContainerConfiguration.Configure(
            serviceCollection,
            "PhoenixConfig", DataAccessorType.SqLite);

        // GetService yields null when no logger factory or message handler is registered, whereas
        // GetRequiredService throws; the CCS provider is registered just below, which works
        // because this lambda runs only on first resolution.
        serviceCollection.AddSingleton<ICapabilitiesService>(
            provider => new CapabilitiesService(
                provider.GetService<ILoggerFactory>(),
                provider.GetRequiredService<ICcsConfigurationProvider>(),
                provider.GetService<HttpMessageHandler>()));
        serviceCollection.AddSingleton<ICcsConfigurationProvider>(
            provider => new FittingSoftwareDormeliaConfigurationProvider(provider.GetService<ILoggerFactory>()));
        serviceCollection.AddSingleton<IQueryComponentConfiguration>(
            provider => new ComponentConfigurationService(
                provider.GetRequiredService<IConfigurationBackendReaderService>("PhoenixConfig"),
                provider.GetRequiredService<IXmlFeatureTogglesProcessor>(),
                provider.GetService<ILoggerFactory>()));
        // Resolving this throws if any of its four query dependencies is absent from the container
        // when it is first requested.
        serviceCollection.AddSingleton<IQueryEndUserSettings>(
            provider => new QueryEndUserSettings(
                provider.GetRequiredService<IQueryComponentConfiguration>(),
                provider.GetRequiredService<IQueryHipcModel>(),
                provider.GetRequiredService<IQueryVariabilityModel>(),
                provider.GetRequiredService<IQueryFeatureTogglesConfiguration>()));
        // The reader and development-model support are mandatory, but the updater comes from
        // GetService and may be passed as null.
        serviceCollection.AddSingleton<IFwUpdatePackageProvider>(
            provider => new FwUpdatePackageProvider(
                provider.GetRequiredService<IConfigurationBackendReaderService>("PhoenixConfig"),
                provider.GetRequiredService<DevelopmentModelSupport>("PhoenixConfig"),
                provider.GetService<IConfigurationBackendUpdaterService>("PhoenixConfig"),
                provider.GetService<ILoggerFactory>()));
        // A host that registers its own IServiceConfigurationProvider before calling Configure
        // keeps it, and the address provider and portfolio service below then receive that
        // provider instead of the appSettings one.
        serviceCollection.TryAddSingleton<IServiceConfigurationProvider>(_ => new AppConfigProvider());
        serviceCollection.AddSingleton<IConfigurationDataAddressProvider>(
            provider => new FittingSoftwareConfigurationDataAddressProvider(
                provider.GetService<IServiceConfigurationProvider>()));

        // Configure services used for working with FeatureToggles
        serviceCollection.AddTransient(typeof(FeatureTogglesService<>));
        // The container builds this type itself, so its constructor dependencies must be
        // resolvable from the same collection.
        serviceCollection.AddSingleton<IFsvmNameMappingSource, EmbeddedResourceFsvmNameMappingSource>();
        serviceCollection.AddSingleton<IFeatureTogglesXmlFileProvider>(provider =>
            new FeatureTogglesXmlFileProvider(provider.GetService<ILoggerFactory>()));
        // Hands back the same singleton as the XML file provider, cast to the logging interface;
        // resolution throws InvalidCastException if the registered file provider does not
        // implement it.
        serviceCollection.AddSingleton<IKnowFeatureToggleLoggingEnabled>(provider =>
            (IKnowFeatureToggleLoggingEnabled)provider.GetService<IFeatureTogglesXmlFileProvider>());
        serviceCollection.AddSingleton<FeatureTogglesService>(
            provider => new FeatureTogglesService(
                provider.GetService<IFsvmNameMappingSource>(),
                provider.GetService<IFeatureTogglesXmlFileProvider>(),
                provider.GetService<IKnowFeatureToggleLoggingEnabled>(),
                provider.GetService<Lazy<IQueryVariabilityModel>>(),
                provider.GetService<ILoggerFactory>()));
        // This and the next registration both return the single FeatureTogglesService instance, so
        // toggle queries and XML toggle processing share its state.
        serviceCollection.AddSingleton<IQueryFeatureTogglesConfiguration>(provider => provider.GetService<FeatureTogglesService>());
        serviceCollection.AddSingleton<IXmlFeatureTogglesProcessor>(provider => provider.GetService<FeatureTogglesService>());

        // Configure ILegacyHandling
        serviceCollection.AddSingleton<ILegacyHandling>(
            provider => new LegacyHandlingService(
                provider.GetRequiredService<IConfigurationBackendReaderService>("PhoenixConfig"),
                provider.GetService<ILoggerFactory>()));

        // Configure PortfolioConfigurationService
        serviceCollection.TryAddSingleton<IFilterPortfolio>(
            provider => new PortfolioConfigurationService(
                provider.GetRequiredService<IConfigurationBackendReaderService>("PhoenixConfig"),
                provider.GetService<IConfigurationDataAddressProvider>(),
                provider.GetService<IPortfolioConfigurationServiceProvider>(),
                provider.GetService<IServiceConfigurationProvider>(),
                provider.GetService<IApplicationVersionProvider>(),
                provider.GetService<DevelopmentModelSupport>("PhoenixConfig"),
                provider.GetService<ILoggerFactory>()));

        // Configure IBrandInfoProvider
        serviceCollection.AddSingleton<IBrandInfoProvider>(
            provider => new FittingSoftwareBrandInfoProvider(
                provider.GetRequiredService<IConfigurationBackendReaderService>("PhoenixConfig")));

        // Configure IConnectionCacheInputProvider
        serviceCollection.AddSingleton<IConnectionCacheInputProvider>(
            provider => new FittingConnectionCacheInputProvider());
    }
}
