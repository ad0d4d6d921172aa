namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

/// <summary>
///     Basisinformationen für ein DDU Paket.
/// </summary>
public abstract class DeviceDataUpdatePackageInformation
{
    /// <summary>
    ///     Enthaltene Kategorie
    /// </summary>
    public abstract DeviceDataUpdate.PackageCategory PackageCategory { get; }

    /// <summary>
    ///     Enthaltene Version.
    /// </summary>
    public Version? DduPackageVersion { get; set; }

    /// <summary>
    ///     Schlüssel-ID zur Entschlüsselung des Pakets.
    /// </summary>
    public byte KeyId { get; set; }
}
