using Syrora.OneApp.Lib.AppMessaging.Composition;
using Syrora.OneApp.Lib.Configuration;
using Syrora.OneApp.Lib.Diagnostics;
using Syrora.OneApp.Lib.Hal.Wrapper;
using Syrora.OneApp.Lib.InternalFramework.Composition;
using Syrora.OneApp.Lib.LogPoints.Composition;
using Syrora.OneApp.Lib.MobileDevice;
// using Syrora.OneApp.Lib.MobileDevice.Composition; (no such namespace: MobileDeviceComposition is in Lib.MobileDevice)
using Syrora.OneApp.Lib.Networking;
using Syrora.OneApp.Lib.Storage.Composition;
using Syrora.OneApp.Lib.UI;
using Syrora.OneApp.Lib.User;
using Syrora.OneApp.Module.AboutTheApp.UI;
using Syrora.OneApp.Module.Authentication.UI;
using Syrora.OneApp.Module.HearingAids.UI;
using Syrora.OneApp.Module.HearingFitness.Storage;
using Syrora.OneApp.Module.HearingFitness.UI;
using Syrora.OneApp.Module.InAppNotifications.UI.Composition;
using Syrora.OneApp.Module.PairingFlow.UI;
using Syrora.OneApp.Module.RemoteAssistance.UI;
using Syrora.OneApp.Module.RemoteControl.UI;
using Syrora.OneApp.Module.ReusableBlocks.UI;
using Syrora.OneApp.Module.Startup.UI;
using Syrora.OneApp.Module.Troubleshooting.UI;
using Syrora.OneApp.Module.WFU.UI.Composition;
using Syrora.OneApp.Module.WatchIntegration.Core;
#if ANDROID
using Syrora.OneApp.Platforms.Android.Foreground;
using Syrora.OneApp.Platforms.Android.Widget.AppState;
using Syrora.OneApp.Platforms.Android.Widget;
#endif
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Splat;
using Splat.DryIoc;
using IContainer = DryIoc.IContainer;
#if ANDROID
using Context = Android.Content.Context;
#endif

namespace Syrora.OneApp.Composition;

/// <summary>
/// Builds the DryIoc container and shares it with Splat so the Android service can resolve the same
/// singletons as MAUI.
/// </summary>
public static class ContainerConfiguration
{
#if ANDROID
    private static void RegisterForegroundService(IRegistrator registrator)
    {
        // Singleton so its retry subscriptions persist across calls.
        registrator.Register<IAndroidForegroundServiceLauncher, AndroidForegroundServiceLauncher>(Reuse.Singleton);
        // Registers the notification service under all its interfaces as one shared instance.
        registrator.RegisterMany<AndroidForegroundNotificationService>(Reuse.Singleton);
        registrator.Register<IWidgetRemoteViewBuilder, WidgetRemoteViewBuilder>();
        registrator.Register<IWidgetNotificationRefresher, WidgetNotificationRefresher>();
        registrator.Register<IWidgetContentTextProvider, WidgetContentTextProvider>();
        registrator.Register<Lib.WatchIntegration.Contracts.Trackers.IWatchTracker<Module.WatchIntegration.Core.StateTracking.Data.WatchSessionStatus>,
            SessionStatusTracker>();
        // Singletons so the service, widget and app share one state tracker and one dispatcher.
        registrator.Register<IWidgetStateTracker, WidgetStateTracker>(Reuse.Singleton);
        registrator.Register<IWidgetAppStateDispatcher, WidgetAppStateDispatcher>(Reuse.Singleton);
    }
#endif

    public static DryIocServiceProviderFactory Setup()
    {
        var containerBuilder = CreateContainer();

        var dryIocContainer = containerBuilder.WithDependencyInjectionAdapter();

        RegisterDependencies(dryIocContainer);

        // Must follow registration; the Android service resolves through Locator and would get
        // nothing otherwise.
        Locator.SetLocator(new DryIocDependencyResolver(dryIocContainer));
        // Adds Splat's own defaults into the DryIoc-backed resolver after it is installed.
        Locator.CurrentMutable.InitializeSplat();

        return new DryIocServiceProviderFactory(dryIocContainer);
    }

    /// <summary>
    /// Libraries come first, then modules, then platform services; a later registration for the
    /// same service may override an earlier one.
    /// </summary>
    private static void RegisterDependencies(IContainer container)
    {
        RegisterLibraries(container);
        RegisterModules(container);
        RegisterPlatformDependencies(container);
    }

    private static Container CreateContainer()
    {
        // Disposable transients are tracked so the container disposes them.
        return new Container(rules => rules.WithTrackingDisposableTransients());
    }

    private static void RegisterPlatformDependencies(IRegistrator registrator)
    {
#if ANDROID
        RegisterForegroundService(registrator);
        // Context resolves to the application context, never an activity.
        registrator.RegisterDelegate<Context>(() => Platform.AppContext);
#endif
    }
    
    private static void RegisterLibraries(IRegistrator registrator)
    {
        HalWrapperComposition.Configure(registrator);
        InternalFrameworkComposition.Configure(registrator);
        AppMessagingComposition.Configure(registrator);
        DiagnosticsComposition.Configure(registrator);
        ConfigurationComposition.Configure(registrator);
        StorageComposition.Configure(registrator);
        NetworkingComposition.Configure(registrator);
        UiComposition.Configure(registrator);
        MobileDeviceComposition.Configure(registrator);
        UserComposition.Configure(registrator);
        LogPointsComposition.Configure(registrator);
    }

    private static void RegisterModules(IRegistrator registrator)
    {
        AboutTheAppComposition.Configure(registrator);
        AuthenticationComposition.Configure(registrator);
        HearingAidsComposition.Configure(registrator);
        HearingFitnessComposition.Configure(registrator);
        HearingFitnessStorageComposition.Configure(registrator);
        InAppNotificationsComposition.Configure(registrator);
        PairingFlowComposition.Configure(registrator);
        RemoteAssistanceComposition.Configure(registrator);
        RemoteControlComposition.Configure(registrator);
        ReusableBlocksComposition.Configure(registrator);
        StartupComposition.Configure(registrator);
        TroubleshootingComposition.Configure(registrator);
        WfuComposition.Configure(registrator);
        WatchIntegrationComposition.Configure(registrator);
    }
}
