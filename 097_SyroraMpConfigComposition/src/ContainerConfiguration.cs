/*
 * Registers the MpConfig query, resolver and package-update services in a dependency injection
 * container, after the core configuration has set up the backend under one instance name. Each
 * registration is a factory lambda, so nothing is built here. Objects are created on first
 * resolution, which means registration order does not matter even where a service is added below
 * the code that consumes it. Most resolvers and model services share one DocumentRetrieval
 * singleton, which is built over the named backend reader and updater services. Required
 * dependencies are fetched with GetRequiredService and throw at resolution time if they are
 * absent, while the logger factory and the unnamed configuration providers are fetched with
 * GetService and may be null.
 */
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.HipcModel;
using Syrora.MpConfig.HardwareAbstractionModel;
using Syrora.MpConfig.VariabilityModel;
using Syrora.MpConfig.PackageUpdates;
using Syrora.MpConfig.ConstantsModel;

namespace Syrora.MpConfig.Composition
{
    /// <summary>
    /// Holds no state, and Configure is its only member. Configure only adds descriptors to the
    /// collection, so it must run before the service provider is built; registrations added after
    /// that point are not seen by that provider.
    /// </summary>
    public static class ContainerConfiguration
    {
        /// <summary>
        /// Defaults to the SQLite accessor (the store the core configuration registers) when the
        /// caller passes no accessor type. The value is passed on unchanged to the core configuration.
        /// </summary>
        public static void Configure(IServiceCollection serviceCollection, DataAccessorType accessorType = DataAccessorType.SqLite)
        {
            // One variable feeds both the core configuration call and every named lookup below.
            // The reader, updater, PCS and development-model services are therefore requested
            // under the same name that was handed to the core configuration, and changing this
            // value changes both sides together.
            var instanceName = "MpConfig";
            // Core registrations go into the collection first. Every call below uses Add rather
            // than TryAdd, so if a service type is registered both there and here, a request for a
            // single instance resolves to the entry added here.
            Syrora.MpConfig.Core.Composition.ContainerConfiguration.Configure(serviceCollection, instanceName, accessorType);

            // Both package updaters receive the same named reader and updater pair and the single
            // IRemotePackageProvider, so they work through shared instances.
            // IRemotePackageProvider is registered further down, which still works because this
            // lambda only runs when the updater is first resolved.
            serviceCollection.AddSingleton<IHiidPackageUpdater>(provider => new HiidPackageUpdater(provider.GetRequiredService<IConfigurationBackendReaderService>(instanceName),
                                                                                                        provider.GetRequiredService<IConfigurationBackendUpdaterService>(instanceName),
                                                                                                        provider.GetRequiredService<IRemotePackageProvider>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Built like the HIID updater from the same four dependencies. As a separate singleton
            // it is its own instance, but it shares the reader, the updater and the remote
            // provider with the HIID updater.
            serviceCollection.AddSingleton<IReleasePackageUpdater>(provider => new ReleasePackageUpdater(provider.GetRequiredService<IConfigurationBackendReaderService>(instanceName), 
                                                                                                        provider.GetRequiredService<IConfigurationBackendUpdaterService>(instanceName),
                                                                                                        provider.GetRequiredService<IRemotePackageProvider>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // The named PCS query and configuration providers are required. Resolving either
            // updater above therefore throws if these providers cannot be resolved under the
            // instance name.
            serviceCollection.AddSingleton<IRemotePackageProvider>(provider => new RemotePackageProvider(provider.GetRequiredService<IPcsQueryProvider>(instanceName),
                                                                                                        provider.GetRequiredService<IPcsConfigurationProvider>(instanceName),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Needs DocumentRetrieval and UtlServiceContractsResolver, which are registered below
            // under their concrete types. That is why the concrete classes are requested here
            // rather than interfaces.
            serviceCollection.AddSingleton<IUtlContractsUpdater>(provider => new UtlContractsUpdater(provider.GetRequiredService<IConfigurationBackendReaderService>(instanceName),
                                                                                                        provider.GetRequiredService<IConfigurationBackendUpdaterService>(instanceName),
                                                                                                        provider.GetRequiredService<IRemotePackageProvider>(),
                                                                                                        provider.GetRequiredService<IPcsQueryProvider>(instanceName),
                                                                                                        provider.GetRequiredService<DocumentRetrieval>(),
                                                                                                        provider.GetRequiredService<UtlServiceContractsResolver>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // The constants configuration provider, the variability model and the service
            // configuration provider are optional, and the service receives null for any of them
            // that is not registered. The variability model it gets is the singleton registered
            // below. VariabilityModelService takes no constants model, so the two services do not
            // depend on each other in a cycle.
            serviceCollection.AddSingleton<IQueryConstantsModel>(provider => new ConstantsModelService(provider.GetRequiredService<IConfigurationBackendReaderService>(instanceName),
                                                                                                        provider.GetRequiredService<IConfigurationBackendUpdaterService>(instanceName),
                                                                                                        provider.GetService<IConstantsModelServiceConfigurationProvider>(),
                                                                                                        provider.GetService<IQueryVariabilityModel>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(),
                                                                                                        provider.GetService<IServiceConfigurationProvider>()));

            // No explicit service type is given, so the lambda's return type makes
            // DocumentRetrieval itself the service type, and consumers must request the class.
            // This one instance is passed to every resolver, conversion and model service below
            // that asks for it, so any state it holds is shared by all of them.
            serviceCollection.AddSingleton(provider => new DocumentRetrieval(provider.GetRequiredService<IConfigurationBackendReaderService>(instanceName),
                                                                             provider.GetRequiredService<IConfigurationBackendUpdaterService>(instanceName),
                                                                             provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(),
                                                                             provider.GetService<IServiceConfigurationProvider>(),
                                                                             provider.GetService<ICacheConfigurationProvider>()));

            // Registered by its concrete type as well. It requires the DevelopmentModelSupport
            // resolved under the instance name, and resolution throws if that cannot be found.
            serviceCollection.AddSingleton(provider => new DevelopmentModelDetailsResolver(provider.GetRequiredService<DocumentRetrieval>(), provider.GetRequiredService<DevelopmentModelSupport>(instanceName), provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // This is the only transient registration here, so each resolution builds a new
            // HardwareAbstractionModelService. Eight of its nine arguments are singletons
            // registered in this method. For example, resolving the interface twice gives two
            // service objects over the same DocumentRetrieval, resolvers and conversions. A
            // singleton that takes this interface keeps only the one instance it received.
            serviceCollection.AddTransient<IQueryHardwareAbstractionModel>(provider => new HardwareAbstractionModelService(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                                                    provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(),
                                                                                                                    provider.GetRequiredService<HipcResolver>(),
                                                                                                                    provider.GetRequiredService<HiidResolver>(),
                                                                                                                    provider.GetRequiredService<UtlServiceContractsResolver>(),
                                                                                                                    provider.GetRequiredService<BrandingRestrictions>(),
                                                                                                                    provider.GetRequiredService<HipcToHiidConversion>(),
                                                                                                                    provider.GetRequiredService<HiidToHipcConversion>(),
                                                                                                                    provider.GetRequiredService<DevelopmentModelDetailsResolver>()));

            // The explicit generic argument is the constructed class, so this resolver can only be
            // requested as HiidResolver.
            serviceCollection.AddSingleton<HiidResolver>(provider => new HiidResolver(provider.GetRequiredService<DocumentRetrieval>()));

            // Follows the same concrete-type pattern as the HIID resolver, with an optional logger
            // factory added.
            serviceCollection.AddSingleton<HipcResolver>(provider => new HipcResolver(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                    provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Shared by the contracts updater and the hardware abstraction service, so both of
            // them see one resolver instance.
            serviceCollection.AddSingleton<UtlServiceContractsResolver>(provider => new UtlServiceContractsResolver(provider.GetRequiredService<DocumentRetrieval>()));

            // HipcModelService, PhoenixAccessSupport, QueryBrandPackage and the hardware
            // abstraction service all receive this one instance.
            serviceCollection.AddSingleton<BrandingRestrictions>(provider => new BrandingRestrictions(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Requested by HiidToHipcConversion, HipcModelService and PhoenixAccessSupport.
            // HipcToHiidConversion does not take it.
            serviceCollection.AddSingleton<HardwarePlatformResolver>(provider => new HardwarePlatformResolver(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                                                provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Requires both the platform resolver and the named DevelopmentModelSupport.
            // HipcToHiidConversion, by contrast, takes only DocumentRetrieval and logging.
            serviceCollection.AddSingleton<HiidToHipcConversion>(provider => new HiidToHipcConversion(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                                        provider.GetRequiredService<HardwarePlatformResolver>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(),
                                                                                                        provider.GetRequiredService<DevelopmentModelSupport>(instanceName)));

            // IFilterPortfolio is optional and arrives as null when it is not registered.
            // HipcToHiidConversion is registered after this factory, but it is still found because
            // this lambda runs only when IQueryHipcModel is first resolved.
            serviceCollection.AddSingleton<IQueryHipcModel>(provider => new HipcModelService(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                            provider.GetRequiredService<HardwarePlatformResolver>(),
                                                                                            provider.GetRequiredService<BrandingRestrictions>(),
                                                                                            provider.GetRequiredService<HiidToHipcConversion>(),
                                                                                            provider.GetRequiredService<HipcToHiidConversion>(),
                                                                                            provider.GetRequiredService<DevelopmentModelDetailsResolver>(),
                                                                                            provider.GetRequiredService<DevelopmentModelSupport>(instanceName),
                                                                                            provider.GetService<IFilterPortfolio>(),
                                                                                            provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Depends only on DocumentRetrieval and an optional logger factory, so it can be built
            // without the platform resolver or the development model support.
            serviceCollection.AddSingleton<HipcToHiidConversion>(provider => new HipcToHiidConversion(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Both configuration providers are optional, and the service receives null for any of
            // them that is not registered.
            serviceCollection.AddSingleton<IQueryMaturityToggles>(provider => new MaturityToggleService(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(),
                                                                                                        provider.GetService<IServiceConfigurationProvider>(),
                                                                                                        provider.GetService<IMaturityTogglesConfigurationProvider>()));

            // Shares the branding, platform and HIID-to-HIPC conversion singletons with
            // HipcModelService, so both services work on the same resolver instances.
            serviceCollection.AddSingleton<IPhoenixAccessSupport>(provider => new PhoenixAccessSupport(provider.GetRequiredService<DocumentRetrieval>(),
                                                                                                        provider.GetRequiredService<HardwarePlatformResolver>(),
                                                                                                        provider.GetRequiredService<BrandingRestrictions>(),
                                                                                                        provider.GetRequiredService<HiidToHipcConversion>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // This is the singleton that ConstantsModelService receives when its factory asks for
            // IQueryVariabilityModel. The brand info and configuration providers are optional and
            // may be null.
            serviceCollection.AddSingleton<IQueryVariabilityModel>(provider => new VariabilityModelService(provider.GetRequiredService<IConfigurationBackendReaderService>(instanceName),
                                                                                                        provider.GetRequiredService<IConfigurationBackendUpdaterService>(instanceName),
                                                                                                        provider.GetService<IVariabilityModelServiceConfigurationProvider>(),
                                                                                                        provider.GetService<IBrandInfoProvider>(),
                                                                                                        provider.GetService<IServiceConfigurationProvider>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Wraps only the shared BrandingRestrictions, so it works from the same branding
            // instance as the model services.
            serviceCollection.AddSingleton<IQueryBrandPackage>(provider => new QueryBrandPackage(provider.GetRequiredService<BrandingRestrictions>(),
                                                                                             provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));
        
            // Takes the named PCS configuration provider and a required IHttpClientFactory.
            // Resolution throws if the container holds no IHttpClientFactory.
            serviceCollection.AddSingleton<IConnectionChecker>(provider => new ConnectionChecker(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName),
                                                                                                provider.GetRequiredService<System.Net.Http.IHttpClientFactory>(),
                                                                                                provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // The connection checker is requested with GetService, so it is optional for this
            // factory, even though an implementation is registered just above. The package cache
            // is required and is added by the next registration.
            serviceCollection.AddSingleton<IDeviceDataUpdatePackageProvider>(provider => new DeviceDataUpdatePackageProvider(provider.GetRequiredService<IRemotePackageProvider>(),
                                                                                                        provider.GetRequiredService<IPcsQueryProvider>(instanceName),
                                                                                                        provider.GetRequiredService<IDduPackageCache>(),
                                                                                                        provider.GetService<IConnectionChecker>(),
                                                                                                        provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Resolves all three dependencies with GetService rather than GetRequiredService,
            // including the address provider, which is looked up by the instance name.
            serviceCollection.AddSingleton<IDduPackageCache>(provider => new DduPackageCache(provider.GetService<IConfigurationDataAddressProvider>(instanceName),
                                                                                             provider.GetService<IDduPackageCacheConfiguration>(),
                                                                                             provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()));
        }
    }
}
