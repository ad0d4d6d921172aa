/*
 * Supplies the shared part of device info: it maps the MAUI runtime platform to the library's
 * platform enum and passes OS version, manufacturer and model straight through, while subclasses
 * provide the bucket and the background refresh check.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Microsoft.Maui.Devices;

namespace Syrora.OneApp.Lib.MobileDevice.Shared;

public abstract class DeviceInfoCore : Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceInfo
{
    public abstract string Bucket { get; }
    public abstract Task<bool> CheckIfBackgroundRefreshIsEnabled();

    /// <summary>
    /// The default returns an empty string; subclasses may override it to report a real patch
    /// level.
    /// </summary>
    public virtual string GetSecurityPatch()
    {
        return string.Empty;
    }

    public Syrora.OneApp.Lib.MobileDevice.Contracts.Platform GetPlatform() => GetMappedPlatform(DeviceInfo.Platform);

    private Syrora.OneApp.Lib.MobileDevice.Contracts.Platform GetMappedPlatform(DevicePlatform platform)
    {
        if (platform == DevicePlatform.Android)
            return Syrora.OneApp.Lib.MobileDevice.Contracts.Platform.Android;
        if (platform == DevicePlatform.iOS)
            return Syrora.OneApp.Lib.MobileDevice.Contracts.Platform.Ios;

        // Any platform other than Android or iOS throws instead of falling back to a default
        // value.
        throw new ArgumentOutOfRangeException(nameof(platform), "Unknown platform.");
    }

    public System.Version OsVersion => DeviceInfo.Version;
    public string DeviceManufacturer => DeviceInfo.Manufacturer;
    public string DeviceModel => DeviceInfo.Model;
}
