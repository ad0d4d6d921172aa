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
}
