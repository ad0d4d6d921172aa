/*
 * Entry point that hands the service collection to the References configuration, which adds the
 * registrations of the modules it composes.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.Composition.Android.Core;

public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        new References.ContainerConfiguration().Configure(serviceCollection);
    }
}
