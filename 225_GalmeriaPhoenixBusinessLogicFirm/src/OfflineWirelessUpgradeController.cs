/*
 * Offline variant of the wireless upgrade controller, exported under the name WirelessOffline and
 * built with the Offline data engine instance. It overrides the base class hooks: fetching blob
 * data is refused with an exception, so a package must already carry its zip data. Post-processing
 * checks that zip data is present and caches the package by internal instrument model.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    [Export(
        "WirelessOffline",
        new[] { typeof(IFirmwareUpgradeWirelessController) },
        IsSingleton = true)]
    internal class OfflineWirelessUpgradeController
        : WirelessUpgradeControllerBase
    {
        protected override bool IsOfflineUpdate => true;

        protected override string NameOf
        {
            get
            {
                return nameof(OfflineWirelessUpgradeController);
            }
        }

        [ImportingConstructor]
        public OfflineWirelessUpgradeController(
            [Instance("Offline")] IFirmwareUpgradeDataEngineV2 firmwareUpgradeDataEngine,
            ISessionStorage sessionStorage,
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            IQueryHipcModel queryHipcModel,
            NotificationCallbacks.Factory notificationCallbacksFactory,
            [Instance(IsOptional = true)] ILogging<OfflineWirelessUpgradeController> logging = null)
            : base(sessionStorage, updatePackageCacheSupport, firmwareUpgradeDataEngine, queryHipcModel, notificationCallbacksFactory, logging)
        {
        }

        protected override async Task<CloudResponseStatus> RetrieveBlobData(
            FirmwareUpdatePackage package,
            string hiUpgradeSessionId,
            StrictSide side,
            string serialNumber,
            int internalInstrumentModel,
            Func<Task<RequestResult<FirmwareUpdatePackage>>> retrievePackageData,
            string logPrefix)
        {
            await Task.Yield();
            // Every call fails, because this controller has no blob retrieval. The exception is
            // placed on the returned task and surfaces when the caller awaits it.
            throw new InvalidOperationException("illegal call to RetrieveBlobData for " + this.NameOf);
        }

        protected override void PostProcessPackage(
            string hiUpgradeSessionId,
            StrictSide side,
            FirmwareUpdatePackage updatePackage)
        {
            // A package without zip data cannot be cached here, since RetrieveBlobData in this
            // class cannot supply it.
            if (updatePackage.ZipData == null)
            {
                throw new InvalidOperationException("blob data expected in a package in PostProcessPackage for Offline");
            }

            // The serial is read from the package's identification data rather than passed in.
            // Only the internal-instrument-model cache is filled, whereas the online controller
            // also caches by serial.
            this.UpdatePackageCacheSupport.EnsureUpdatePackageCacheForInternalInstrumentModel(hiUpgradeSessionId, side, updatePackage.UpdatePackageIdentificationData.SerialNumber, updatePackage);
        }
    }
}
