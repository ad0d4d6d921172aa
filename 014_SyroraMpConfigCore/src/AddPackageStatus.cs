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
}
