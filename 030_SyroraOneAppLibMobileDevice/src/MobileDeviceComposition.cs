using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Telemetry;
#if ANDROID
using Syrora.OneApp.Lib.MobileDevice.Android;
using Syrora.OneApp.Lib.MobileDevice.Android.Background;
using Syrora.OneApp.Lib.MobileDevice.Android.Battery;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.BluetoothConnectedDevices;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Permission;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Services;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Telemetry;
using Syrora.OneApp.Lib.MobileDevice.Android.Deeplinks;
using Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettings;
using Syrora.OneApp.Lib.MobileDevice.Android.Location;
using Syrora.OneApp.Lib.MobileDevice.Android.Notifications;
using Syrora.OneApp.Lib.MobileDevice.Android.Watch;
#endif
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Background;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplinks;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.MobileDevice.Contracts.KeepAppAlive;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.MobileDevice.Contracts.MauiPopups;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Watch;
using Syrora.OneApp.Lib.MobileDevice.KeepAppAlive;
using Syrora.OneApp.Lib.MobileDevice.RemoteMicrophone;
using Syrora.OneApp.Lib.MobileDevice.Shared;
using Syrora.OneApp.Lib.MobileDevice.Shared.AudioVideo;
using Syrora.OneApp.Lib.MobileDevice.Shared.Background;
using Syrora.OneApp.Lib.MobileDevice.Shared.Battery;
using Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth;
using Syrora.OneApp.Lib.MobileDevice.Shared.Deeplinks;
using Syrora.OneApp.Lib.MobileDevice.Shared.MauiPopups;
using Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using DryIoc;

namespace Syrora.OneApp.Lib.MobileDevice;

/// <summary>
/// Registers the device-side services in the DryIoc container; registrations without a reuse
/// argument use the container's default reuse.
/// </summary>
public static class MobileDeviceComposition
{
    /// <summary>
    /// Platform services go in first, so the shared registrations below are added after them.
    /// </summary>
    public static void Configure(IRegistrator registrator)
    {
#if ANDROID
        ConfigurePlatformServices(registrator);
#endif

        registrator.Register<IBatteryInfo, BatteryInfo>();
        registrator.Register<IPermissionHandler, PermissionHandler>();
        registrator.Register<ISettingsDialogService, SettingsDialogService>();
        // Both this and the BluetoothStateTracker mapping below register under
        // IAppMessageSource<AppMessage>, so consumers that resolve all sources get both.
        registrator.Register<IAppMessageSource<AppMessage>, BluetoothPermissionMessageSource>(Reuse.Singleton);
        // Registered once as a concrete singleton and mapped to two interfaces, so the state
        // tracker and the message source share one instance.
        registrator.Register<BluetoothStateTracker>(Reuse.Singleton);
        registrator.RegisterMapping<IBluetoothStateTracker, BluetoothStateTracker>();
        registrator.RegisterMapping<IAppMessageSource<AppMessage>, BluetoothStateTracker>();
        registrator.Register<ICameraInfo, CameraInfo>();
        registrator.Register<IMicrophoneInfo, MicrophoneInfo>(Reuse.Singleton);
        registrator.Register<IAppStartService, BackgroundLifeTimeLogger>(Reuse.Singleton);
        registrator.Register<IDeferredDeepLinksRegistry, DeferredDeepLinksRegistry>(Reuse.Singleton);
        registrator.Register<IDeepLinkActionLauncher, DeepLinkActionLauncher>(Reuse.Singleton);
        registrator.Register<IDeeplinkKeys, DeeplinkKeys>();
        registrator.Register<IBackgroundTasksExecutor, BackgroundTasksExecutor>();
        registrator.Register<IKeepAppAliveManager, KeepAppAliveManager>();

        registrator.Register<IMauiPopupsService, MauiPopupsService>();
        registrator.Register<IMauiPreferenceMigrationWorker, BackgroundLifeTimeMigrationWorker>();
    }

#if ANDROID
    private static void ConfigurePlatformServices(IRegistrator registrator)
    {
        registrator.Register<IDeviceInfo, DeviceInfoAndroid>();
        registrator.Register<IDeviceSettingsLauncher, DeviceSettingsLauncher>();
        registrator.Register<IDeviceCalendarSettings, AndroidDeviceCalendarSettings>();
        registrator.Register<ILocationInfo, LocationInfoAndroid>(Reuse.Singleton);
        registrator.Register<ILocationTracker, LocationTrackerAndroid>(Reuse.Singleton);
        registrator.Register<IAndroidLocationListener, AndroidLocationListener>(Reuse.Singleton);
        registrator.Register<IDeviceCountryProvider, DeviceCountryProviderAndroid>(Reuse.Singleton);
        registrator.Register<IAppleWatchSessionManager, AppleWatchInfoDroid>();
        registrator.Register<IHearingInstrumentsStateTracker, AndroidHiStateTracker>();
        registrator.Register<IUnpairService, AndroidUnpairService>();
        registrator.Register<ITelemetryDataProvider, TelemetryDataProvider>();
        registrator.Register<ILeAudioFeatureDetector, AndroidLeAudioFeatureDetector>();
        registrator.Register<INotificationPermission, NotificationPermissionAndroid>();
        // RegisterMany exposes the singleton under the interfaces the type implements, so every
        // interface gets the same instance.
        registrator.RegisterMany<BatteryOptimizationsInfo>(Reuse.Singleton);
        registrator.RegisterMany<IgnoreBatteryOptimizationsFacade>(Reuse.Singleton);

        // Remote microphone and keyboard tracking use empty implementations on this platform.
        registrator.Register<IRemoteMicrophoneManager, EmptyMicrophoneManager>();

        registrator.Register<IKeyboardTracker, EmptyKeyboardTracker>(Reuse.Singleton);

        RegisterBluetooth(registrator);
        RegisterDeeplink(registrator);
        RegisterBackground(registrator);
    }

    /// <summary>
    /// The adapter is one singleton reached through both IBluetoothAdapter and
    /// ITurnOnBluetoothService, so adapter state is shared between them.
    /// </summary>
    private static void RegisterBluetooth(IRegistrator registrator)
    {
        registrator.Register<INativeServiceProvider, NativeServiceProvider>();
        registrator.Register<AndroidBluetoothAdapter>(Reuse.Singleton);
        registrator.RegisterMapping<IBluetoothAdapter, AndroidBluetoothAdapter>();
        registrator.RegisterMapping<ITurnOnBluetoothService, AndroidBluetoothAdapter>();
        registrator.Register<IBluetoothPermissionSource, AndroidBluetoothPermissionSource>(Reuse.Singleton);
    }

    private static void RegisterDeeplink(IRegistrator registrator)
    {
        registrator.Register<IDeepLinkExtractor<global::Android.Content.Intent>, AndroidDeepLinkExtractor>();
        registrator.Register<NotificationIdDeepLinkHandler>();
        registrator.Register<NotificationActionDeepLinkHandler>();
    }

    /// <summary>
    /// ContextValue is registered once and mapped to a getter and a setter interface, so a value
    /// set through IContextValueSetter is the one IAppContextProvider returns.
    /// </summary>
    private static void RegisterBackground(IRegistrator registrator)
    {
        registrator.Register<ContextValue>(Reuse.Singleton);
        registrator.RegisterMapping<IAppContextProvider, ContextValue>();
        registrator.RegisterMapping<IContextValueSetter, ContextValue>();
        // Makes the app context itself resolvable by reading it from IAppContextProvider at
        // resolve time, replacing any earlier registration of that type.
        registrator.RegisterDelegate(
            r => r.Resolve<IAppContextProvider>().AppContext,
            ifAlreadyRegistered: IfAlreadyRegistered.Replace
        );
        // The background tasks scheduler is a singleton that runs as an IAppReadyService.
        registrator.Register<IAppReadyService, AndroidBackgroundTasksScheduler>(Reuse.Singleton);
    }
#endif
}
