using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DryIoc;
using HearingInstrument.StandIn;
using MauiPlatformStandIn;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using OneAppCloudServices;
using PhoneBluetoothStandIn;
using PhoneSignInStandIn;
using ReactiveUI;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MediumService;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Setup;

namespace OneApp.Start;

/// <summary>
/// Starts the app as its host does: MauiProgram.CreateMauiApp(), the host's platform services (here the stand-in
/// phone: files, Bluetooth, the main thread; the hearing instrument stand-in on a wired medium; the loopback cloud of
/// app.config), then the App and its window; the window's creation starts the app (OnStart: the startup flow).
/// </summary>
public sealed class AppStart : IDisposable
{
    /// <summary>The loopback port of the cloud endpoint in the app's settings (155's app.config).</summary>
    public const int CloudPort = 18417;

    private readonly PhoneDispatcher _mainThread = new();

    public AppStart(string phoneDirectory)
    {
        // The app runs as on the phone, also where a test runner hosts it: ReactiveUI then sets up its schedulers for an
        // app (in a unit-test run it puts main-thread work on whatever thread is current).
        Splat.ModeDetector.OverrideModeDetector(Splat.ModeDetection.Mode.Run);
        PhonePlatform.Install(phoneDirectory);
        // The Android phone the app runs on (stand-in): its system services, the app's activity; its language English (UK).
        Java.Util.Locale.Default = new Java.Util.Locale("en", "GB");
        AndroidPlatformStandIn.AndroidPhone.Install(PhonePlatform.App.PackageName);
        Environment.SetEnvironmentVariable("HOME", phoneDirectory);
        // The app writes its log files under the phone's documents folder.
        Directory.CreateDirectory(Path.Combine(phoneDirectory, "Documents"));
        DispatcherProvider.SetCurrent(_mainThread);
        Cloud = new CloudServer(CloudPort, "ccs-example-key", "coredump-example-key");
        Instrument = new HearingInstrumentDevice();

        MauiApp = MauiProgram.CreateMauiApp();
        // ReactiveUI's schedulers as the phone's platform sets them (after the app's container became Splat's resolver,
        // whose start sets ReactiveUI's defaults): view-model work observed on the main thread runs on the phone's main thread.
        RxApp.MainThreadScheduler = new PhoneMainThreadScheduler(_mainThread);
        RxApp.TaskpoolScheduler = TaskPoolScheduler.Default;
        var container = (DryIoc.IContainer)MauiApp.Services;
        // What the platform composition (Android: 068, 030) gives the app: the phone's Bluetooth, the medium with the
        // instrument on it and its detection (the phone keeps its bonds in its data folder), the stored instrument settings in
        // the app's data folder.
        Bluetooth = PhoneBluetooth.Install(container);
        // The sign-in: MSAL's web view and the identity service are not reachable from MSAL's net10.0 build (see the README),
        // so the sign-in stand-in takes the place of 038's sign-in manager and token provider.
        SignIn = PhoneSignIn.Install(container);
        Medium = new HearingInstrumentMediumService(Instrument, "Left", Path.Combine(phoneDirectory, "bluetooth-bonds"));
        container.RegisterInstance<IMediumService>(Medium, IfAlreadyRegistered.Replace);
        container.RegisterInstance<IMediumDetection>(new WiredMediumDetection(), IfAlreadyRegistered.Replace);
        container.RegisterInstance<Syrora.OneApp.Lib.UI.Core.AppThemes.IThemeUpdater>(new PhoneTheme(), IfAlreadyRegistered.Replace);
        // The phone's platform services: the app's own Android classes (030, 020, 032, 036) on the stand-in Android phone,
        // registered as the Android composition registers them (MobileDeviceComposition.ConfigurePlatformServices,
        // DiagnosticsComposition.RegisterFirebase, NetworkingComposition, StorageComposition, UiComposition; built for Android only).
        AndroidPlatformServices.Register(container);
        container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation(), IfAlreadyRegistered.Replace);
        container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationTracker>(Location, IfAlreadyRegistered.Replace);
        // The remote-assistance cloud hub (in process, stubs/RemoteAssistanceCloudSession) and the phone's video call SDK
        // (stubs/VonageVideoStandIn), which the platform composition gives the app.
        container.RegisterMany<Galmeria.RemoteAssistance.CloudSession.RemoteAssistanceCloudSessionImplementation>(Reuse.Singleton);
        VonageVideoStandIn.VideoStandIn.Register(container);
        var dataFolder = Path.Combine(phoneDirectory, "hal");
        Directory.CreateDirectory(dataFolder);
        container.RegisterDelegate<Syrora.MpHal.ChipService.RemoteAssistance.IHIConfigurationStorage>(r => new Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage(
            dataFolder, r.Resolve<Syrora.MpHal.LoggingInterface.ILogger<Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage>>()), Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
    }

    public MauiApp MauiApp { get; }

    public CloudServer Cloud { get; }

    public PhoneBluetooth Bluetooth { get; }

    public PhoneSignIn SignIn { get; }

    public HearingInstrumentDevice Instrument { get; }

    public HearingInstrumentMediumService Medium { get; }

    /// <summary>The phone's location fixes (the app's location tracker).</summary>
    public PhoneLocationTracker Location { get; } = new();

    public Application App { get; private set; }

    public Window Window { get; private set; }

    public ISessionManager SessionManager => MauiApp.Services.GetRequiredService<ISessionManager>();

    /// <summary>Creates the App and its window on the main thread; the window's creation starts the app.</summary>
    public Task StartAsync() => _mainThread.InvokeAsync(() =>
    {
        var mauiContext = new MauiContext(MauiApp.Services);
        App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
        App.Handler = new HostApplicationHandler(mauiContext);
        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(mauiContext));
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        StartForegroundServices();
        return true;
    });

    /// <summary>
    /// The app's foreground service as the activity's post-create launches it (155's AndroidForegroundServiceLauncher and
    /// AndroidForegroundService, Android only): once the phone's Bluetooth permission is granted, the foreground services
    /// that start on app launch are started in their order.
    /// </summary>
    private void StartForegroundServices()
    {
        var services = MauiApp.Services;
        _foregroundService = services.GetRequiredService<Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission.IBluetoothPermissionSource>()
            .PermissionChange.FirstAsync(granted => granted).ObserveOn(TaskPoolScheduler.Default)
            .Subscribe(_ =>
            {
                foreach (var service in services.GetServices<Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices.IRunInForeground>()
                             .Where(service => service.ShouldStartOnAppLaunch).OrderBy(service => service.Order))
                    service.Start();
            });
    }

    private IDisposable _foregroundService;

    /// <summary>The page on top of the window's navigation stack (read on the main thread).</summary>
    public Task<Page> CurrentPageAsync() => _mainThread.InvokeAsync(() =>
        Window.Page is NavigationPage navigation ? navigation.Navigation.NavigationStack.LastOrDefault() : Window.Page);

    /// <summary>Waits until the startup flow has shown a page other than the splash screen; gives it.</summary>
    public async Task<Page> WaitForFirstPageAsync(TimeSpan timeout)
    {
        var until = DateTime.UtcNow + timeout;
        while (true)
        {
            var page = await CurrentPageAsync();
            if (page != null && page.GetType().Name != "SplashScreenPage")
                return page;
            if (DateTime.UtcNow > until)
                throw new TimeoutException($"The startup flow showed no page after the splash screen within {timeout} (top page: {page?.GetType().Name ?? "none"}).");
            await Task.Delay(100);
        }
    }

    public void Dispose()
    {
        _foregroundService?.Dispose();
        (MauiApp.Services as IDisposable)?.Dispose();
        Cloud.Dispose();
    }
}
