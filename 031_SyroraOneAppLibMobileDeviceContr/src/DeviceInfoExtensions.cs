/*
 * Decides ASHA support, which is true only on Android with OS major version 10 or higher, so 9.x
 * gives false.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts;

public static class DeviceInfoExtensions
{
    public static bool IsAshaSupported(this IDeviceInfo deviceInfo)
    {
        return deviceInfo.GetPlatform() == Platform.Android && deviceInfo.OsVersion.Major >= 10;
    }
}
