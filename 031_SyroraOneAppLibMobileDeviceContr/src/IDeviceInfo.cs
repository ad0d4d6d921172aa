namespace Syrora.OneApp.Lib.MobileDevice.Contracts;

/// <summary>
///     Abstraction layer on top of the platform-specific device information.
/// </summary>
public interface IDeviceInfo
{
    /// <summary>
    ///     Gets the version of the operating system on which the app is running.
    /// </summary>
    Version OsVersion { get; }

    /// <summary>
    ///     Gets the commercial model name of the current device.
    /// </summary>
    string DeviceModel { get; }

    /// <summary>
    ///     Gets the name of the manufacturer of the device.
    /// </summary>
    string DeviceManufacturer { get; }

    /// <summary>
    ///     Gets the type of platform the application is currently running on.
    /// </summary>
    Platform GetPlatform();

    /// <summary>
    ///     Gets the string of security patch date on which the app is running.
    /// </summary>
    string GetSecurityPatch();

    /// <summary>
    ///     Returns device's bucket type derived from the device's characteristics.
    /// </summary>
    string Bucket { get; }

    /// <summary>
    /// Checks if the user enabled background refresh.
    /// </summary>
    Task<bool> CheckIfBackgroundRefreshIsEnabled();
}
