/*
 * Builds the application's dependency injection setup by creating each subsystem's own
 * ContainerConfiguration and calling its Configure on the same collection, one after another.
 */
using System.Runtime.Loader;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.Composition.Common
{
    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            // The order matters with Microsoft.Extensions.DependencyInjection: if two of these
            // register the same service type, resolving a single instance returns the one
            // registered later.
            new Core.ContainerConfiguration().Configure(serviceCollection);
            new CoreDumpManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new DeviceUpdateManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new EffectsTransformationEngine.Composition.ContainerConfiguration().Configure(serviceCollection);
            new FittingManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new HardwareAbstractionBridge.Composition.ContainerConfiguration().Configure(serviceCollection);
            new ProdRegsTransformationEngine.Composition.ContainerConfiguration().Configure(serviceCollection);
            new WorkflowProcessor.Composition.ContainerConfiguration().Configure(serviceCollection);
        }        
    }
}
