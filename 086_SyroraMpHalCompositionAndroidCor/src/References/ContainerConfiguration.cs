/*
 * Runs the medium detection manager configuration and then the Android medium service
 * configuration against the same service collection, so both sets of registrations end up in one
 * container.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.Composition.Android.Core.References;

public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(serviceCollection);
        new Syrora.MpHal.MediumService.Android.Composition.ContainerConfiguration().Configure(serviceCollection);
    }
}
