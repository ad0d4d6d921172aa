/*
 * Registers the connection manager's services in a Microsoft dependency-injection collection, each
 * through a factory lambda that resolves its dependencies only when the service is first
 * requested. The chip service, logger provider, logger, HIID transformation engine and UTL
 * contract provider are consumed here but not registered, so they must be added to the same
 * collection before these services are resolved. Because the lambdas run lazily, the order of
 * these registrations does not matter for resolution; it matters only for the six validation
 * handlers, whose order GetServices keeps.
 */
namespace Syrora.MpHal.HIConnectionManager.Composition
{
    using System.Linq;
    using HIStateValidation;
    using Microsoft.Extensions.DependencyInjection;

    /// <inheritdoc />
    public sealed class ContainerConfiguration
    {
        /// <inheritdoc />
        public void Configure(IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IHiConnectionEventCallbackHandlerFactory>(provider => new HiConnectionEventCallbackHandlerFactory(provider.GetRequiredService<MpHal.LoggingInterface.ILoggerProvider>()));
            serviceCollection.AddSingleton<IDetectionEventCallbackHandlerFactory>(_ => new DetectionEventCallbackHandlerFactory());
            // Depends on the port advertisement callback factory registered further down; this
            // works because the lambda only runs when the detection controller factory is first
            // requested, after all registrations are in place.
            serviceCollection.AddSingleton<IDetectionControllerFactory>(provider =>
                new DetectionControllerFactory(provider.GetRequiredService<ChipService.IChipService>(),
                    provider.GetRequiredService<IPortAdvertisementCallbackFactory>(),
                    provider.GetRequiredService<MpHal.LoggingInterface.ILoggerProvider>()));
            serviceCollection.AddSingleton<IBondingServiceClient>(provider => new BondingServiceClient(provider.GetRequiredService<MpHal.LoggingInterface.ILogger<BondingServiceClient>>(),
                provider.GetRequiredService<ChipService.IChipService>()));

            // Registered as transient, yet the singleton connection manager below resolves it
            // once, so that manager keeps a single controller for its lifetime.
            serviceCollection.AddTransient<IHIStateValidationController>(provider => new HIStateValidationController(provider.GetRequiredService<MpHal.LoggingInterface.ILogger<HIStateValidationController>>(),
                provider.GetRequiredService<IHIStateValidationHandlerFactory>()));

            // All six handlers share one service type, so they can only be retrieved together
            // through GetServices, in this registration order; the factory then picks each one by
            // its concrete type.
            serviceCollection.AddTransient<IHIStateValidationHandler<HIStateValidationArgs>>(_ => new SoftwareRevisionStringValidationHandler());
            serviceCollection.AddTransient<IHIStateValidationHandler<HIStateValidationArgs>>(_ => new FittingIdValidationHandler());
            serviceCollection.AddTransient<IHIStateValidationHandler<HIStateValidationArgs>>(_ => new AppStateValidationHandler());
            serviceCollection.AddTransient<IHIStateValidationHandler<HIStateValidationArgs>>(provider => new ReadFittingIdValidationHandler(provider.GetRequiredService<ChipService.IChipService>()));
            serviceCollection.AddTransient<IHIStateValidationHandler<HIStateValidationArgs>>(provider => new ReadSoftwareRevisionStringAndAppStateValidationHandler(provider.GetRequiredService<ChipService.IChipService>()));
            serviceCollection.AddTransient<IHIStateValidationHandler<HIStateValidationArgs>>(provider => new HIConfigurationStorageValidationHandler(provider.GetRequiredService<ChipService.IChipService>()));

            // The handler array is resolved once, when this singleton is built, so the same
            // handler instances back every Create call despite their transient registration.
            serviceCollection.AddSingleton<IHIStateValidationHandlerFactory>(provider => new HIStateValidationHandlerFactoryImpl(provider.GetServices<IHIStateValidationHandler<HIStateValidationArgs>>().ToArray()));

            serviceCollection.AddSingleton<IHIConnectionManager>(provider =>
            {
                // The wrapper is created per manager instance and is not itself registered; it
                // logs under the manager's own logger category.
                var externalCallbackWrapper = new MpHal.HearingInstrumentCore.ExternalCallbacksWrapper.ExternalCallbackWrapper(provider.GetRequiredService<MpHal.LoggingInterface.ILogger<HIConnectionManagerImplementation>>());
                return new HIConnectionManagerImplementation(provider.GetRequiredService<ChipService.IChipService>(),
                    provider.GetRequiredService<IHiConnectionEventCallbackHandlerFactory>(),
                    provider.GetRequiredService<IDetectionControllerFactory>(),
                    externalCallbackWrapper,
                    provider.GetRequiredService<IDetectionEventCallbackHandlerFactory>(),
                    provider.GetRequiredService<MpHal.HardwareAbstractionInterfaces.IUtlServiceContractProvider>(),
                    provider.GetRequiredService<IBondingServiceClient>(),
                    provider.GetRequiredService<MpHal.LoggingInterface.ILogger<HIConnectionManagerImplementation>>(),
                    provider.GetRequiredService<IHIStateValidationController>());
            });

            serviceCollection.AddSingleton<IPortAdvertisementCallbackFactory>(provider =>
                new PortAdvertisementCallbackFactory(provider.GetRequiredService<Identification.IInstrumentIdentificationFlowFactory>(), provider.GetRequiredService<MpHal.LoggingInterface.ILoggerProvider>()));
            // GetService instead of GetRequiredService makes the instrument filter provider
            // optional: without a registration the flow factory receives null.
            serviceCollection.AddTransient<Identification.IInstrumentIdentificationFlowFactory>(provider =>
                new Identification.InstrumentIdentificationFlowFactory(
                    provider.GetRequiredService<ChipService.IChipService>(),
                    provider.GetRequiredService<HiidTransformationEngine.IHiidTransformationEngine>(),
                    provider.GetRequiredService<MpHal.LoggingInterface.ILoggerProvider>(),
                    provider.GetService<IInstrumentFilterProvider>()));
        }
    }
}
