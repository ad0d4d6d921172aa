/*
 * Registers the bridge's provider implementations with a Microsoft dependency injection container.
 * Each provider is built by a factory that pulls its IQuery* model services from the container
 * when the provider is resolved. Configure only adds registrations. The query services must
 * therefore be registered elsewhere, or GetRequiredService throws when a provider is first
 * resolved.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HardwareAbstractionBridge.Providers;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.HardwareAbstractionBridge.Composition;

public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        // Transient registration: each resolution builds a new thin wrapper around whatever
        // query-model instance the container returns.
        serviceCollection.AddTransient<IActionModelProvider>(provider => new ActionModelProvider(provider.GetRequiredService<IQueryHardwareAbstractionModel>()));
        serviceCollection.AddTransient<ICoreDumpModelProvider>(provider => new CoreDumpModelProvider(provider.GetRequiredService<IQueryHardwareAbstractionModel>()));
        // Singleton because it needs no injected services, so one instance answers every request.
        serviceCollection.AddSingleton<IHalVersionsProvider>(_ => new HalVersionsProvider());
        serviceCollection.AddTransient<IHiidModelProvider>(provider => new HiidModelProvider(provider.GetRequiredService<IQueryHardwareAbstractionModel>()));
        serviceCollection.AddTransient<IRuntimeModelProvider>(provider => new RuntimeModelProvider(provider.GetRequiredService<IQueryHardwareAbstractionModel>()));
        // Singleton: the four query services resolved for the first request are captured and kept
        // for the container's lifetime.
        serviceCollection.AddSingleton<ITransformationModelProvider>(provider => new TransformationModelProvider(provider.GetRequiredService<IQueryHardwareAbstractionModel>(), provider.GetRequiredService<IQueryConstantsModel>(), provider.GetRequiredService<IQueryHipcModel>(), provider.GetRequiredService<IQueryVariabilityModel>()));
        serviceCollection.AddTransient<IUtlServiceContractProvider>(provider => new UtlServiceContractProvider(provider.GetRequiredService<IQueryHardwareAbstractionModel>()));
    }
}
