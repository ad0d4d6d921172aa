/*
 * Online variant of the wireless upgrade controller, exported as WirelessOnline and built with the
 * Online data engine. Its blob hook runs the supplied download delegate. On success it copies the
 * downloaded zip data into the given package and caches that package by internal instrument model
 * and by serial number. Post-processing does nothing in this class.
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
        "WirelessOnline", 
        new[] { typeof(IFirmwareUpgradeWirelessController) }, 
        IsSingleton = true)]
    internal class OnlineWirelessUpgradeController
        : WirelessUpgradeControllerBase
    {
        protected override bool IsOfflineUpdate => false;

        protected override string NameOf
        {
            get
            {
                return nameof(OnlineWirelessUpgradeController);
            }
        }

        [ImportingConstructor]
        public OnlineWirelessUpgradeController(
            [Instance("Online")] IFirmwareUpgradeDataEngineV2 firmwareUpgradeDataEngine,
            ISessionStorage sessionStorage,
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            IQueryHipcModel queryHipcModel,
            NotificationCallbacks.Factory notificationCallbacksFactory,
            [Instance(IsOptional = true)] ILogging<OnlineWirelessUpgradeController> logging = null)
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
            // ConfigureAwait(false) lets the code after the await resume on any thread, so nothing
            // below relies on a captured context.
            RequestResult<FirmwareUpdatePackage> retrievePackageDataResult = await retrievePackageData().ConfigureAwait(false);

            // Result is read only on Success, and the null-forgiving operator assumes a successful
            // result always carries a package. Only ZipData is copied, so the other fields of the
            // passed package keep their values.
            if (retrievePackageDataResult.ResponseStatus == CloudResponseStatus.Success)
            {
                package.ZipData = retrievePackageDataResult.Result!.ZipData;
                // ZipData is set first, so the package handed to both cache calls already holds
                // the downloaded data.
                this.UpdatePackageCacheSupport.EnsureUpdatePackageCacheForInternalInstrumentModel(hiUpgradeSessionId, side, serialNumber, package);
                this.UpdatePackageCacheSupport.EnsureUpdatePackageCacheForSerial(hiUpgradeSessionId, side, serialNumber, package);
                this.Log().Debug($"{logPrefix} finished. Side: {side}");
            }
            else
            {
                this.Log().Debug($"{logPrefix} failed. Response status: {retrievePackageDataResult.ResponseStatus}. Side: {side}");
            }

            // The status is returned on success and on failure alike, leaving the caller to react
            // to a failed download. On failure nothing is cached.
            return retrievePackageDataResult.ResponseStatus;
        }

        protected override void PostProcessPackage(
            string hiUpgradeSessionId,
            StrictSide side,
            FirmwareUpdatePackage updatePackage)
        {
        }
    }
}
