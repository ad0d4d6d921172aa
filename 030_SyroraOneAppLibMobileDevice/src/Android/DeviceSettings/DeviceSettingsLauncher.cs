/*
 * Opens system settings screens from the application context. Most methods build an intent for a
 * settings action, add NewTask because the start comes from a non-activity context, and start it;
 * nothing happens when no context is available. The location method instead asks Google Play
 * services to check the settings for a high-accuracy request. When that check fails, the failure
 * listener can show the system's resolution dialog. On this platform, the accessibility
 * hearing-device members report no support and do nothing.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettings;
using global::Android;
using global::Android.Content;
using global::Android.Gms.Location;
using global::Android.Net;
using global::Android.Provider;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Microsoft.Maui.ApplicationModel;
using Task = global::Android.Gms.Tasks.Task;
using Object = Java.Lang.Object;
using IOnFailureListener = global::Android.Gms.Tasks.IOnFailureListener;


public sealed class DeviceSettingsLauncher : IDeviceSettingsLauncher
{
    private IAppContextProvider _appContextProvider;
    /// <summary>
    /// URI scheme used with FromParts to address an app's details page, giving "package:" followed
    /// by the package name.
    /// </summary>
    private const string Package = "package";
    /// <summary>
    /// Interval in milliseconds for the location request; the request is only used to describe the
    /// settings to check, and no updates are requested from it.
    /// </summary>
    private const int DefaultIntervalMillis = 10000;


    public DeviceSettingsLauncher(IAppContextProvider appContextProvider)
    {
        _appContextProvider = appContextProvider;
    }

    public void OpenDefaultPage()
    {
        const string provider = Settings.ActionSettings;
        StartActivityFromProvider(provider);
    }

    public void OpenAppOrDefaultPage()
    {
        const string action = Settings.ActionApplicationDetailsSettings;
        // With no context the package name is null, but StartNewActivity then does nothing anyway,
        // because the same context is missing.
        global::Android.Net.Uri uri = global::Android.Net.Uri.FromParts(Package, _appContextProvider.AppContext?.PackageName, null);
        var intent = new Intent(action);
        intent.SetData(uri);
        intent.AddFlags(ActivityFlags.NewTask);
        StartNewActivity(intent);
    }

    public void OpenApplicationsOrDefaultPage()
    {
        const string provider = Settings.ActionManageAllApplicationsSettings;
        StartActivityFromProvider(provider);
    }

    public void OpenGlobalLocationSettingWindow()
    {
        // High accuracy makes the check fail whenever the device's location settings cannot
        // deliver precise fixes, which is what triggers the resolution dialog.
        LocationRequest mLocationRequest = new LocationRequest.Builder(Priority.PriorityHighAccuracy, DefaultIntervalMillis).Build();
        LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder()
            .AddLocationRequest(mLocationRequest);
        if (_appContextProvider.AppContext != null)
        {
            Task? task = LocationServices.GetSettingsClient(_appContextProvider.AppContext)
                .CheckLocationSettings(builder.Build());
            // Success is not observed; only a failure, meaning the settings do not satisfy the
            // request, leads to any visible action.
            task.AddOnFailureListener(new OnLocationAvailabilityFailureListener());
        }
    }

    public void OpenBluetoothOrDefaultPage()
    {
        const string provider = Settings.ActionBluetoothSettings;
        StartActivityFromProvider(provider);
    }

    public void OpenBluetoothAppSettingsOrDefaultPage()
    {
        const string action = Settings.ActionApplicationDetailsSettings;
        // Targets the details page of the system Bluetooth app rather than this app's own page.
        const string bluetoothPackage = "com.android.bluetooth";
        global::Android.Net.Uri uri = global::Android.Net.Uri.FromParts(Package, bluetoothPackage, null);
        var intent = new Intent(action);
        intent.SetData(uri);
        intent.AddFlags(ActivityFlags.NewTask);
        StartNewActivity(intent);
    }

    public bool IsAccessibilityHearingDevicesAvailable()
    {
        // Paired with OpenAccessibilityHearingDevicesPage, which completes immediately without
        // opening anything.
        return false;
    }

    public System.Threading.Tasks.Task OpenAccessibilityHearingDevicesPage()
    {
        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Shared by every method that opens a settings action without data.
    /// </summary>
    private void StartActivityFromProvider(string provider)
    {
        var intent = new Intent(provider);
        intent.AddFlags(ActivityFlags.NewTask);
        StartNewActivity(intent);
    }

    private void StartNewActivity(Intent intent)
    {
        _appContextProvider.AppContext?.StartActivity(intent);
    }
}

internal sealed class OnLocationAvailabilityFailureListener : Object, IOnFailureListener
{
    /// <summary>
    /// Request code passed with the resolution; the activity receives it back in its result
    /// callback.
    /// </summary>
    private const int LocationSettingRequest = 999;

    public void OnFailure(Java.Lang.Exception e)
    {
        // Only resolvable failures can show a dialog; any other failure is ignored.
        if (e is global::Android.Gms.Common.Apis.ResolvableApiException resolvable)
        {
            try
            {
                // Without a current activity no dialog is shown and the failure is dropped.
                if (Platform.CurrentActivity != null)
                {
                    resolvable.StartResolutionForResult(Platform.CurrentActivity, LocationSettingRequest);
                }
            }
            catch (IntentSender.SendIntentException) { }
        }
    }
}
