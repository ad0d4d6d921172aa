/*
 * Checks whether the app holds the Bluetooth permission that nearby-device access depends on. When
 * a MAUI app context exists, it waits for an activity and asks MAUI Permissions for both the
 * status and whether a rationale should be shown. Otherwise it queries the platform directly
 * through the injected context, using BluetoothConnect on Android 12 (S) and later and the legacy
 * Bluetooth permission before that.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;

using BluetoothPermission = Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Permission.BluetoothSPermission;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
#pragma warning disable CA1422 // Manifest.Permission.Bluetooth is obsolete, but we still need it for lower API levels.
internal sealed class BluetoothNearbyDevicesInfo
{
    private readonly IAppContextProvider _appContextProvider;

    public BluetoothNearbyDevicesInfo(IAppContextProvider appContextProvider)
    {
        _appContextProvider = appContextProvider;
    }

    internal bool IsPossibleToRequestForBluetoothNearbyDevices()
    {
        // Asking for nearby devices is treated as possible from Android 11 (R) onwards.
        return OperatingSystem.IsAndroidVersionAtLeast((int)global::Android.OS.BuildVersionCodes.R);
    }

    internal async Task<bool?> IsBluetoothNearbyDevicesPermissionGiven()
    {
        bool rationale = false;
        PermissionStatus status;
        if (Platform.AppContext != null)
        {
            await Platform.WaitForActivityAsync();

            rationale = Permissions.ShouldShowRationale<BluetoothPermission>();
            status = await Permissions.CheckStatusAsync<BluetoothPermission>();
        }
        else
        {
            string permission = OperatingSystem.IsAndroidVersionAtLeast((int)global::Android.OS.BuildVersionCodes.S)
                ? global::Android.Manifest.Permission.BluetoothConnect
                : global::Android.Manifest.Permission.Bluetooth;
            var permissionStatus = ContextCompat.CheckSelfPermission(_appContextProvider.AppContext, permission);

            // A platform result other than Denied or Granted becomes Unknown.
            status = permissionStatus == global::Android.Content.PM.Permission.Denied
                ? PermissionStatus.Denied
                : permissionStatus == global::Android.Content.PM.Permission.Granted
                    ? PermissionStatus.Granted
                    : PermissionStatus.Unknown;
        }

        // Granted gives true, not granted with a rationale gives false, and anything else gives
        // null. On the fallback path rationale stays false, so a denial there always yields null;
        // for example, Denied with a rationale yields false, but Denied without one yields null.
        return status == PermissionStatus.Granted
            ? true
            : rationale
                ? false
                : null;
    }
}
