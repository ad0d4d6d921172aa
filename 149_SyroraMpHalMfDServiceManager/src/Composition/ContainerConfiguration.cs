/*
 * Registers the operation result processor and the service manager as singletons, each built by a
 * factory that takes its dependencies from the provider. The manager's factory resolves the
 * processor registered just above, so both are created on first request.
 */
using Syrora.MpHal.MfDServiceManager.Processor;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.MfDServiceManager.Composition;

public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton<IOperationResultProcessor>(provider =>
            new OperationResultProcessor(provider.GetRequiredService<HiidTransformationEngine.IHiidTransformationEngine>()));

        // Arguments are resolved in constructor order; a missing registration makes
        // GetRequiredService throw when the manager is first resolved.
        serviceCollection.AddSingleton<IMfDServiceManager>(provider => new MfDServiceManager(
            provider.GetRequiredService<LoggingInterface.ILogger<MfDServiceManager>>(),
            provider.GetRequiredService<ChipService.IChipService>(),
            provider.GetRequiredService<HardwareAbstractionInterfaces.IUtlServiceContractProvider>(),
            provider.GetRequiredService<IOperationResultProcessor>(),
            provider.GetRequiredService<HardwareAbstractionInterfaces.IRemoteNegotiatedVersionProvider>()));
    }
}
