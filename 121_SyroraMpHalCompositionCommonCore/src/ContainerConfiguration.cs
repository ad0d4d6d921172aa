/*
 * Registers services from several subsystems into one IServiceCollection by creating each
 * subsystem's own ContainerConfiguration and passing it the same collection in a fixed order.
 */
namespace Syrora.MpHal.Composition.Common.Core {
    public sealed class ContainerConfiguration {
        public void Configure(Microsoft.Extensions.DependencyInjection.IServiceCollection serviceCollection) {
            // If two of these calls register the same service type, resolving a single instance
            // returns the later registration, so changing this order can change which
            // implementation is used.
            new Syrora.MpHal.ChipService.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.HearingInstrumentCore.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.HIConnectionManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.HiidTransformationEngine.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.LegacyRemoteControlManager.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.Logging.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.MediumService.Common.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.MetaxRuntimeModel.Composition.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.MfDServiceManager.Composition.ContainerConfiguration().Configure(serviceCollection);
        }
    }
}
