/*
 * A MAUI permission for Bluetooth. On Android 12 (S) and later it requires the runtime scan and
 * connect permissions; earlier versions need only the legacy Bluetooth permission, also flagged as
 * runtime.
 */
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Permission;

internal sealed class BluetoothSPermission : BasePlatformPermission
{
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions
    {
        get
        {
            if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.S))
            {
                return
                [
                    (global::Android.Manifest.Permission.BluetoothScan, true),
                    (global::Android.Manifest.Permission.BluetoothConnect, true),
                ];
            }

            return [(global::Android.Manifest.Permission.Bluetooth, true)];
        }
    }
}
