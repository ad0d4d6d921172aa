using System;
using System.Threading.Tasks;

namespace Syrora.MpConfig
{
    /// <summary>
    /// UTL service contract updates. Contracts are addressed by uid or by name, or are derived from
    /// a model and release package.
    /// </summary>
    public interface IUtlContractsUpdater
    {
        /// <summary>
        /// Check for updates to the utl contracts for all brands. <see cref="Customer"/> of the connected device is used to determine which brands is affected.
        /// </summary>
        /// <returns>Returns <see cref="PackageResult"/> with <see cref="PackageAvailabilityStatus.Available"/> or <see cref="PackageAvailabilityStatus.NotFound"/>.</returns>
        Task<PackageUpdaterResult<PackageResult[], PcsQueryInformation>> CheckForUtlContractUpdates();

        /// <summary>
        /// Check if an update for an utl contract is available for download.
        /// </summary>
        /// <param name="serviceUid">UID of the service contract to look for</param>
        /// <param name="version">Version of the package to check.</param>
        /// <returns>True if the package is available, otherwise false.</returns>
        Task<bool> IsUtlContractAvailableForDownload(uint serviceUid, Version version);

        /// <summary>
        /// Check if an update for an utl contract is available for download.
        /// </summary>
        /// <param name="serviceName">Name of the Utl contract to fetch an update for</param>
        /// <param name="version">Version of the package to check.</param>
        /// <returns>True if the package is available, otherwise false.</returns>
        Task<bool> IsUtlContractAvailableForDownload(string serviceName, Version version);

        /// <summary>
        /// Check if an update for an utl contract is available and ensure availability if found.
        /// </summary>
        /// <param name="serviceUid">UID of the service contract to look for</param>
        /// <param name="version">Version of the package to check.</param>
        /// <returns>Returns <see cref="PackageAvailabilityStatus.Available"/>, otherwise see <see cref="InstrumentReleasePackageUpdateResult"/>. Exception contains an exception it occurs during execution.</returns>
        Task<PackageUpdaterResult<PackageResult, PcsQueryInformation>> EnsureUtlContractAvailability(uint serviceUid, Version version);

        /// <summary>
        /// Check if an update for an utl contract is available and ensure availability if found.
        /// </summary>
        /// <param name="serviceName">Name of the Utl contract to fetch an update for</param>
        /// <param name="version">Version of the package to check.</param>
        /// <returns>Returns <see cref="PackageAvailabilityStatus.Available"/>, otherwise see <see cref="InstrumentReleasePackageUpdateResult"/>. Exception contains an exception it occurs during execution.</returns>
        Task<PackageUpdaterResult<PackageResult, PcsQueryInformation>> EnsureUtlContractAvailability(string serviceName, Version version);

        /// <summary>
        /// Check if an update for an utl contract is available and ensure availability if found.
        /// </summary>
        /// <param name="genericModelUid">The generic model UID to use for determining which contracts are needed</param>
        /// <param name="releasePackageVersion">The release package to use for determining which contracts are needed</param>
        /// <returns>Returns <see cref="PackageAvailabilityStatus.Available"/>, otherwise see <see cref="InstrumentReleasePackageUpdateResult"/>. Exception contains an exception it occurs during execution.</returns>
        Task<PackageUpdaterResult<PackageResult[], PcsQueryInformation>> EnsureUtlContractsAvailabilityForInstrument(uint genericModelUid, Version releasePackageVersion);
    }
}
