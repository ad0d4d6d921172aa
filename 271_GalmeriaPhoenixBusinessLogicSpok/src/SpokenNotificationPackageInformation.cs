namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

/// <summary>
///     Information über die in einem Sprachen-Paket enthaltenen Eigenschaften.
/// </summary>
public class SpokenNotificationPackageInformation : DeviceDataUpdatePackageInformation, IDeepCopy, IEquatable<SpokenNotificationPackageInformation>
{
    /// <inheritdoc cref="DeviceDataUpdatePackageInformation.PackageCategory" />
    public override DeviceDataUpdate.PackageCategory PackageCategory => DeviceDataUpdate.PackageCategory.SpokenNotification;

    /// <summary>
    ///     Sprache
    /// </summary>
    /// <remarks>
    ///     Je sprache gibt es einen 2 - 5 stelligen Alpha-Code. Also ein oder zwei Buchstaben, optional ein -,
    ///     optional drei Buchstaben.
    ///     Im DDU hat die Sprache Kürzel eine Länge von 8 Zeichen. Im Msgstore werden 3 Stellen dafür verwendet.
    /// </remarks>
    public string? Language { get; set; }

    /// <summary>
    ///     Sprecher-Typ.
    /// </summary>
    public string? SpeakerType { get; set; }
    
    /// <summary>
    ///     Wenn neue Sprachen im Paket vorhanden sind, wird hier eine Versionsnummer gesetzt.
    ///     Der übergebene Parameter gibt die höchste Sprachversion im übergebenen DDU-Paket auf der Festplatte an.
    /// </summary>
    public Version? NewVersion { get; set; }

    /// <summary>
    ///     true, wenn das Language Pacakge korrupt ist.
    /// </summary>
    public bool PackageIsCorrupt { get; set; }

    /// <inheritdoc />
    public object Copy() =>
        new SpokenNotificationPackageInformation
        {
            DduPackageVersion = (Version?)DduPackageVersion?.Clone(),
            KeyId = KeyId,
            Language = Language,
            SpeakerType = SpeakerType,
            PackageIsCorrupt = PackageIsCorrupt,
            NewVersion = (Version?)NewVersion?.Clone()
        };

    /// <inheritdoc />
    public bool Equals(SpokenNotificationPackageInformation? other) =>
        PackageCategory == other?.PackageCategory &&
        Language == other.Language &&
        SpeakerType == other.SpeakerType &&
        NewVersion == other.NewVersion &&
        PackageIsCorrupt == other.PackageIsCorrupt;

}
