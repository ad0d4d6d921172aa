/*
 * Registers Android implementations of the app's device, diagnostics, storage, UI, networking and
 * troubleshooting contracts in a DryIoc container. Most registrations pass
 * IfAlreadyRegistered.Replace, so calling Register after another composition swaps the earlier
 * registration of those contracts for the Android one. The RegisterMany call and the two page
 * registrations do not pass it. One ContextValue singleton is exposed under three contracts.
 */
using DryIoc;
using Syrora.OneApp.Lib.MobileDevice.Android;
using Syrora.OneApp.Lib.MobileDevice.Android.Background;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Services;
using Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettings;
using Syrora.OneApp.Lib.MobileDevice.Android.Location;
using Syrora.OneApp.Lib.MobileDevice.Android.Notifications;
using Syrora.OneApp.Lib.MobileDevice.Android.Watch;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Watch;

namespace OneApp.Start;

/// <summary>
/// The Android platform services of the app as its Android composition registers them (030
/// MobileDeviceComposition.ConfigurePlatformServices, 020 DiagnosticsComposition.RegisterFirebase, 032
/// NetworkingComposition, 034 StorageComposition, 036 UiComposition, 059 TroubleshootingComposition; all built for Android only): the app's own Android classes, which run here on the stand-in
/// Android phone (stubs/AndroidPlatformStandIn). Same services, types and reuse as there, for the classes that build.
/// </summary>
internal static class AndroidPlatformServices
{
    public static void Register(DryIoc.IContainer container)
    {
        // Replace makes a registration here supersede an existing default registration of the same
        // service type, instead of being added beside it.
        const IfAlreadyRegistered replace = IfAlreadyRegistered.Replace;
        // 030 (MobileDeviceComposition.ConfigurePlatformServices, RegisterBluetooth, RegisterBackground)
        container.Register<IDeviceInfo, DeviceInfoAndroid>(ifAlreadyRegistered: replace);
        // Two different contracts share the simple name IDeviceSettingsLauncher, so both lines use
        // full names, and each contract gets its own implementation.
        container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher, Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettings.DeviceSettingsLauncher>(ifAlreadyRegistered: replace);
        container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceSettingsLauncher, Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettingsLauncher>(ifAlreadyRegistered: replace);
        container.Register<IDeviceCalendarSettings, AndroidDeviceCalendarSettings>(ifAlreadyRegistered: replace);
        // Singleton: one instance for the container's lifetime. Registrations without a Reuse
        // argument use the container's default reuse.
        container.Register<IDeviceCountryProvider, DeviceCountryProviderAndroid>(Reuse.Singleton, ifAlreadyRegistered: replace);
        container.Register<IAppleWatchSessionManager, AppleWatchInfoDroid>(ifAlreadyRegistered: replace);
        container.Register<ILeAudioFeatureDetector, AndroidLeAudioFeatureDetector>(ifAlreadyRegistered: replace);
        container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices.IHearingInstrumentsStateTracker,
            Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.BluetoothConnectedDevices.AndroidHiStateTracker>(ifAlreadyRegistered: replace);
        container.Register<INotificationPermission, NotificationPermissionAndroid>(ifAlreadyRegistered: replace);
        // The Android composition's EmptyMicrophoneManager (internal to 030).
        container.Register(typeof(IRemoteMicrophoneManager),
            typeof(Syrora.OneApp.Lib.MobileDevice.MobileDeviceComposition).Assembly.GetType("Syrora.OneApp.Lib.MobileDevice.RemoteMicrophone.EmptyMicrophoneManager", true),
            ifAlreadyRegistered: replace);
        container.Register<IKeyboardTracker, EmptyKeyboardTracker>(Reuse.Singleton, ifAlreadyRegistered: replace);
        container.Register<INativeServiceProvider, NativeServiceProvider>(ifAlreadyRegistered: replace);
        // The two mappings below resolve IAppContextProvider and IContextValueSetter to this same
        // singleton registration, so both contracts get the same object.
        container.Register<ContextValue>(Reuse.Singleton, ifAlreadyRegistered: replace);
        container.RegisterMapping<IAppContextProvider, ContextValue>(ifAlreadyRegistered: replace);
        container.RegisterMapping<IContextValueSetter, ContextValue>(ifAlreadyRegistered: replace);
        // Registers the provider's AppContext under that property's type; the value is read from
        // the provider whenever the delegate runs.
        container.RegisterDelegate(r => r.Resolve<IAppContextProvider>().AppContext, ifAlreadyRegistered: replace);
        // 020 (DiagnosticsComposition.RegisterFirebase)
        container.Register<Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Logger.IFirebaseLoggerConfigurator,
            Syrora.OneApp.Lib.Diagnostics.Firebase.Logger.FirebaseLoggerConfigurator>(ifAlreadyRegistered: replace);
        container.Register<Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Crashlytics.ICrashlyticsWrapper,
            Syrora.OneApp.Lib.Diagnostics.Firebase.Crashlytics.CrashlyticsWrapper>(ifAlreadyRegistered: replace);
        container.Register<Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Storage.IFirebaseStorageWrapper,
            Syrora.OneApp.Lib.Diagnostics.Firebase.Storage.FirebaseStorageWrapper>(ifAlreadyRegistered: replace);
        // 036 (UiComposition.RegisterPlatformDependencies)
        container.RegisterMany<Syrora.OneApp.Lib.UI.Notifications.LocalNotificationService>(Reuse.Singleton);
        // 034 (StorageComposition.RegisterMigration, Android only): the legacy secure storage's reader
        container.Register<Syrora.OneApp.Lib.Storage.Contracts.Migration.ILegacyDataManager,
            Syrora.OneApp.Lib.Storage.Migration.LegacySecureStorage.LegacyDataManager>(ifAlreadyRegistered: replace);
        // 059 (TroubleshootingComposition.RegisterPlatformDependencies): the troubleshooting pages of the Android build
        Syrora.OneApp.Lib.UI.Navigation.Extensions.RegistratorViewExtensions.RegisterPage<Syrora.OneApp.Module.Troubleshooting.UI.Views.Android.PairAgainHearingAidsToDevicePage,
            Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids.Android.PairAgainHearingAidsToDeviceViewModel>(container);
        Syrora.OneApp.Lib.UI.Navigation.Extensions.RegistratorViewExtensions.RegisterPage<Syrora.OneApp.Module.Troubleshooting.UI.Views.Android.RestartTheAppPage,
            Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.RestartTheAppViewModel>(container);
        // 032 (NetworkingComposition)
        container.Register<Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink.IApplicationStoreLinkFacade,
            Syrora.OneApp.Lib.Networking.ExternalLinks.WebLink.ApplicationStoreLinkFacade>(Reuse.Singleton, ifAlreadyRegistered: replace);
    }
}
