using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications;
using Platform = Syrora.OneApp.Lib.MobileDevice.Contracts.Platform;

namespace OneApp.Start;

/// <summary>The phone's identity as 030's Android device info gives it (that part is Android only): a stand-in phone.</summary>
internal sealed class PhoneInfo : IDeviceInfo
{
    public Version OsVersion { get; } = new(14, 0);

    public string DeviceModel => "StandInPhone";

    public string DeviceManufacturer => "StandIn";

    public Platform GetPlatform() => Platform.Android;

    public string GetSecurityPatch() => "2026-01-01";

    /// <summary>The app's standby bucket: in use.</summary>
    public string Bucket => "ACTIVE";

    public Task<bool> CheckIfBackgroundRefreshIsEnabled() => Task.FromResult(true);
}

/// <summary>
/// The phone's notification permission (030's Android one is Android only): not granted until the app asks; the
/// phone's user then answers <see cref="Answer"/>.
/// </summary>
internal sealed class PhoneNotifications : INotificationPermission
{
    private bool _granted;

    public bool Answer { get; set; } = true;

    public int Requests { get; private set; }

    public Task<bool> IsNotificationPermissionGranted() => Task.FromResult(_granted);

    public bool CanShowPermissionRationale() => false;

    public void ShowPermissionRationale()
    {
    }

    public Task<bool> RequestNotificationPermission()
    {
        Requests++;
        _granted = Answer;
        return Task.FromResult(_granted);
    }
}

/// <summary>
/// The app's storage of its earlier versions (Android's legacy secure storage, 034's reader is Android only): this
/// phone had no earlier version installed, so it holds nothing.
/// </summary>
internal sealed class PhoneLegacyStorage : Syrora.OneApp.Lib.Storage.Contracts.Migration.ILegacyDataManager
{
    public Task<string> ReadFromLegacyStorage(string key) => Task.FromResult<string>(null);

    public void ClearLegacyStorage()
    {
    }
}

/// <summary>The phone's country as its telephony service gives it (030's reader is Android only).</summary>
internal sealed class PhoneCountry : Syrora.OneApp.Lib.MobileDevice.Contracts.Location.IDeviceCountryProvider
{
    public Syrora.OneApp.Lib.InternalFramework.Location.CountryCode GetDeviceCountryCode() => new("GB");
}

/// <summary>
/// The crash/analytics reporting service's switch on the phone (020's Firebase configurator is Android only; no such
/// service here): keeps whether the app turned analytics on.
/// </summary>
internal sealed class PhoneAnalytics : Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Logger.IFirebaseLoggerConfigurator
{
    public bool IsAnalyticsEnabled { get; private set; }

    public void SetAnalyticsStatus(bool enableFirebaseAnalytics) => IsAnalyticsEnabled = enableFirebaseAnalytics;
}

/// <summary>
/// The phone's notification shade (036's local notification service is Android only): the notifications the app
/// shows, by id; each one asked for is also reported by its log point identifier, as the Android service reports them.
/// </summary>
internal sealed class PhoneNotificationShade : Syrora.OneApp.Lib.UI.Core.Notifications.ILocalNotificationService,
    Syrora.OneApp.Lib.UI.Core.Notifications.ILocalNotificationRequestTracker
{
    private readonly System.Reactive.Subjects.Subject<string> _requested = new();
    private readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, Syrora.OneApp.Lib.UI.Core.Notifications.INotificationModel> _shown = new();

    public IReadOnlyCollection<Syrora.OneApp.Lib.UI.Core.Notifications.INotificationModel> Shown => _shown.Values.ToList();

    public void DisplayNotification<TModel>(TModel notificationModel) where TModel : Syrora.OneApp.Lib.UI.Core.Notifications.INotificationModel
    {
        _shown[notificationModel.NotificationId] = notificationModel;
        _requested.OnNext(notificationModel.LogPointNotificationIdentifier);
    }

    public void UpdateNotification<TModel>(TModel notificationModel) where TModel : Syrora.OneApp.Lib.UI.Core.Notifications.INotificationModel =>
        _shown[notificationModel.NotificationId] = notificationModel;

    public void RemoveNotification(Guid notificationId) => _shown.TryRemove(notificationId, out _);

    public IDisposable Subscribe(IObserver<string> observer) => _requested.Subscribe(observer);
}

/// <summary>
/// The crash reporting service's client on the phone (020's Crashlytics wrapper is Android only; no such service here):
/// this install never crashed; the user id and custom values it is given are kept.
/// </summary>
internal sealed class PhoneCrashReports : Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Crashlytics.ICrashlyticsWrapper
{
    public string UserId { get; private set; }

    public System.Collections.Concurrent.ConcurrentDictionary<string, string> CustomValues { get; } = new();

    public bool DidCrashOnPreviousExecution() => false;

    public void SetUserId(string userId) => UserId = userId;

    public void SetCustomValue(string key, string value) => CustomValues[key] = value;
}

/// <summary>The phone's calendar setting (030's reader is Android only): the week starts as the phone's culture says.</summary>
internal sealed class PhoneCalendar : Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceCalendarSettings
{
    public DayOfWeek GetFirstDayOfWeek() => System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
}

/// <summary>
/// The phone's settings app (030's launcher is Android only): no settings app here, so the page asked for is kept as
/// the one the phone would show.
/// </summary>
internal sealed class PhoneSettingsApp : Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher,
    Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceSettingsLauncher
{
    public string OpenedPage { get; private set; }

    public void OpenDefaultPage() => OpenedPage = "Default";

    public void OpenAppOrDefaultPage() => OpenedPage = "App";

    public void OpenBluetoothOrDefaultPage() => OpenedPage = "Bluetooth";

    public void OpenBluetoothAppSettingsOrDefaultPage() => OpenedPage = "BluetoothAppSettings";

    public void OpenApplicationsOrDefaultPage() => OpenedPage = "Applications";

    public void OpenGlobalLocationSettingWindow() => OpenedPage = "Location";

    public bool IsAccessibilityHearingDevicesAvailable() => false;

    public Task OpenAccessibilityHearingDevicesPage()
    {
        OpenDefaultPage();
        return Task.CompletedTask;
    }
}

/// <summary>
/// The phone's location service (030's is Android only): location on; the app's permission not granted until it
/// asks, the phone's user then grants it.
/// </summary>
internal sealed class PhoneLocation : Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo
{
    private readonly System.Reactive.Subjects.BehaviorSubject<bool> _granted = new(false);

    public IObservable<bool> PermissionGranted => _granted;

    public bool LocationEnabled => true;

    public bool LocationServicesAvailable => true;

    public bool SupportsPreciseLocation => true;

    public bool SupportsLocationInUse => false;

    public bool PreciseLocationEnabled => _granted.Value;

    public Task<bool> IsLocationPermissionGranted() => Task.FromResult(_granted.Value);

    public Task<bool> RequestLocationPermission()
    {
        _granted.OnNext(true);
        return Task.FromResult(true);
    }
}

/// <summary>
/// The phone's app store (the app's store page: no store here): the link is not opened, nothing is bought.
/// </summary>
internal sealed class PhoneAppStore : Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink.IApplicationStoreLinkFacade
{
    public int LinkRequests { get; private set; }

    public Task OpenStoreAppLink()
    {
        LinkRequests++;
        return Task.CompletedTask;
    }
}

/// <summary>
/// The phone's remote microphone (the phone's microphone streamed to the instruments: an iOS feature, 030 has no
/// Android one): not supported on this phone, stays inactive.
/// </summary>
internal sealed class PhoneRemoteMicrophone : Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.IRemoteMicrophoneManager
{
    private readonly System.Reactive.Subjects.BehaviorSubject<Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.RemoteMicrophoneState> _state = new(new());

    public bool IsSupported() => false;

    public bool IsActive => _state.Value.IsActive;

    public Task<bool> PickRoute() => Task.FromResult(false);

    public Task<Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.RemoteMicError?> Start() =>
        Task.FromResult<Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.RemoteMicError?>(
            Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.RemoteMicError.General);

    public bool Stop() => false;

    public IObservable<Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.RemoteMicrophoneState> StateChangedObservable => _state;
}

/// <summary>The phone's watch link (an iPhone's Apple Watch session; this phone has none): no watch connected.</summary>
internal sealed class PhoneWatchSession : Syrora.OneApp.Lib.MobileDevice.Contracts.Watch.IAppleWatchSessionManager
{
    public bool IsSendingDataAllowed => false;

    public void ActivateSession()
    {
    }

    public Task<bool> HasAppleWatchConnectedAsync() => Task.FromResult(false);
}

/// <summary>The phone's Bluetooth LE Audio support (030's detector is Android only): this phone has none.</summary>
internal sealed class PhoneLeAudio : Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ILeAudioFeatureDetector
{
    public bool IsLeAudioAvailable => false;

    public bool IsTwoWayAudioAvailable => false;
}

/// <summary>The phone's on-screen keyboard (030's tracker is Android only): no one types here, so it stays hidden.</summary>
internal sealed class PhoneKeyboard : Syrora.OneApp.Lib.MobileDevice.Contracts.IKeyboardTracker
{
    private readonly System.Reactive.Subjects.BehaviorSubject<bool> _visible = new(false);

    public bool IsKeyboardVisible => _visible.Value;

    public IObservable<bool> KeyboardVisibilityChanges => _visible;
}
