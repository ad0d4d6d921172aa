/*
 * Registers the Windows medium-service components with a dependency-injection container, mostly
 * under string keys naming a medium or its backend group. Medium controllers are transient and
 * keyed by medium name, while driver facades, bonding, native-method wrappers and similar backends
 * are singletons shared by every controller built on them. Every registration is a factory lambda,
 * so nothing is constructed or looked up until resolution, which is why a service may be
 * registered after its consumers. MediumDetectionWrapper reaches controllers through
 * MediumControllerFactory, which resolves a controller by name and lists the available names.
 */
using Syrora.MpHal.HearingInstrumentCore.Composition;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.HiPro;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Syrora.MpHal.MediumService.Windows.Configuration;
using Syrora.MpHal.MediumService.Windows.ExpressLink;
using Syrora.MpHal.MediumService.Windows.HiPro;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using IBondingManager = Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions.IBondingManager;
using NoahlinkWirelessMediumControllerNativeImpl = Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl.NoahLinkWirelessMediumControllerNativeImpl;

namespace Syrora.MpHal.MediumService.Windows.Composition;

public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        // Singleton, so all detection instances share one emulator configuration.
        serviceCollection.AddSingleton<IEmulatorConfiguration>(_ => new EmulatorConfiguration());
        // Transient, yet the controller factory it receives comes through the singleton Lazier
        // registered at the end of this method.
        serviceCollection.AddTransient<IMediumDetection>(provider =>
            new MediumDetectionWrapper
                (
                provider.GetRequiredService<ILoggerProvider>(),
                provider.GetRequiredService<Lazier<IReleasableMediumControllerFactory>>().Value,
                provider.GetRequiredService<IMediumPropertiesConfigurationProvider>(),
                provider.GetRequiredService<IEmulatorConfiguration>()));

        // Consumers must ask with the identical "NoahLinkWireless" key to reach these backends
        // rather than other implementations of the same interfaces.
        serviceCollection.AddSingleton<IBondingManager>(
            provider => new NoahLinkWireless.BondingManager(provider.GetRequiredService<ILoggerProvider>()),
            "NoahLinkWireless");

        serviceCollection.AddSingleton<ICPDeviceFactory>(
            provider => new NoahLinkWireless.NativeImpl.CPDeviceFactoryNativeImpl(provider.GetRequiredService<ILoggerProvider>()),
            "NoahLinkWireless");

        serviceCollection.AddSingleton<IDeviceEnumeratorFactory>(
            _ => new NoahLinkWireless.NativeImpl.DeviceEnumeratorFactoryImpl(),
            "NoahLinkWireless");

        serviceCollection.AddSingleton<ILedController>(provider => 
            new NoahLinkWireless.NativeImpl.LedControllerNativeImpl(provider.GetRequiredService<INoahLinkWirelessDriverFacade>("NoahLinkWireless"), provider.GetRequiredService<ILoggerProvider>()), "NoahLinkWireless");

        // Transient, but its only consumer here is the singleton driver facade. The logger factory
        // and typed logger use GetService, so they may be null when logging is not registered.
        serviceCollection.AddTransient<ICPDeviceFactoryProvider>(provider => 
            new NoahLinkWireless.NativeImpl.CPDeviceFactoryProvider(provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(), provider.GetService<ILogger<NoahLinkWireless.NativeImpl.CPDeviceFactoryProvider>>(), provider.GetRequiredService<ILoggerProvider>()), "NoahLinkWireless");

        // The LED controller, the upgrade factory and every wireless controller take this same
        // facade instance.
        serviceCollection.AddSingleton<INoahLinkWirelessDriverFacade>(provider => 
            new NoahLinkWireless.NativeImpl.NoahLinkWirelessDriverFacadeNativeImpl(
                provider.GetRequiredService<IBondingManager>("NoahLinkWireless"),
                provider.GetRequiredService<IDeviceEnumeratorFactory>("NoahLinkWireless"),
                provider.GetRequiredService<ICPDeviceFactoryProvider>("NoahLinkWireless"), 
                provider.GetRequiredService<ILoggerProvider>()), "NoahLinkWireless");

        serviceCollection.AddTransient<IDataTransferStrategyFactory>(_ => 
            new NoahLinkWireless.NativeImpl.DataTransferStrategyFactory(), "NoahLinkWireless");
        
        serviceCollection.AddTransient<IMediumUpgradeFactory>(provider => 
            new NoahLinkWireless.NativeImpl.NoahlinkWirelessMediumUpgradeFactory(
                provider.GetRequiredService<INoahLinkWirelessDriverFacade>("NoahLinkWireless"), 
                provider.GetRequiredService<ILoggerProvider>()), "NoahLinkWireless");
        
        // Each resolution gives a new controller that shares the singleton facade, LED controller
        // and bonding manager; only the data-transfer and upgrade factories are new per
        // controller.
        serviceCollection.AddTransient<IExtendedMediumController>(provider => new NoahlinkWirelessMediumControllerNativeImpl(
            provider.GetRequiredService<INoahLinkWirelessDriverFacade>("NoahLinkWireless"), 
            provider.GetRequiredService<ILedController>("NoahLinkWireless"),
            provider.GetRequiredService<IBondingManager>("NoahLinkWireless"), 
            provider.GetRequiredService<IDataTransferStrategyFactory>("NoahLinkWireless"),
            provider.GetRequiredService<IMediumUpgradeFactory>("NoahLinkWireless"),
            provider.GetRequiredService<ILoggerProvider>()), "NoahLinkWireless");

        // "Hipro", "Hipro2" and "HiproUSB" build identical controllers over the same "Hipro"
        // facade and version info; only the requested key differs.
        serviceCollection.AddTransient<IExtendedMediumController>(provider => new HiproMediumController(
            provider.GetRequiredService<IHiproMediumFacade>("Hipro"),
            provider.GetRequiredService<IHiProVersionInfo>("Hipro"),
            provider.GetRequiredService<ILoggerProvider>()), "Hipro");

        serviceCollection.AddTransient<IExtendedMediumController>(provider => new HiproMediumController(
            provider.GetRequiredService<IHiproMediumFacade>("Hipro"),
            provider.GetRequiredService<IHiProVersionInfo>("Hipro"),
            provider.GetRequiredService<ILoggerProvider>()), "Hipro2");

        serviceCollection.AddTransient<IExtendedMediumController>(provider => new HiproMediumController(
            provider.GetRequiredService<IHiproMediumFacade>("Hipro"),
            provider.GetRequiredService<IHiProVersionInfo>("Hipro"),
            provider.GetRequiredService<ILoggerProvider>()), "HiproUSB");

        serviceCollection.AddSingleton<IHiproMediumFacade>(provider => new HiproMediumFacade(
            provider.GetRequiredService<ISingleThreadExecuterFactory>()
            , provider.GetRequiredService<IHiproWrapper>("Hipro")
            , provider.GetRequiredService<ILockCOMPortFactory>()
            , provider.GetRequiredService<IPortsProvider>("Hipro")
            , provider.GetRequiredService<IHiProVersionInfo>("Hipro")
            , provider.GetRequiredService<ILoggerProvider>()), "Hipro");
        serviceCollection.AddSingleton<IHiProVersionInfo>(_ => new HiproVersionInfoImpl(), "Hipro");
        serviceCollection.AddSingleton<IHiproWrapper>(provider => new HiproWrapper(
            provider.GetRequiredService<ISafeNativeMethods>("Hipro"),
            provider.GetRequiredService<ISafeFtd2xxNativeMethods>("Hipro"),
            provider.GetRequiredService<ILoginHandlerFactory>(),
            provider.GetRequiredService<IMessageHandleProvider>("Hipro"),
            provider.GetRequiredService<IPortsProvider>("Hipro"),
            provider.GetRequiredService<ILoggerProvider>()), "Hipro");
        // These four have no dependencies; the HiPro wrapper takes all of them, and the facade
        // also takes the ports provider.
        serviceCollection.AddSingleton<IMessageHandleProvider>(_ => new MessageHandleProvider(), "Hipro");
        serviceCollection.AddSingleton<IPortsProvider>(_ => new PortsProvider(), "Hipro");
        serviceCollection.AddSingleton<ISafeNativeMethods>(_ => new SafeNativeMethodsImpl(), "Hipro");
        serviceCollection.AddSingleton<ISafeFtd2xxNativeMethods>(_ => new SafeFtd2xxNativeMethodsImpl(), "Hipro");

        // Registered without a key. The delegate prefers an IExpressLinkDriver from the container
        // and falls back to a new SiSlGALMERIAWrapper, because GetService returns null when none
        // is registered.
        serviceCollection.AddSingleton<IExpressLinkDriverFacade>(provider => new ExpressLinkDriverFacade(() => provider.GetService<IExpressLinkDriver>() ?? new SiSlGALMERIAWrapper()));
        // "ExpressLink" and "ExpressLink3" give identical controllers sharing the one unkeyed
        // facade.
        serviceCollection.AddTransient<IExtendedMediumController>(provider => new ExpressLinkMediumController(
            provider.GetRequiredService<IExpressLinkDriverFacade>(),
            provider.GetRequiredService<ILoggerProvider>()), "ExpressLink");

        serviceCollection.AddTransient<IExtendedMediumController>(provider => new ExpressLinkMediumController(
            provider.GetRequiredService<IExpressLinkDriverFacade>(),
            provider.GetRequiredService<ILoggerProvider>()), "ExpressLink3");

        // GetService lets this source be built even without a registered logger provider.
        serviceCollection.AddSingleton<IConfigurationSource>(provider => new LegacyConfigurationProvider(provider.GetService<ILoggerProvider>()));
        // Lazy defers the logger lookup until first use. The names delegate enumerates the
        // INamedClass<IExtendedMediumController> services on every call and keeps each Name once.
        serviceCollection.AddSingleton(provider => new Lazier<IReleasableMediumControllerFactory>(() =>
            new MediumControllerFactory(
                mediumName => provider.GetService<IExtendedMediumController>(mediumName),
                () => provider
                    .GetServices<INamedClass<IExtendedMediumController>>()
                    .Select(s => s.Name)
                    .Distinct(),
                new Lazy<ILoggerProvider>(() => provider.GetService<ILoggerProvider>()))));
    }
}
