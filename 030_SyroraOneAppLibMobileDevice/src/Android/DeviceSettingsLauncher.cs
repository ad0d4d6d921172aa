/*
 * Opens Android system settings screens by building intents flagged NewTask and launching them
 * from the app context, and asks Google Play services to check location settings so the system can
 * prompt the user when they fall short. Plain settings actions go through
 * StartActivityFromProvider into StartNewActivity, which skips the launch when the app context is
 * null. Location check failures go to OnLocationAvailabilityFailureListener, which starts the
 * resolution dialog on the current activity. The hearing-device members report unavailable and
 * complete at once.
 */
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Tasks;
using Android.Net;
using Microsoft.Maui.ApplicationModel;
using Platform = Microsoft.Maui.ApplicationModel.Platform;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Task = System.Threading.Tasks.Task;
using Uri = Android.Net.Uri;

namespace Syrora.OneApp.Lib.MobileDevice.Android;

public sealed class DeviceSettingsLauncher : IDeviceSettingsLauncher
{
    /// <summary>
    /// URI scheme for Uri.FromParts, giving for example package:com.android.bluetooth for an app
    /// details screen.
    /// </summary>
    private const string Package = "package";
    /// <summary>
    /// Interval of the location request, which only describes the needed accuracy to the settings
    /// check; no location updates are requested.
    /// </summary>
    private const int DefaultIntervalMillis = 10000;

    private readonly IAppContextProvider _appContextProvider;

    public DeviceSettingsLauncher(IAppContextProvider appContextProvider)
    {
        _appContextProvider = appContextProvider;
    }

    public void OpenDefaultPage()
    {
        var provider = $"{(global::Android.Provider.Settings.ActionSettings)}";

        StartActivityFromProvider(provider);
    }

    public void OpenAppOrDefaultPage()
    {
        var provider = $"{(global::Android.Provider.Settings.ActionApplicationDetailsSettings)}";
        var theUri = Uri.FromParts(Package, _appContextProvider.AppContext?.PackageName, null);

        var intent = new Intent(provider);
        intent.SetData(theUri);
        // NewTask is needed because the intent is started from a context that may not be an
        // Activity.
        intent.AddFlags(ActivityFlags.NewTask);

        StartNewActivity(intent);
    }

    public void OpenApplicationsOrDefaultPage()
    {
        var provider = $"{(global::Android.Provider.Settings.ActionManageAllApplicationsSettings)}";

        StartActivityFromProvider(provider);
    }

    public void OpenGlobalLocationSettingWindow()
    {
        var locationRequest = new LocationRequest.Builder(Priority.PriorityHighAccuracy, DefaultIntervalMillis).Build();
        var builder = new LocationSettingsRequest.Builder().AddLocationRequest(locationRequest);

        var context = _appContextProvider.AppContext;
        // Without a context no settings client can be made, so the call returns and no prompt
        // appears.
        if (context is null)
        {
            return;
        }

        var client = LocationServices.GetSettingsClient(context);
        var task = client.CheckLocationSettings(builder.Build());
        var onFailureListener = new OnLocationAvailabilityFailureListener();
        // Only failure is observed; if the settings already meet the request, nothing further
        // happens.
        task.AddOnFailureListener(onFailureListener);
    }

    public void OpenBluetoothOrDefaultPage()
    {
        var provider = $"{(global::Android.Provider.Settings.ActionBluetoothSettings)}";

        StartActivityFromProvider(provider);
    }

    public void OpenBluetoothAppSettingsOrDefaultPage()
    {
        var provider = $"{(global::Android.Provider.Settings.ActionApplicationDetailsSettings)}";
        // Opens the details page of the system Bluetooth package rather than of this app.
        var package = "com.android.bluetooth";
        var theUri = Uri.FromParts(Package, package, null);

        var intent = new Intent(provider);
        intent.SetData(theUri);
        intent.AddFlags(ActivityFlags.NewTask);

        StartNewActivity(intent);
    }

    public bool IsAccessibilityHearingDevicesAvailable()
    {
        return false;
    }

    public Task OpenAccessibilityHearingDevicesPage()
    {
        return Task.CompletedTask;
    }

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

/// <summary>
/// Turns a failed location settings check into the system dialog that lets the user change the
/// settings.
/// </summary>
internal sealed class OnLocationAvailabilityFailureListener : Java.Lang.Object, IOnFailureListener
{
    /// <summary>
    /// The activity receives the resolution result tagged with this request code.
    /// </summary>
    private const int LocationSettingRequest = 999;

    public void OnFailure(Java.Lang.Exception e)
    {
        // Only resolvable failures can be fixed through a system dialog; any other failure is
        // dropped.
        if (e is not ResolvableApiException exception)
        {
            return;
        }

        try
        {
            // Starting the resolution needs an Activity, not the application context.
            var activity = Platform.CurrentActivity;
            if (activity is null)
            {
                return;
            }

            exception.StartResolutionForResult(activity, LocationSettingRequest);
        }
        catch (IntentSender.SendIntentException)
        {
            // Ignore the error.
        }
    }
}
