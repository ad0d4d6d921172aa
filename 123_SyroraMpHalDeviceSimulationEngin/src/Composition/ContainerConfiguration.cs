/*
 * Registers the device simulation engine and one factory per simulation block kind in a Microsoft
 * dependency injection service collection. Every factory is a singleton under the same
 * ISimulationBlockFactory service type, so the engine's factory lambda gets all of them as one
 * sequence through GetServices. The engine is also a singleton built by a lambda, so that factory
 * list is resolved once, when the engine is first requested.
 */
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks;
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspGainPath;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.DeviceSimulationEngine.Composition
{

    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            // The engine can be registered before the factories because its lambda runs only when
            // the engine is resolved from the built provider; at that point it receives every
            // ISimulationBlockFactory registered in this method, in registration order.
            serviceCollection.AddSingleton<IDeviceSimulationEngine>(
                provider => new DeviceSimulationEngine(provider.GetServices<ISimulationBlockFactory>()));
            // Each factory is added under the shared interface rather than under its own type, so
            // a new block kind needs another line like these; a factory left out here is not among
            // those handed to the engine by this registration.
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ =>new BackEndSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ =>new DspAnalysisSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspAuxIirSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspDirectionalitySimulationBlockBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspFrequencyLoweringSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspGainPathAuxSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspGainPathAuxStreamingSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspGainPathSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspInputCorrectionSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspMpo24BwReductionSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspMpoSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspSafetyMpoSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspSynthesisSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspTinnitusShapingSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new DspTinnitusSignalGeneratorSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new FrontEndSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new InputAcousticsTransformationSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new MicrophoneSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new ReceiverSimulationBlockFactory());
            serviceCollection.AddSingleton<ISimulationBlockFactory>(_ => new TelecoilFrontEndSimulationBlockFactory());
        }
    }
}
