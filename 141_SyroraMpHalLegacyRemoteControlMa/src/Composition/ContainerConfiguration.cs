/*
 * Registers the battery service client, the Galmeria HI service client and the legacy remote
 * control manager as singletons, each built by a factory that resolves its dependencies from the
 * container.
 */
using Syrora.MpHal.LegacyRemoteControlManager;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.LegacyRemoteControlManager.Composition;

public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton<IBatteryServiceClient>(
            provider => new BatteryServiceClient(
                provider.GetRequiredService<LoggingInterface.ILogger<BatteryServiceClient>>(),
                provider.GetRequiredService<ChipService.IChipService>()));

        // The manager depends on the Galmeria client registered below, but factories run only when
        // first resolved, so the order of registration here does not matter.
        serviceCollection.AddSingleton<ILegacyRemoteControlManager>(
            provider => new LegacyRemoteControlManager(
                provider.GetRequiredService<LoggingInterface.ILoggerProvider>(),
                provider.GetRequiredService<ChipService.IChipService>(),
                provider.GetRequiredService<IGalmeriaHiServiceClient>(),
                provider.GetRequiredService<IBatteryServiceClient>()));

        serviceCollection.AddSingleton<IGalmeriaHiServiceClient>(
            provider => new GalmeriaHiServiceClient(
                provider.GetRequiredService<LoggingInterface.ILogger<GalmeriaHiServiceClient>>(),
                provider.GetRequiredService<ChipService.IChipService>()));
    }
}
