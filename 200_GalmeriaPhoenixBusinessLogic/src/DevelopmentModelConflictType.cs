namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// Why a development model conflicts with the installed release.
/// </summary>
public enum DevelopmentModelConflictType
{
    ChecksumsMismatch,
    ConfigurationPackageOrESPlatformVersion,
    DevelopmentModelVersionToggle,
    DevelopmentModelVersionUpgrade,
    InstrumentBrandingNameMismatch,
    NoConflicts,
    None,
    Other,
    ReleasePackageVersion,
    Undefined,
    VersionMismatch,
}
