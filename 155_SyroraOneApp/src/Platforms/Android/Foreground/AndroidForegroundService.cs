/*
 * Runs the app's Android foreground service. It resolves its collaborators from the Splat locator,
 * builds one notification, promotes itself to the foreground, starts each IRunInForeground that
 * asks to start on launch in ascending Order, and drives the widget dispatcher. On API 34 and
 * later it first promotes with only the connected-device type, then adds the location type once
 * location permission is seen as granted while the app is in the foreground. A failed promotion is
 * retried on the next return to the foreground. Removing the task tears everything down and kills
 * the process unless keep-alive is enabled and the watchdog is running.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.Versioning;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Wrapper.Watchdog;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.MobileDevice.Contracts.KeepAppAlive;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Platforms.Android.Widget;
using Syrora.OneApp.Platforms.Android.Widget.AppState;
using ReactiveUI;
using Splat;
using ForegroundService = Android.Content.PM.ForegroundService;

namespace Syrora.OneApp.Platforms.Android.Foreground;

/// <summary>
/// The manifest entry declares both types because every type later passed to StartForeground must
/// be among the declared ones.
/// </summary>
[Service(
    ForegroundServiceType = ForegroundService.TypeLocation |
                            ForegroundService.TypeConnectedDevice
)]
public sealed class AndroidForegroundService : Service
{
    /// <summary>
    /// Read once from IAndroidForegroundNotificationIdProvider, and the same id is passed to every
    /// StartForeground call, so each later promotion targets the same notification.
    /// </summary>
    private readonly int _notificationId;
    private readonly IEnumerable<IRunInForeground> _foregroundServices;
    private readonly IAppLogger<AndroidForegroundService> _logger;
    private readonly IAndroidForegroundNotificationFactory _foregroundNotificationFactory;
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource;
    private readonly IWidgetAppStateDispatcher _widgetDispatcher;
    private readonly IWidgetStateTracker _widgetStateTracker;
    private readonly ISessionManager _sessionManager;
    private IDisposable? _onApplicationInForegroundSubscription;
    private IDisposable? _showNotificationRetrySubscription;

    /// <summary>
    /// Built in OnCreate; while it is null, StartForegroundService skips promotion.
    /// </summary>
    private Notification? _notification;

    /// <summary>
    /// Android creates the service itself, so the other dependencies come from Locator.Current;
    /// ContainerConfiguration.Setup must already have installed the DryIoc resolver, or these
    /// lookups find nothing.
    /// </summary>
    internal AndroidForegroundService(IEnumerable<IRunInForeground> foregroundServices)
    {
        _foregroundServices = foregroundServices;
        _widgetDispatcher = Locator.Current.GetService<IWidgetAppStateDispatcher>();
        _appLifetimeEventsSource = Locator.Current.GetService<IAppLifetimeEventsSource>();
        _logger = Locator.Current.GetService<IAppLogger<AndroidForegroundService>>();
        _foregroundNotificationFactory = Locator.Current.GetService<IAndroidForegroundNotificationFactory>();
        _widgetStateTracker = Locator.Current.GetService<IWidgetStateTracker>();

        var notificationIdProvider = Locator.Current.GetService<IAndroidForegroundNotificationIdProvider>();
        _notificationId = notificationIdProvider.Id;
        _sessionManager = Locator.Current.GetService<ISessionManager>();
    }

    /// <summary>
    /// This is the constructor Android uses; it gathers every IRunInForeground registration from
    /// the locator.
    /// </summary>
    public AndroidForegroundService() :
        this(Locator.Current.GetServices<IRunInForeground>())
    {
        // Default Constructor
    }
    
    public override void OnCreate()
    {
        base.OnCreate();
        _notification = _foregroundNotificationFactory.CreateNotification();

        _logger?.Debug(
            "Foreground service created",
            nameof(OnCreate));
    }

    /// <summary>
    /// Returning null means the service can only be started, not bound.
    /// </summary>
    public override IBinder OnBind(Intent? intent)
    {
        return null!;
    }

    /// <summary>
    /// Before API 29, the last tracked widget state is resent after a configuration change.
    /// </summary>
    public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
    {
        base.OnConfigurationChanged(newConfig);
        RefreshWidgetOnOldAndroid();
    }

    public override StartCommandResult OnStartCommand(
        Intent? intent,
        StartCommandFlags flags,
        int startId)
    {
        // Without either BLUETOOTH_CONNECT or BLUETOOTH_SCAN, a connected-device foreground
        // service cannot run on API 34+. The service then tears itself down and returns NotSticky
        // so the system does not recreate it.
        if (OperatingSystem.IsAndroidVersionAtLeast(34) && !HasRequiredBluetoothPermission())
        {
            _logger?.Information(
                "Missing Bluetooth permissions, stopping service",
                nameof(OnStartCommand));
            OnDestroy();
            return StartCommandResult.NotSticky;
        }

        // Promotion comes before any IRunInForeground starts, so they run with the service already
        // in the foreground.
        ShowNotification();

        // The order for starting services are here, based on InitializationOrder.
        _foregroundServices
            .Where(x => x.ShouldStartOnAppLaunch)
            .OrderBy(x => x.Order)
            .ForEach(service =>
            {
                service.Start();
            });


        _logger?.Debug(
            $"Foreground service started, NotificationId={_notificationId}, notification={_notification}",
            nameof(OnStartCommand));

        // Each return to the foreground refreshes the widget off the main thread. Any retry
        // subscription ShowNotification left behind is kept separately.
        _onApplicationInForegroundSubscription = _appLifetimeEventsSource.WhenEnterForeground()
            .ObserveOn(RxApp.TaskpoolScheduler)
            .Subscribe(_ => _widgetDispatcher.Refresh());

        // Sticky asks the system to recreate the service after it is killed, which runs
        // OnStartCommand again.
        return StartCommandResult.Sticky;
    }

    /// <summary>
    /// The process survives task removal only when keep-alive is enabled and the watchdog also
    /// reports running. If either is false, the session is terminated, the service is destroyed and
    /// the process is killed.
    /// </summary>
    public override void OnTaskRemoved(global::Android.Content.Intent? rootIntent)
    {
        base.OnTaskRemoved(rootIntent);
        if (!IsKeepAliveEnabled() || !IsWatchdogRunning())
        {
            _logger?.Debug(
                "OnTaskRemoved invoked, Foreground services stopped and service stopped.",
                nameof(OnTaskRemoved));
            DisconnectInstruments();
            OnDestroy();
            // This ends the process at once, so any cleanup must already have run in the two calls
            // above.
            Process.KillProcess(Process.MyPid());
        }
    }

    private bool IsWatchdogRunning()
    {
        var watchdog = Locator.Current.GetService<IWatchdog>();
        return watchdog.IsServiceRunning;
    }

    private bool IsKeepAliveEnabled()
    {
        var keepAppAliveService = Locator.Current.GetService<IKeepAppAliveManager>();
        return keepAppAliveService.Enabled;
    }

    /// <summary>
    /// This is also called directly from OnStartCommand and OnTaskRemoved. It disposes both
    /// subscriptions, stops the widget dispatcher and every IRunInForeground (including those not
    /// started on launch), removes the notification and stops the service.
    /// </summary>
    public override void OnDestroy()
    {
        _onApplicationInForegroundSubscription?.Dispose();
        _showNotificationRetrySubscription?.Dispose();
        _widgetDispatcher.Stop();
        _foregroundServices.ForEach(item => item.Stop());
        StopForeground(StopForegroundFlags.Remove);
        StopSelf();
        base.OnDestroy();
    }

    /// <summary>
    /// Blocks the caller for at most two seconds while the session is switched to terminated mode.
    /// On timeout, Wait returns false and execution continues. A faulted task throws from Wait, and
    /// the exception is logged as a warning.
    /// </summary>
    private void DisconnectInstruments()
    {
        try
        {
            Task.Run(() => _sessionManager?.SetSessionModeAsync(new TerminatedSessionMode()))
                .Wait(TimeSpan.FromSeconds(2));
        }
        catch (Exception ex)
        {
            _logger?.Warning(ex, "Error occurred when terminating session",nameof(DisconnectInstruments));
        }
    }
    
    /// <summary>
    /// Returns true when any process in the list has Foreground importance. If the activity manager
    /// or the list is unavailable, it returns false.
    /// </summary>
    private bool IsInForeground()
    {
        if (GetSystemService(ActivityService) is ActivityManager activityManager)
        {
            var runningAppProcesses = activityManager.RunningAppProcesses;
            return runningAppProcesses?.Any(x => x.Importance == Importance.Foreground) ?? false;
        }

        return false;
    }

    /// <summary>
    /// Any earlier retry subscription is disposed first, so at most one exists. When promotion
    /// throws, a subscription reruns this method on each return to the foreground; the rerun
    /// disposes that subscription before trying again.
    /// </summary>
    private void ShowNotification()
    {
        try
        {
            _showNotificationRetrySubscription?.Dispose();
            // On API 34+ promotion happens in two stages, explained below. Older versions promote
            // once with the manifest types and then start the widget dispatcher on the task pool.
            if (OperatingSystem.IsAndroidVersionAtLeast(34))
            {
                StartForegroundServiceForSdk34();
            }
            else
            {
                StartForeground(_notificationId, _notification);
                RunOnBackgroundThread(() =>
                {
                    _widgetDispatcher.Start();
                });
                _logger?.Debug(
                    "Foreground service started",
                    nameof(ShowNotification));
            }
        }
        catch (Exception ex)
        {
            _logger?.Debug(
                $"Exception on start Foreground Service caught, message={ex.Message}",
                nameof(ShowNotification));

            _showNotificationRetrySubscription = _appLifetimeEventsSource.WhenEnterForeground()
                .Subscribe(_ => ShowNotification());
        }
    }
    /// <summary>
    /// Does nothing until OnCreate has built the notification.
    /// </summary>
    [SupportedOSPlatform("android34.0")]
    private void StartForegroundService(ForegroundService foregroundServiceType)
    {
        if (_notification != null)
        {
            StartForeground(_notificationId, _notification, foregroundServiceType);
        }
    }

    /// <summary>
    /// The first promotion uses only the connected-device type. A task-pool chain then starts the
    /// widget dispatcher and waits for location to become usable. Take(1) makes the two-type
    /// promotion and the widget refresh happen at most once.
    /// </summary>
    [SupportedOSPlatform("android34.0")]
    private void StartForegroundServiceForSdk34()
    {
        var locationInfo = Locator.Current.GetService<ILocationInfo>();

        // There are two triggers: the first granted value from PermissionGranted, kept only if the
        // app is in the foreground at that moment, and any return to the foreground when
        // IsLocationPermissionGranted is true. For example, if permission is granted while the app
        // is in the background, the first branch emits nothing, and the next return to the
        // foreground performs the promotion.
        var addLocationForegroundService =
            locationInfo.PermissionGranted.FirstAsync(permission => permission)
                .Where(_ => IsInForeground())
                .Merge(_appLifetimeEventsSource.WhenEnterForeground().WhereAsync(_ => locationInfo.IsLocationPermissionGranted()))
                .Do(isGranted =>
                {
                    _logger?.Debug(
                        $"ForegroundService able to add location type: {isGranted}",
                        nameof(StartForegroundServiceForSdk34));
                })
                .Where(isGranted => isGranted)
                .Select(_ => Unit.Default)
                .Take(1)
                .Do(_ =>
                    StartForegroundService(
                        ForegroundService.TypeLocation |
                        ForegroundService.TypeConnectedDevice))
                .Do(_ => _widgetDispatcher.Refresh())
                .Do(_ =>
                {
                    _logger?.Debug(
                        "ForegroundService refreshed after location permission granted.",
                        nameof(StartForegroundServiceForSdk34));
                });

        // This runs synchronously, so the service is in the foreground before any asynchronous
        // work starts.
        StartForegroundService(
                ForegroundService.TypeConnectedDevice);
        // Concat delays the wait for location permission until after the widget dispatcher has
        // started.
        Observable.Return(Unit.Default, RxApp.TaskpoolScheduler)
            .Do(_ =>
            {
                _logger?.Debug(
                    "ForegroundService started with Bluetooth type only.",
                    nameof(StartForegroundServiceForSdk34));
            })
            .Do(_ => _widgetDispatcher.Start())
            .Concat(addLocationForegroundService)
            .ObserveOn(RxApp.TaskpoolScheduler)
            .Subscribe();
    }

    [SupportedOSPlatform("android34.0")]
    private bool HasRequiredBluetoothPermission()
    {
        // Either permission is enough.
        return CheckSelfPermission(global::Android.Manifest.Permission.BluetoothConnect) ==
               global::Android.Content.PM.Permission.Granted ||
               CheckSelfPermission(global::Android.Manifest.Permission.BluetoothScan) ==
               global::Android.Content.PM.Permission.Granted;
    }

    private static void RunOnBackgroundThread(Action action)
    {
        // Queues the action on the Rx task pool and returns without waiting.
        RxApp.TaskpoolScheduler.Schedule(action);
    }
    
    private void RefreshWidgetOnOldAndroid()
    {
        // API 29 and later skip this step; only older versions need the state resent.
        if (OperatingSystem.IsAndroidVersionAtLeast(29))
        {
            return;
        }

        _widgetDispatcher.SendLastAppState(_widgetStateTracker.CurrentState);
    }
}
