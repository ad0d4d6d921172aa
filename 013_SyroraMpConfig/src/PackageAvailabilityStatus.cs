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
        InstallationError
    }
}
