/*
 * Fills one shared service collection by calling Configure on five module configurations in turn,
 * each adding its registrations to the same instance.
 */
using Syrora.MpHal.MediumDetectionManager.Composition;
using Syrora.MpHal.MediumService.Windows.Composition;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.Composition.Common.Core.Extensions;

namespace Syrora.MpHal.Composition.Windows.Core.References
{
    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            // Order matters: if two modules register the same service type, resolving a single
            // instance returns the later registration.
            new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.MediumService.Windows.Composition.ContainerConfiguration().Configure(serviceCollection);
            new JLinkComposition().Configure(serviceCollection);                        
            new TelririaProgrammerComposition().Configure(serviceCollection);
            new MediumAgentControllerComposition().Configure(serviceCollection);
        }
    }
}
