/*
 * Registers the hardware abstraction services in a DryIoc registrator, each built from a Made.Of
 * constructor expression whose Arg.Of parameters the container fills in at resolve time, so the
 * order of the Register calls does not matter. All but the timer provider are singletons, so each
 * consumer of a service gets the same instance. IProbeGuide and IClfsDeviceManager are registered
 * twice: an unkeyed wrapper that takes IActionQueue, and a keyed implementation that the wrapper
 * pulls in by key. Most loggers are requested as Lazy with ReturnDefaultIfNotRegistered, so a
 * missing logging registration yields a default argument instead of a resolution error.
 */
using System;
using DryIoc;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;
using Galmeria.Phoenix.HardwareAbstraction.CosmosDevicesManager;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support;

namespace Galmeria.Phoenix.HardwareAbstraction.Composition;

/// <summary>
/// Registration class for HardwareAbstraction DryIoc
/// </summary>
public sealed class ContainerConfiguration
{
    /// <summary>
    ///     Configures the specified builder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    public void Configure(IRegistrator builder)
    {
        // The DNS wrapper and scanner factory arguments resolve to the singleton registrations
        // that follow, so this accessor and any other consumer share those instances.
        builder.Register<INetworkScannerApiAccessor>(made: Made.Of(() => new NetworkScannerApiAccessor(
            Arg.Of<IDeviceCallback>(), Arg.Of<INetworkScannerFactory>(), Arg.Of<INetworkScannerDnsWrapper>(),
            Arg.Of<Lazy<ILogging<NetworkScannerApiAccessor>>>(IfUnresolved.ReturnDefaultIfNotRegistered)
        )), reuse: Reuse.Singleton);
        builder.Register<INetworkScannerDnsWrapper>(made: Made.Of(() => new NetworkScannerDnsWrapper()),
            reuse: Reuse.Singleton);
        builder.Register<INetworkScannerFactory>(made: Made.Of(() => new NetworkScannerFactory()),
            reuse: Reuse.Singleton);
        // The Lazy logger argument is not created when the factory is built; with
        // ReturnDefaultIfNotRegistered the factory is still constructed when no ILogging
        // registration exists.
        builder.Register<ISelmeMexFactory>(made: Made.Of(() => new SelmeMexFactory(
            Arg.Of<Lazy<ILogging<SelmeMexFactory>>>(IfUnresolved.ReturnDefaultIfNotRegistered)
        )), reuse: Reuse.Singleton);
        // This is the unkeyed IProbeGuide. Its inner argument names the "ProbeGuideImplementation"
        // key, so the container hands it the implementation below rather than resolving this
        // wrapper again.
        builder.Register<IProbeGuide>(
            made: Made.Of(() => new ProbeGuideWrapper(
                Arg.Of<IActionQueue>(),
                Arg.Of<IProbeGuide>("ProbeGuideImplementation"))),
            reuse: Reuse.Singleton);
        // Registered under a service key, so requests for IProbeGuide without a key get the
        // wrapper above rather than this instance.
        builder.Register<IProbeGuide>(
            made: Made.Of(() => new ProbeGuideImplementation(
                Arg.Of<ClfsDeviceManager.IRemSessionStorage<ClfsSession>>(),
                Arg.Of<IDeviceCallback>(),
                Arg.Of<Lazy<ILogging<ProbeGuideImplementation>>>(IfUnresolved.ReturnDefaultIfNotRegistered))),
            reuse: Reuse.Singleton, serviceKey: "ProbeGuideImplementation");
        // Same wrapper arrangement as IProbeGuide: the unkeyed wrapper receives the implementation
        // registered under "ClfsDeviceManagerImplementation".
        builder.Register<IClfsDeviceManager>(
            made: Made.Of(() => new ClfsDeviceManagerWrapper(
                Arg.Of<IActionQueue>(),
                Arg.Of<IClfsDeviceManager>("ClfsDeviceManagerImplementation"))),
            reuse: Reuse.Singleton);
        builder.Register<IFittingSystemFactory>(made: Made.Of(() => new FittingSystemFactory()),
            reuse: Reuse.Singleton);
        // This IRemSessionStorage lives in the ClfsDeviceManager namespace and is a different
        // interface from the RemSessionStorage one used further down. As a singleton, one store is
        // shared by ProbeGuideImplementation and ClfsDeviceManagerImplementation.
        builder.Register<ClfsDeviceManager.IRemSessionStorage<ClfsSession>>(made: Made.Of(() =>
                new RemSessionStorageClfsSession(
                    Arg.Of<Lazy<ILogging<RemSessionStorageClfsSession>>>(IfUnresolved.ReturnDefaultIfNotRegistered))),
            reuse: Reuse.Singleton);
        builder.Register<IClfsDeviceManager>(made: Made.Of(() => new ClfsDeviceManagerImplementation(
            Arg.Of<IActionQueue>(),
            Arg.Of<ClfsDeviceManager.IRemSessionStorage<ClfsSession>>(),
            Arg.Of<IDeviceCallback>(),
            Arg.Of<ISelmeMexFactory>(),
            Arg.Of<INetworkScannerApiAccessor>(),
            Arg.Of<Lazy<ILogging<ClfsDeviceManagerImplementation>>>(IfUnresolved.ReturnDefaultIfNotRegistered))),
            reuse: Reuse.Singleton, serviceKey: "ClfsDeviceManagerImplementation");
        //CosmosDevicesManager
        builder.Register<IWirelessProgrammerSynchronization>(
            made: Made.Of(() => new WirelessProgrammerSynchronization()),
            reuse: Reuse.Singleton);
        // The class has the same name as its namespace, so it is written fully qualified.
        builder.Register<ICosmosDevicesManager>(
            made: Made.Of(() => new CosmosDevicesManager.CosmosDevicesManager(
                Arg.Of<IWirelessProgrammerSynchronization>(),
                Arg.Of<Lazy<ILogging<CosmosDevicesManager.CosmosDevicesManager>>>(
                    IfUnresolved.ReturnDefaultIfNotRegistered)
            )),
            reuse: Reuse.Singleton);
        //RemSystemManager
        builder.Register<IRemModuleLauncher>(
            made: Made.Of(() => new RemModuleLauncher(
                Arg.Of<RemSystemManager.RemSessionStorage.IRemSessionStorage<RemLaunchSession>>(),
                Arg.Of<IModuleControllerFactory>(),
                Arg.Of<Lazy<ILogging<RemModuleLauncher>>>(IfUnresolved.ReturnDefaultIfNotRegistered)
            )), reuse: Reuse.Singleton, serviceKey: "RemModuleLauncherImplementation"
        );
        // Registered only under a service key; there is no unkeyed IRemSystemManager registration
        // here, so consumers must ask for it by that key. The launch-session storage and module
        // controller factory it takes are the same singletons given to RemModuleLauncher.
        builder.Register<IRemSystemManager>(
            made: Made.Of(() => new RemSystemManagerImplementation(
                Arg.Of<RemSystemManager.RemSessionStorage.IRemSessionStorage<RemSession>>(),
                Arg.Of<RemSystemManager.RemSessionStorage.IRemSessionStorage<RemLaunchSession>>(),
                Arg.Of<IModuleControllerFactory>(),
                Arg.Of<ITimerProvider>(),
                Arg.Of<Lazy<ILogging<RemSystemManagerImplementation>>>(IfUnresolved.ReturnDefaultIfNotRegistered)
            )), reuse: Reuse.Singleton, serviceKey: "RemSystemManagerImplementation"
        );
        builder.Register<RemSystemManager.RemSessionStorage.IRemSessionStorage<RemSession>>(
            made: Made.Of(() => new RemSessionStorage(
                Arg.Of<Lazy<ILogging<RemSessionStorage>>>(IfUnresolved.ReturnDefaultIfNotRegistered)
            )), reuse: Reuse.Singleton
        );
        // A single RemLaunchSessionStorage instance is shared by RemModuleLauncher and
        // RemSystemManagerImplementation.
        builder.Register<RemSystemManager.RemSessionStorage.IRemSessionStorage<RemLaunchSession>>(
            made: Made.Of(() => new RemLaunchSessionStorage(
                Arg.Of<Lazy<ILogging<RemLaunchSessionStorage>>>(IfUnresolved.ReturnDefaultIfNotRegistered)
            )), reuse: Reuse.Singleton
        );
        //IMC2
        builder.Register<IIMC2JsonExtractor>(
            made: Made.Of(() => new IMC2JsonExtractor()),
            reuse: Reuse.Singleton
        );
        // Unlike the other loggers, this ILogging is requested directly with no fallback.
        // Resolving the factory therefore needs an ILogging registration for this type.
        builder.Register<IModuleControllerFactory>(
            made: Made.Of(() => new IMC2ModuleControllerFactory(
                Arg.Of<IRemProgressDataConverter>(),
                Arg.Of<INoahModuleAccessor>(),
                Arg.Of<IRemSystemManagerHelper>(),
                Arg.Of<ILoggingConfigurationProvider>(),
                Arg.Of<ILogging<IMC2ModuleControllerFactory>>()
            )), reuse: Reuse.Singleton
        );
        builder.Register<IRemProgressDataConverter>(
            made: Made.Of(() => new RemProgressDataConverter(
                Arg.Of<IIMC2JsonExtractor>())),
            reuse: Reuse.Singleton
        );
        builder.Register<IRemSystemManagerHelper>(
            made: Made.Of(() => new RemSystemManagerHelper()),
            reuse: Reuse.Singleton
        );
        // No reuse is given, so the container's default reuse applies; in DryIoc that is transient
        // unless the container rules change it. Because RemSystemManagerImplementation is a
        // singleton, it still receives only one timer provider.
        builder.Register<ITimerProvider>(
            made: Made.Of(() => (ITimerProvider)new TimerProvider())
        );
    }
}
