/*
 * Registers the References services by handing the caller's collection to a new
 * EmulationJLinkComposition.
 */
using Syrora.MpHal.Composition.Common.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.Composition.Windows.References;

public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        new EmulationJLinkComposition().Configure(serviceCollection);
    }
}
