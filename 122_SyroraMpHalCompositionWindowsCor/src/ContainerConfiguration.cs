/*
 * Passes the caller's service collection unchanged to the References configuration, which performs
 * all the registrations.
 */
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.Composition.Windows.Core.References;

namespace Syrora.MpHal.Composition.Windows.Core
{
    public class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            // The full name is required: the bare name would bind to this enclosing class and
            // recurse endlessly.
            new Syrora.MpHal.Composition.Windows.Core.References.ContainerConfiguration().Configure(serviceCollection);
        }
    }
}
