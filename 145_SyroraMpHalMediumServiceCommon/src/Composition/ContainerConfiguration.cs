/*
 * Registers the medium service and what it depends on as singletons in a Microsoft
 * dependency-injection collection. The service resolves its controllers through a factory resolver
 * that holds one lazily found factory per platform. A platform composition only has to register
 * its own factory for that slot to become non-null.
 */
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HearingInstrumentCore.Composition;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.HiPro;
using Syrora.MpHal.MediumService.Common.MediumServiceProperties;

namespace Syrora.MpHal.MediumService.Common.Composition;

/// <summary>
/// Registers the platform-independent medium service. The platform compositions add the medium
/// controller factories it chooses from (Windows: Lazier&lt;IReleasableMediumControllerFactory&gt;;
/// Android: IMediumControllerFactory named "Android") and the medium detection.
/// </summary>
public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        // The logger and the medium detection are optional and become null when not registered;
        // the resolver and the properties provider are required, so resolving the service fails if
        // either is missing.
        serviceCollection.AddSingleton<IMediumService>(provider => new MediumService(
            provider.GetService<ILogger<MediumService>>(),
            provider.GetRequiredService<IMediumControllerFactoryResolver>(),
            provider.GetRequiredService<IMediumPropertiesConfigurationProvider>(),
            provider.GetService<IMediumDetection>()));

        // Each factory lookup runs only when the resolver first reads that Lazy, so platforms that
        // register nothing cost nothing and yield null. The Windows factory comes through a Lazier
        // wrapper, and `?.Value` turns a missing wrapper into null.
        serviceCollection.AddSingleton<IMediumControllerFactoryResolver>(provider => new MediumControllerFactoryResolver(
            new Lazy<IReleasableMediumControllerFactory>(() => provider.GetService<Lazier<IReleasableMediumControllerFactory>>()?.Value),
            new Lazy<IMediumControllerFactory>(() => provider.GetService<IMediumControllerFactory>("Android")),
            new Lazy<IMediumControllerFactory>(() => provider.GetService<IMediumControllerFactory>("AndroidBleEmulator")),
            new Lazy<IMediumControllerFactory>(() => provider.GetService<IMediumControllerFactory>("iOS")),
            new Lazy<IMediumControllerFactory>(() => provider.GetService<IMediumControllerFactory>("iOSBleEmulator"))));

        serviceCollection.AddSingleton<IMediumPropertiesConfigurationProvider>(_ => new MediumPropertiesConfigurationProvider());

        // Each of these factories is created once per container, on first request.
        serviceCollection.AddSingleton<ILockCOMPortFactory>(_ => new LockCOMPortFactory());
        serviceCollection.AddSingleton<ILoginHandlerFactory>(_ => new LoginHandlerFactory());
        serviceCollection.AddSingleton<ISingleThreadExecuterFactory>(_ => new SingleThreadExecuterFactory());
    }
}
