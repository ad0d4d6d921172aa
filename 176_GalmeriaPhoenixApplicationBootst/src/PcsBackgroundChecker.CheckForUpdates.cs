using System;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    public sealed partial class PcsBackgroundChecker
    {
        /// <summary>
        /// One background check: installs the release and HIID packages the product configuration service offers and
        /// logs the results. Without the service's address (its capability is not available) nothing is checked; a
        /// failed check is logged and the next one runs at the next interval.
        /// </summary>
        private void CheckForUpdates()
        {
            if (pcsConfigurationProvider.BaseUrl == null)
            {
                return;
            }

            try
            {
                InstallPackagesAndLogResults(releasePackageUpdater.CheckForReleasePackageUpdates).GetAwaiter().GetResult();
                InstallPackagesAndLogResults(hiidpackageUpdater.CheckForHiidPackageUpdates).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logging?.Error("PCS> Background check for package updates failed", ex);
            }
        }
    }
}
