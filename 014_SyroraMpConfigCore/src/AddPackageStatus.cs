namespace Syrora.MpConfig.Core;

/// <summary>
/// The status of the <see cref="AddPackageResult"/>.
/// </summary>
public enum AddPackageStatus
{
    /// <summary>
    /// The package was succcessfully added to the backend.
    /// </summary>
    Success,
    /// <summary>
    /// The package already existed in the backend.
    /// </summary>
    AlreadyExists,
    /// <summary>
    /// The package was not found in the backend.
    /// </summary>
    NotFound,
    /// <summary>
    /// An error occurred while trying to add the package to the backend.
    /// For detailed information on the error, see the related exception in <see cref="AddPackageResult"/>
    /// </summary>
    Error,
    /// <summary>
    /// The package server refused or could not serve the package right now.
    /// </summary>
    Throttled,
    /// <summary>The package updaters' name for <see cref="Success"/>.</summary>
    Ok = Success,
    /// <summary>The package updaters' name for <see cref="Success"/>.</summary>
    Added = Success,
    /// <summary>The package updaters' name for <see cref="AlreadyExists"/>.</summary>
    PackageAlreadyExist = AlreadyExists,
    /// <summary>The package updaters' name for <see cref="NotFound"/>.</summary>
    Missing = NotFound,
    /// <summary>The package updaters' name for <see cref="NotFound"/>.</summary>
    UnableToDownload = NotFound,
    /// <summary>The package updaters' name for <see cref="Error"/>.</summary>
    Failed = Error,
    /// <summary>The package updaters' name for <see cref="Error"/>.</summary>
    UnknownError = Error,
}
