/*
 * Registers the effects transformation services with the dependency-injection container. Each
 * service is registered through a factory lambda that resolves its constructor arguments only when
 * the service is requested, so the order of these calls does not matter. The transformation model
 * provider, the UDA workflow, context and function executor factories and the logging services
 * must be registered in the same collection, or GetRequiredService throws when resolving.
 */
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.EffectsTransformationEngine.Composition;

[ExcludeFromCodeCoverage]
public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IEffectCollectionFactory>(provider => new EffectCollectionFactory(
            provider.GetRequiredService<ITransformationModelProvider>()));
        serviceCollection.AddTransient<IEffectConfigurationLoader>(provider => new EffectConfigurationLoader(provider.GetRequiredService<ITransformationModelProvider>(),
            provider.GetRequiredService<IEffectCollectionFactory>()));
        // As a singleton the engine is created once, so the transient factories and formula
        // provider it receives live as long as it does, together with the caches they hold.
        serviceCollection.AddSingleton<IEffectsTransformationEngine>(provider => new EffectsTransformationEngine(provider.GetRequiredService<IEffectCollectionFactory>(),
            provider.GetRequiredService<IFormulaProvider>(), provider.GetRequiredService<IEffectConfigurationLoader>(),
            provider.GetRequiredService<ISimulationMappingsFactory>(), provider.GetRequiredService<Syrora.MpHal.LoggingInterface.ILogger<EffectsTransformationEngine>>()));
        serviceCollection.AddTransient<ISimulationMappingsFactory>(provider => new SimulationMappingsFactory(provider.GetRequiredService<ITransformationModelProvider>()));

        serviceCollection.AddSingleton<IUdaFormulaCollectionFactory>(provider => new UdaFormulaCollectionFactory(
            provider.GetRequiredService<ITransformationModelProvider>(), provider.GetRequiredService<IUdaWorkflowFactory>()));
        serviceCollection.AddTransient<IFormulaProvider>(provider => new UdaFormulaProvider(
            provider.GetRequiredService<IUdaFormulaCollectionFactory>(), provider.GetRequiredService<IUdaContextFactory>(),
             provider.GetRequiredService<IUdaFunctionExecutorFactory>(), provider.GetRequiredService<Syrora.MpHal.LoggingInterface.ILoggerProvider>()));
    }
}
