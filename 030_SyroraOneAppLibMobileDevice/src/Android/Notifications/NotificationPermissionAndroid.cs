/*
 * Checks, explains and requests the Android notification permission.
 * IsNotificationPermissionGranted asks NotificationManagerCompat whether notifications are enabled
 * for the app context. CanShowPermissionRationale and ShowPermissionRationale support an
 * explanatory dialog that can open device settings. RequestNotificationPermission prompts at
 * runtime through the permission handler. Each method that needs an activity or context returns
 * false, or does nothing, when that is missing.
 */
using Android.Content;
using AndroidX.Core.App;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications;
using Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Microsoft.Maui.ApplicationModel;
using OperatingSystem = System.OperatingSystem;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Notifications;

public sealed class NotificationPermissionAndroid : INotificationPermission
{
    private readonly ILocalizer _localizer;
    private readonly IAppContextProvider _appContextProvider;
    private readonly IDeviceSettingsLauncher _deviceSettingsLauncher;
    private readonly IPermissionHandler _permissionHandler;

    public NotificationPermissionAndroid(ILocalizer localizer, IAppContextProvider appContextProvider, IDeviceSettingsLauncher deviceSettingsLauncher, IPermissionHandler permissionHandler)
    {
        _localizer = localizer;
        _appContextProvider = appContextProvider;
        _deviceSettingsLauncher = deviceSettingsLauncher;
        _permissionHandler = permissionHandler;
    }
    
    public Task<bool> IsNotificationPermissionGranted()
    {
        // Without an app context the notification manager cannot be obtained, so the result is
        // reported as not granted.
        if(_appContextProvider.AppContext is null)
            return Task.FromResult(false);
        
        var notificationManager = NotificationManagerCompat.From(_appContextProvider.AppContext);
        if (notificationManager is null)
            return Task.FromResult(false);

        return Task.FromResult(notificationManager.AreNotificationsEnabled());
    }

    public bool CanShowPermissionRationale()
    { 
        // This is true only when an activity exists and Android says the rationale should be shown
        // for POST_NOTIFICATIONS.
        return Platform.CurrentActivity is not null && 
               ActivityCompat.ShouldShowRequestPermissionRationale(Platform.CurrentActivity, PostNotificationsPermission.NotificationPermissionName);
    }

    public void ShowPermissionRationale()
    {
        if (Platform.CurrentActivity is null)
            return;
        
        var builder = new global::Android.App.AlertDialog.Builder(Platform.CurrentActivity);
        builder.SetTitle(_localizer.GetString("NotificationsPermissionDialog_TitleText"));
        builder.SetMessage(_localizer.GetString("NotificationsPermissionDialog_MessageText"));

        // The positive button is labelled Cancel and only closes the dialog. The negative button,
        // labelled Go To Settings, opens the settings page through the launcher.
        builder.SetPositiveButton(_localizer.GetString("Common_Cancel"), (_, _) => { });
        builder.SetNegativeButton(_localizer.GetString("Common_GoToSettings"), (senderAlert, args) =>
        {
            _deviceSettingsLauncher.OpenAppOrDefaultPage();
        });
        
        // The null-conditional call skips Show if Create returns null.
        builder.Create()?.Show();
    }

    public async Task<bool> RequestNotificationPermission()
    {
        if (Platform.CurrentActivity is null)
            return false;
        
        // POST_NOTIFICATIONS is a runtime permission only from API 33 on; on earlier versions no
        // prompt is made and true is returned.
        if (OperatingSystem.IsAndroidVersionAtLeast(33))
        {
            var status = await _permissionHandler.RequestPermissionAsync<PostNotificationsPermission>();
            return status == PermissionStatus.Granted;
        }

        return true;
    }
}
