namespace Syrora.MpConfig
{
    /// <summary>
    /// Defines the availability of a package
    /// </summary>
    public enum PackageAvailabilityStatus
    {
        /// <summary>
        /// The update package was available
        /// </summary>
        Available,
        /// <summary>
        /// No ddu package update was found for the connected device or no FittingGuide device was connected
        /// </summary>
        NotFound,
        /// <summary>
        /// Downloaded update package was invalid.
        /// </summary>
        InstallationError,
        /// <summary>
        /// The package is installed in the configuration database (the updaters' name for <see cref="Available"/>).
        /// </summary>
        Installed = 200,
        /// <summary>
        /// The package was found and is present (the UTL contracts updater's name for <see cref="Available"/>).
        /// </summary>
        Found = 201,
        Ok = 202,
        /// <summary>
        /// The package was downloaded but could not be recorded.
        /// </summary>
        Error = 3,
        /// <summary>
        /// Installing the package failed for a reason not covered by the other values.
        /// </summary>
        UnkownError = 4,
        /// <summary>
        /// The package server reported an error.
        /// </summary>
        RemoteServerError
    }
}
