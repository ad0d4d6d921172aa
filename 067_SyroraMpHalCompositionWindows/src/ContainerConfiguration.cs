/*
 * Registers this project's services by running three nested configurations, Core then References
 * then Common, against the same IServiceCollection.
 */
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.Composition.Windows.Core;
using Syrora.MpHal.Composition.Windows.References;
using Syrora.MpHal.Composition.Common;

namespace Syrora.MpHal.Composition.Windows;

public class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        // Order matters if two steps add the same service type: a single resolve returns the later
        // registration.
        new Core.ContainerConfiguration().Configure(serviceCollection);
        new References.ContainerConfiguration().Configure(serviceCollection);
        new Common.ContainerConfiguration().Configure(serviceCollection);
    }
}
