/*
 * Entry point for hearing-instrument firmware upgrade requests. The check and package-details
 * calls first ask the upgrader configuration whether firmware calls are disabled for the requested
 * update mode. They then obtain a controller for the fitting session and side from the factory and
 * forward the work to it. Cache invalidation clears the stored packages for a side and then
 * notifies that side's callbacks. Duration estimates are delegated to HiEstimatedUpdateTime.
 */
using System;
using System.Threading;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    [Export("Implementation", typeof(IFirmwareUpgradeManager), IsSingleton = true)]
    internal class FirmwareUpgradeManager: IFirmwareUpgradeManager, ILoggable
    {
        private readonly IUpgradeControllerFactory upgradeControllerFactory;
        private readonly IUpgraderConfiguration upgraderConfiguration;
        private readonly IUpdatePackageCacheSupport updatePackageCacheSupport;
        private readonly NotificationCallbacks.Factory notificationCallbacksFactory;
        private readonly IActionQueue actionQueue;
        private readonly Lazy<ILogging<FirmwareUpgradeManager>> logging;

        public ILogging Logging => logging?.Value;
        [ImportingConstructor]
        public FirmwareUpgradeManager(
            IUpgradeControllerFactory upgradeControllerFactory,
            IUpgraderConfiguration upgraderConfiguration,
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            NotificationCallbacks.Factory notificationCallbacksFactory,
            IActionQueue actionQueue,
            [Instance(IsOptional = true)] Lazy<ILogging<FirmwareUpgradeManager>> logging = null)
        {
            this.upgradeControllerFactory = upgradeControllerFactory;
            this.upgraderConfiguration = upgraderConfiguration;
            this.updatePackageCacheSupport = updatePackageCacheSupport;
            this.notificationCallbacksFactory = notificationCallbacksFactory;
            this.actionQueue = actionQueue;
            this.logging = logging;
        }

        /// <summary>
        /// When firmware calls are disabled, the method returns silently. When the factory yields
        /// no controller, the null-conditional call skips the request without an error. The text
        /// argument describes the request to the factory.
        /// </summary>
        public void CheckForHIFirmwareUpgrade(string hiUpgradeSessionId, string fittingSessionId, StrictSide side, string locale, UpdateMode preferredUpdateMode, bool allowDevelopmentPackages, CancellationToken cancellationToken)
        {
            if (upgraderConfiguration.AreFirmwareUpgradeCallsDisabled(preferredUpdateMode))
            {
                //As the events can happen when release update is disabled, the log statement have to be visible in the log.
                this.Log().Debug("FS is configured not to check for new HI Firmware, call ignored.");
                return;
            }
            var upgradeController = upgradeControllerFactory.GetUpgradeController(fittingSessionId, side, preferredUpdateMode, "Check for firmware upgrade");
            upgradeController?.CheckForHIFirmwareUpgrade(hiUpgradeSessionId, fittingSessionId, side, locale, allowDevelopmentPackages, cancellationToken);
        }

        /// <summary>
        /// The disabled path returns a non-null record with PackageAvailable false. A null
        /// controller makes the method return null, so callers must handle both outcomes.
        /// </summary>
        public ReleasePackageDetails GetReleasePackageDetails(string fittingSessionId, string hiUpgradeSessionId, StrictSide side, string locale, UpdateMode preferredUpdateMode)
        {
            if (upgraderConfiguration.AreFirmwareUpgradeCallsDisabled(preferredUpdateMode))
            {
                //As the events can happen when release update is disabled, the log statement have to be visible in the log.
                this.Log().Debug("FS is configured not to check for new HI Firmware, call ignored.");
                return new ReleasePackageDetails
                {
                    PackageAvailable = false,
                    FittingSessionId = fittingSessionId,
                    Side = side
                };
            }

            var upgradeController = upgradeControllerFactory.GetUpgradeController(fittingSessionId, side, preferredUpdateMode, "Getting release package details");
            return upgradeController?.GetReleasePackageDetails(fittingSessionId, hiUpgradeSessionId, side, locale);
        }

        /// <summary>
        /// The cache is cleared first and the removal notification is sent afterwards. The
        /// notification is raised unconditionally, whatever the cache call did.
        /// </summary>
        public void InvalidateUpdatePackageCache(string hiUpgradeSessionId, string fittingSessionId, StrictSide side)
        {
            updatePackageCacheSupport.InvalidateUpdatePackageCache(hiUpgradeSessionId, side);
            notificationCallbacksFactory(fittingSessionId, side).FirmwareUpgradePackageRemoved();
        }

        /// <summary>
        /// The binaural flag selects the two-device or single-device estimate. Either value is
        /// taken as seconds; for example, 90 becomes a TimeSpan of 1 minute 30 seconds.
        /// </summary>
        public TimeSpan GetEstimatedFirmwareUpdateDuration(UpgradeCommunicationMedium medium, Version generation, string style, bool supportsWirelessUpgrade, bool binaural)
        {
            if (!binaural)
            {
                var monauralUpdateTime = HiEstimatedUpdateTime.MonauralUpdateTime(medium, generation, style, supportsWirelessUpgrade);
                return TimeSpan.FromSeconds(monauralUpdateTime);
            }

            var binauralUpdateTime = HiEstimatedUpdateTime.BinauralUpdateTime(medium, generation, style, supportsWirelessUpgrade);
            return TimeSpan.FromSeconds(binauralUpdateTime);
        }
    }
}
