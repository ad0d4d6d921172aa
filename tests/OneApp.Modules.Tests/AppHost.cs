using DryIoc;
using MauiPlatformStandIn;
using Mobile.BuildTools.Configuration;
using OneAppCloudServices;
using Syrora.OneApp.Lib.AppMessaging.Composition;
using Syrora.OneApp.Lib.Configuration;
using Syrora.OneApp.Lib.Diagnostics;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.Composition;
using Syrora.OneApp.Lib.Networking;
using Syrora.OneApp.Lib.Storage.Composition;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.User;
using Syrora.OneApp.Module.HearingFitness.Storage;
using PhoneMailStandIn;
using Splat;

// The hosts install process-wide stand-ins (phone platform, app settings), so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OneApp.Modules.Tests;

/// <summary>
/// The libraries and feature modules composed as the app composes them, on a stand-in phone (files under a temporary
/// directory) with the app's settings, their cloud endpoint the loopback cloud stand-in.
/// </summary>
internal sealed class AppHost : IDisposable
{
    public const string CoreDumpSubscriptionKey = "coredump-test-key";

    /// <param name="withModuleUi">
    /// The module UI compositions are added by the test (they add their cores, the app's navigation and localizer);
    /// else the host composes Lib.UI and shows the app (the app's window and navigation).
    /// </param>
    /// <summary>No host is live: the last one was disposed and the next one is not built yet.</summary>
    private static volatile bool s_betweenHosts;

    public AppHost(bool withModuleUi = false)
    {
        s_betweenHosts = false;
        Root = Directory.CreateTempSubdirectory("oneapp-").FullName;
        PhonePlatform.Install(Root);
        PhonePlatform.Network.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.Internet;
        Environment.SetEnvironmentVariable("HOME", Root);
        // The app's own settings (155's app.config, beside the tests), with its cloud endpoint at this host's cloud stand-in.
        ConfigurationManager.Init();
        var settings = ConfigurationManager.Current.AppSettings;
        Cloud = new CloudServer(FreePort(), settings["Ccs_AuthorizationKey"], CoreDumpSubscriptionKey);
        settings["Ccs_Endpoint"] = Cloud.BaseAddress;

        Container = new Container();
        InternalFrameworkComposition.Configure(Container);
        ConfigurationComposition.Configure(Container);
        DiagnosticsComposition.Configure(Container);
        StorageComposition.Configure(Container);
        AppMessagingComposition.Configure(Container);
        NetworkingComposition.Configure(Container);
        UserComposition.Configure(Container);
        HearingFitnessStorageComposition.Configure(Container);
        Mail = PhoneMail.Install(Path.Combine(Root, "outbox"));
        if (!withModuleUi)
        {
            // The reusable blocks and about-the-app modules as the app composes them (075, 095 with their cores): their pages.
            Syrora.OneApp.Module.ReusableBlocks.UI.ReusableBlocksComposition.Configure(Container);
            Syrora.OneApp.Module.AboutTheApp.UI.AboutTheAppComposition.Configure(Container);
            // Lib.UI (036) as the app composes it: its core (037), the navigation, which runs in the app's window (ShowApp),
            // the localizer (the app's string resources), the app lifetime events.
            Syrora.OneApp.Lib.UI.UiComposition.Configure(Container);
            // The app's log points (028), which 036's screen-change logging writes to.
            Syrora.OneApp.Lib.LogPoints.Composition.LogPointsComposition.Configure(Container);
        }
        // The phone's platform services: the app's Android classes (030, 020, 032, 034, 036; registered as their Android compositions
        // register them) on the stand-in Android phone, set to English (UK).
        Java.Util.Locale.Default = new Java.Util.Locale("en", "GB");
        AndroidPlatformStandIn.AndroidPhone.Install(PhonePlatform.App.PackageName);
        Container.Register<IDeviceCountryProvider, Syrora.OneApp.Lib.MobileDevice.Android.Location.DeviceCountryProviderAndroid>(Reuse.Singleton);
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceInfo, Syrora.OneApp.Lib.MobileDevice.Android.DeviceInfoAndroid>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.INativeServiceProvider, Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.NativeServiceProvider>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Android.IAppContextProvider, Syrora.OneApp.Lib.MobileDevice.Android.Background.ContextValue>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher, Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettings.DeviceSettingsLauncher>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceSettingsLauncher, Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettingsLauncher>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceCalendarSettings, Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettings.AndroidDeviceCalendarSettings>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ILeAudioFeatureDetector, Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Services.AndroidLeAudioFeatureDetector>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices.IHearingInstrumentsStateTracker, Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.BluetoothConnectedDevices.AndroidHiStateTracker>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.Watch.IAppleWatchSessionManager, Syrora.OneApp.Lib.MobileDevice.Android.Watch.AppleWatchInfoDroid>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications.INotificationPermission, Syrora.OneApp.Lib.MobileDevice.Android.Notifications.NotificationPermissionAndroid>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.IKeyboardTracker, Syrora.OneApp.Lib.MobileDevice.Android.EmptyKeyboardTracker>(Reuse.Singleton);
        Container.Register<Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Logger.IFirebaseLoggerConfigurator, Syrora.OneApp.Lib.Diagnostics.Firebase.Logger.FirebaseLoggerConfigurator>();
        Container.Register<Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Crashlytics.ICrashlyticsWrapper, Syrora.OneApp.Lib.Diagnostics.Firebase.Crashlytics.CrashlyticsWrapper>();
        Container.Register<Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink.IApplicationStoreLinkFacade, Syrora.OneApp.Lib.Networking.ExternalLinks.WebLink.ApplicationStoreLinkFacade>(Reuse.Singleton);
        // 036's notification service on the phone's notification manager (with the app context; the deep-link keys it uses come
        // with 030's MobileDeviceComposition, which the tests that show notifications compose).
        Container.RegisterDelegate(r => r.Resolve<Syrora.OneApp.Lib.MobileDevice.Android.IAppContextProvider>().AppContext);
        Container.Register<Syrora.OneApp.Lib.UI.Core.Notifications.ILocalNotificationService, Syrora.OneApp.Lib.UI.Notifications.LocalNotificationService>(Reuse.Singleton);
        Container.Register<Syrora.OneApp.Lib.Storage.Contracts.Migration.ILegacyDataManager, Syrora.OneApp.Lib.Storage.Migration.LegacySecureStorage.LegacyDataManager>();
        // The phone's theme as the app's host gives it (examples/OneApp.Start; Android's is 036 ThemeUpdater).
        Container.RegisterInstance<Syrora.OneApp.Lib.UI.Core.AppThemes.IThemeUpdater>(new OneApp.Start.PhoneTheme());
        if (!withModuleUi)
            ShowApp();
        // ReactiveUI's schedulers as the phone's platform sets them (after Splat's resolver is set, whose start sets
        // ReactiveUI's defaults): view-model work observed on the main thread runs on the phone's main thread.
        ReactiveUI.RxApp.MainThreadScheduler = new OneApp.Start.PhoneMainThreadScheduler(PhoneMainThread);
        ReactiveUI.RxApp.TaskpoolScheduler = System.Reactive.Concurrency.TaskPoolScheduler.Default;
    }

    /// <summary>
    /// The phone's main thread, as the app's host gives it to MAUI (examples/OneApp.Start): one per process, as on a phone.
    /// MAUI's main-thread calls (036's navigation runs on it) go to it.
    /// </summary>
    private static readonly OneApp.Start.PhoneDispatcher PhoneMainThread = new();

    /// <remarks>
    /// As the app's host, the app runs as on the phone, also in the test runner (ReactiveUI's unit-test mode would run
    /// main-thread work on whatever thread is current, e.g. a page's progress timer beside the HAL's session states).
    /// </remarks>
    static AppHost()
    {
        Microsoft.Maui.Dispatching.DispatcherProvider.SetCurrent(PhoneMainThread);
        Splat.ModeDetector.OverrideModeDetector(Splat.ModeDetection.Mode.Run);
        // An error the disposed host's background work meets (its container, database and views are gone) ends
        // nothing; while a host is live, an unhandled error ends the run as ReactiveUI's own handler does.
        var handler = ReactiveUI.RxApp.DefaultExceptionHandler;
        ReactiveUI.RxApp.DefaultExceptionHandler = System.Reactive.Observer.Create<Exception>(e =>
        {
            if (!s_betweenHosts)
                handler.OnNext(e);
        });
    }

    /// <summary>The running application, with the app's resources (its App.xaml) and the container as its services.</summary>
    public Microsoft.Maui.Controls.Application App { get; private set; }

    /// <summary>The window's navigation page (the page the module's flow starts from at its bottom).</summary>
    public Microsoft.Maui.Controls.NavigationPage NavigationPage { get; private set; }

    /// <summary>
    /// The app as its host starts it (examples/OneApp.Start, 155's App.CreateWindow): the application's handler carries the
    /// container, the window shows a navigation page, and 036's navigation provider is bound to its navigation and the
    /// popup service. Popups a former test left open are closed first.
    /// </summary>
    private void ShowApp()
    {
        // As the app's MauiProgram: MAUI's hosting builds its own services (animations, dispatching) into the app's
        // container (155 ContainerConfiguration's service provider factory) and joins MAUI's MainThread to the host's dispatcher.
        var builder = Microsoft.Maui.Hosting.MauiApp.CreateBuilder();
        builder.ConfigureContainer(new DryIoc.Microsoft.DependencyInjection.DryIocServiceProviderFactory(Container));
        builder.Build();
        OnMainThread(() =>
        {
            Mopups.Services.MopupService.Instance.PopAllAsync(false).GetAwaiter().GetResult();
            // As the app's container setup (155 ContainerConfiguration): Splat's locator answers from the container.
            Splat.Locator.SetLocator(new Splat.DryIoc.DryIocDependencyResolver(Container));
            Splat.Locator.CurrentMutable.InitializeSplat();
            var mauiContext = new Microsoft.Maui.MauiContext(Container);
            App = new Microsoft.Maui.Controls.Application();
            // App.xaml's dictionaries are named relative to its place in 155 (src/), as XamlC resolves them there.
            Microsoft.Maui.Controls.Xaml.Extensions.LoadFromXaml(App, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "App.xaml"))
                .Replace("Source=\"", "Source=\"/src/"));
            App.Handler = new OneApp.Start.HostApplicationHandler(mauiContext);
            Microsoft.Maui.Controls.Application.Current = App;
            NavigationPage = new Microsoft.Maui.Controls.NavigationPage(new Microsoft.Maui.Controls.ContentPage());
            _ = new Microsoft.Maui.Controls.Window(NavigationPage);
            Container.Resolve<Syrora.OneApp.Lib.UI.Navigation.INavigationProvider>().Initialize(NavigationPage.Navigation, Mopups.Services.MopupService.Instance);
            return true;
        });
    }

    /// <summary>The view model of the popup or page on top (read on the main thread, as the app shows it).</summary>
    public object? CurrentViewModel => OnMainThread(() =>
        (Mopups.Services.MopupService.Instance.PopupStack.LastOrDefault() ?? NavigationPage.Navigation.NavigationStack.LastOrDefault())?.BindingContext);

    /// <summary>Runs the function on the main thread (at once when already there: a job's steps go on where the app's navigation ends).</summary>
    internal static T OnMainThread<T>(Func<T> function) =>
        PhoneMainThread.IsDispatchRequired ? PhoneMainThread.InvokeAsync(function).GetAwaiter().GetResult() : function();

    public string Root { get; }

    public CloudServer Cloud { get; }

    public PhoneMail Mail { get; }

    public Container Container { get; }

    public T Resolve<T>() => Container.Resolve<T>();

    /// <summary>Runs the app start services as the app does, in their order.</summary>
    public void StartServices()
    {
        foreach (var service in Container.ResolveMany<IAppStartService>().OrderBy(s => s.Order))
            service.Start();
    }

    public void Dispose()
    {
        if (App != null)
        {
            // The next host's services are not this container's.
            Splat.Locator.SetLocator(new Splat.ModernDependencyResolver());
            Splat.Locator.CurrentMutable.InitializeSplat();
        }
        s_betweenHosts = true;
        Container.Dispose();
        // The cloud stand-in answers until the test run ends: a request the disposed app still has in flight (the
        // signed-in profile's country) would otherwise meet the stopping listener's own HTML error page.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Cloud.Dispose();
    }

    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
