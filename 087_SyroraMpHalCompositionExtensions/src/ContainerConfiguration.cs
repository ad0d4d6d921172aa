/*
 * Adds the services of five subsystems to one shared IServiceCollection by running each
 * subsystem's own Configure on it in turn.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.Composition.Extensions
{
    public class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            // If two subsystems register the same service type, resolving a single instance
            // returns the last registration added, so this order can matter.
            new DeviceSimulationEngine.Composition.ContainerConfiguration().Configure(serviceCollection);
            new DeviceSimulationManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new FeedbackPathAnalyzerManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new UtilityManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new InSituAudiometryManager.Composition.ContainerConfiguration().Configure(serviceCollection);
        }
    }
}
