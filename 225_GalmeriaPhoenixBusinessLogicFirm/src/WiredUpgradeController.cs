/*
 * Runs the firmware upgrade check for wired instruments. It tries the update-package cache first
 * and goes to the data engine only when the package is not cached. Each outcome is reported
 * through an UpdatePackageCallbacks object built for each call. That object either has its status
 * method invoked directly or is handed to the data engine for the engine's reply. The
 * release-notes lookup comes from the base class, which parses the zip bytes as PackageZipDataV1
 * here.
 */
using System.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.NonAbi.InstrumentMetadata;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Exported as a singleton under "Wired", the name under which the factory imports it.
    /// </summary>
    [Export("Wired", typeof(IFirmwareUpgradeController), IsSingleton = true)]
    class WiredUpgradeController : UpgradeControllerBase
    {
        private readonly IFirmwareUpgradeDataEngineV1 firmwareUpgradeDataEngine;

        protected override bool IsOfflineUpdate => false;

        [ImportingConstructor]        
        public WiredUpgradeController(
            IFirmwareUpgradeDataEngineV1 firmwareUpgradeDataEngine,
            ISessionStorage sessionStorage,
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            NotificationCallbacks.Factory notificationCallbacksFactory,
            [Instance(IsOptional = true)] ILogging<WiredUpgradeController> logging = null)
            : base(sessionStorage, updatePackageCacheSupport, notificationCallbacksFactory, logging)
        {
            this.firmwareUpgradeDataEngine = firmwareUpgradeDataEngine;
        }

        /// <summary>
        /// This method does not read the fifth parameter, named _.
        /// </summary>
        public override void CheckForHIFirmwareUpgrade(string hiUpgradeSessionId, string fittingSessionId, StrictSide side, string locale, bool _, CancellationToken cancellationToken)
        {
            // Besides the cached result, the call returns the identification data and the
            // instrument selection for this session and side, which both the callbacks and a data
            // engine request need.
            var cachedUpdatePackageResult = UpdatePackageCacheSupport.RequestCachedUpdatePackage(fittingSessionId, hiUpgradeSessionId, side, $"{nameof(WiredUpgradeController)} - getting update package from cache",
                out var updatePackageIdentificationData, out var instrumentSelectionData);

            var updatePackageCallbacks = new UpdatePackageCallbacks(hiUpgradeSessionId, side, instrumentSelectionData,
                NotificationCallbacksFactory.Invoke(fittingSessionId, side), UpdatePackageCacheSupport);

            // Without identification data no engine request can be built, so the check ends at
            // once with NoResponse and no payload.
            if (updatePackageIdentificationData == null)
            {
                updatePackageCallbacks.GetAvailableUpdatePackageInfoRequestStatusChanged(CloudResponseStatus.NoResponse, null);
                return;
            }
            //Always invalidate if not in cache - if it in is in cache we want to preserve it
            if (cachedUpdatePackageResult.ResponseStatus == CloudResponseStatus.Success)
            {
                // A cache hit is reported straight away and the data engine is not contacted.
                updatePackageCallbacks.GetAvailableUpdatePackageInfoRequestStatusChanged(CloudResponseStatus.Success, cachedUpdatePackageResult.Result);
                return;
            }

            // Only on a cache miss is the cache entry cleared before a fresh request. That request
            // uses the instrument key from the current session data and gives the engine the
            // callbacks to answer through.
            UpdatePackageCacheSupport.InvalidateUpdatePackageCache(hiUpgradeSessionId, side);
            var sessionData = SessionStorage.GetSessionForRead(fittingSessionId);
            firmwareUpgradeDataEngine.RequestAvailableUpdatePackage(updatePackageIdentificationData, updatePackageCallbacks, sessionData.InstrumentSelection.Value(side).InstrumentKey, cancellationToken);
        }

        protected override PackageZipCommon GetZipPackage(byte[] zipData)
        {
            // The parser gets its own logging, created from this controller's logger.
            return new PackageZipDataV1(zipData, this.Log().CreateLogging<PackageZipDataV1>());
        }
    }
}
