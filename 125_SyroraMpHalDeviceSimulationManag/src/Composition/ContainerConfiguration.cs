/*
 * Registers two transient factory delegates with the dependency injection container. One builds
 * the device simulation manager from a simulation engine, an effect value provider factory and a
 * typed logger. The other builds that provider factory from six transformation, model, data and
 * logging services.
 */
namespace Syrora.MpHal.DeviceSimulationManager.Composition
{
    using Microsoft.Extensions.DependencyInjection;
    using Syrora.MpHal.LoggingInterface;
    using Syrora.MpHal.EffectsTransformationEngine;
    using Syrora.MpHal.DeviceSimulationEngine;
    using Syrora.MpHal.ProdRegsTransformationEngine;
    using Syrora.MpHal.HardwareAbstractionInterfaces;

    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            // Transient means each resolution runs this delegate and builds a new manager. Its
            // services are resolved only at that moment, so a missing registration throws only
            // when the manager is requested.
            serviceCollection.AddTransient<IDeviceSimulationManager>(provider =>
            {
                return new DeviceSimulationManager(
                    provider.GetRequiredService<IDeviceSimulationEngine>(),
                    provider.GetRequiredService<ISimulationEffectValueProviderFactory>(),
                    provider.GetRequiredService<ILogger<DeviceSimulationManager>>());
            });

            serviceCollection.AddTransient<ISimulationEffectValueProviderFactory>(provider =>
            {
                return new SimulationEffectValueProviderFactory(
                    provider.GetRequiredService<IProdRegsTransformationEngine>(),
                    provider.GetRequiredService<IEffectsTransformationEngine>(),
                    provider.GetRequiredService<IRuntimeModelProvider>(),
                    provider.GetRequiredService<ITransformationModelProvider>(),
                    provider.GetRequiredService<IHiidDataUpdater>(),
                    provider.GetRequiredService<ILoggerProvider>());
            });
        }
    }
}
