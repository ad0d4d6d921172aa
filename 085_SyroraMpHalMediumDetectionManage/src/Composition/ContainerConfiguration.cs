using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.MediumDetectionManager.Composition;

/// <summary>
/// Registers the medium detection manager over the platform's medium detection (registered by the
/// platform's medium service composition).
/// </summary>
public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton<IMediumDetectionManager>(provider =>
            new MediumDetectionManagerImplementation(provider.GetRequiredService<MediumService.IMediumDetection>()));
    }
}
