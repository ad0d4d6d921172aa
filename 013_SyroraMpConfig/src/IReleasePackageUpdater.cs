using System;
using System.Threading.Tasks;

namespace Syrora.MpConfig
{
    /// <summary>
    /// Release package update checks and downloads, scoped to the connected device's customer.
    /// </summary>
    public interface IReleasePackageUpdater
    {
        /// <summary>
        /// Check for updates to the release packages for all brands. <see cref="Customer"/> of the connected device is used to determine which brands is affected.
        /// </summary>
        /// <returns>Returns <see cref="PackageResult"/> with <see cref="PackageAvailabilityStatus.Available"/> or <see cref="PackageAvailabilityStatus.NotFound"/>.</returns>
        Task<PackageUpdaterResult<PackageResult[], ConfigurationQueryInformation>> CheckForReleasePackageUpdates();

        /// <summary>
        /// Check if an update for an instrument release package is available for download.
        /// </summary>
        /// <param name="genericModelUid">UID of the generic model to check.</param>
        /// <param name="releasePackageVersion">Version of the release package to check.</param>
        /// <returns>True if the release package is available, otherwise false.</returns>
        Task<bool> IsReleasePackageAvailableForDownload(uint genericModelUid, Version releasePackageVersion);

        /// <summary>
        /// Check if an update for an instrument's release package is available and ensure availability if found.
        /// 
        /// </summary>
        /// <param name="genericModelUid">UID of the generic model to check.</param>
        /// <param name="releasePackageVersion">Version of the release package to check.</param>
        /// <returns>Returns <see cref="PackageAvailabilityStatus.Available"/>, otherwise see <see cref="InstrumentReleasePackageUpdateResult"/>. Exception contains an exception it occurs during execution.</returns>
        Task<PackageUpdaterResult<PackageResult, ConfigurationQueryInformation>> EnsureReleasePackageAvailability(uint genericModelUid, Version releasePackageVersion);

        /// <summary>
        /// Get the current update level of the platform for the <see cref="Customer"/> of the connected device.
        /// </summary>
        /// <returns>Returns the string representation of update level. If no update level is set, return an empty string.</returns>
        string GetCurrentUpdateLevel();
    }
}
