/*
 * Shared base for firmware upgrade controllers. It holds the session storage, update-package cache
 * access and notification factory that subclasses use, and builds the release-notes lookup on top
 * of the cache. GetReleasePackageDetails reads a cached package and lets the subclass parse its
 * zip bytes through GetZipPackage. It reports the zip's software revision and the release notes
 * only when the package parses as valid. Subclasses decide how an upgrade check runs and whether
 * the update is offline.
 */
using System;
using System.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
// using Galmeria.Phoenix.CloudServices;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    abstract class UpgradeControllerBase : IFirmwareUpgradeController, ILoggable
    {
        public ILogging Logging { get; private set; }

        protected ISessionStorage SessionStorage { get; }

        protected IUpdatePackageCacheSupport UpdatePackageCacheSupport { get; }

        protected NotificationCallbacks.Factory NotificationCallbacksFactory { get; }

        /// <summary>
        /// Each subclass fixes this flag; the wired controller returns false.
        /// </summary>
        protected abstract bool IsOfflineUpdate { get; }

        protected UpgradeControllerBase(ISessionStorage sessionStorage, IUpdatePackageCacheSupport updatePackageCacheSupport, NotificationCallbacks.Factory notificationCallbacksFactory, ILogging logging)
        {
            SessionStorage = sessionStorage;
            UpdatePackageCacheSupport = updatePackageCacheSupport;
            NotificationCallbacksFactory = notificationCallbacksFactory;
            Logging = logging;
        }

        public abstract void CheckForHIFirmwareUpgrade(string hiUpgradeSessionId, string fittingSessionId, StrictSide side,
            string locale, bool allowDevelopmentPackages, CancellationToken cancellationToken);

        public ReleasePackageDetails GetReleasePackageDetails(string fittingSessionId, string hiUpgradeSessionId, StrictSide side, string locale)
        {
            // Only the cache is consulted here, and no data engine request is made; the fixed text
            // identifies this caller to the cache support.
            var updatePackageRequestResult = UpdatePackageCacheSupport.RequestCachedUpdatePackage(fittingSessionId, hiUpgradeSessionId, side, "Getting online wireless upgrade release notes");

            if (updatePackageRequestResult.ResponseStatus == CloudResponseStatus.Success)
            {
                var updatePackage = updatePackageRequestResult.Result;
                var packageZipData = GetZipPackage(updatePackage.ZipData);

                // A package counts as available only when the cache lookup succeeded and the zip
                // is valid; a valid zip without release notes is treated as an error rather than
                // as unavailable.
                if (packageZipData.IsValid())
                {
                    if (updatePackage.ReleaseNotes == null)
                    {
                        throw new ArgumentNullException(nameof(updatePackage.ReleaseNotes), "A valid package should always contain release notes.");
                    }

                    return new ReleasePackageDetails
                    {
                        Side = side,
                        Version = packageZipData.SoftwareRevision,
                        PackageAvailable = true,
                        ReleaseNotes = updatePackage.ReleaseNotes,
                        FittingSessionId = fittingSessionId
                    };
                }
            }
            
            // Every other path, whether a non-success cache status or an invalid zip, yields
            // PackageAvailable = false with no version and no notes.
            return new ReleasePackageDetails
            {
                PackageAvailable = false,
                FittingSessionId = fittingSessionId,
                Side = side
            };
        }

        /// <summary>
        /// Subclasses choose the zip format; the wired controller parses it as PackageZipDataV1.
        /// </summary>
        protected abstract PackageZipCommon GetZipPackage(byte[] zipData);
    }
}
