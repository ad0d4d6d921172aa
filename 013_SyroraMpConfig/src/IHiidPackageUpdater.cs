using System;
using System.Threading.Tasks;

namespace Syrora.MpConfig
{
    /// <summary>
    /// HIID package update checks and downloads. Results carry PCS query information together with
    /// the packages.
    /// </summary>
    public interface IHiidPackageUpdater
    {
        /// <summary>
        /// Check if any HIID packages updates are available for the given brand.
        /// </summary>
        Task<PackageUpdaterResult<PackageResult[], PcsQueryInformation>> CheckForHiidPackageUpdates();

        /// <summary>
        /// Check if a given HIID packages is available for download.
        /// </summary>
        /// <param name="hiidVersion">Generation of the HIID for the given brand.</param>
        Task<bool> IsHiidPackageAvailableForDownload(Version hiidVersion);

        /// <summary>
        /// Download the HIID generation packages.
        /// </summary>
        /// <param name="hiidVersion">Generation of the HIID for the given brand.</param>
        Task<PackageUpdaterResult<PackageResult, PcsQueryInformation>> EnsureHiidPackageAvailability(Version hiidVersion);
    }
}
