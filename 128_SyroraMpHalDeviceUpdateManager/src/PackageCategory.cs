namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Category of update package.
/// </summary>
public enum PackageCategory
{
    /// <summary>
    ///     Package categoy SpokenNotifications.
    /// </summary>
    SpokenNotifications = 2,
    Nda,
    DeviceData = 4,
    External = 5
}
