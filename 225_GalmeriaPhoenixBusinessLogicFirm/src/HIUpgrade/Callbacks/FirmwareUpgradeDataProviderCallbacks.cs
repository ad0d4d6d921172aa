/*
 * Receives cloud request outcomes for one session, detect run and side, and turns each into a
 * handler for that request type. Each handler is wrapped in a new QueueingCloudResponseHandler,
 * which also gets the session storage and action queue; the response status then picks which
 * Handle method runs. Ended and failed registrations share one handler type and one code path. An
 * instance keeps only the values given to its constructor, so a new handler pair is created for
 * every callback.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    internal class FirmwareUpgradeDataProviderCallbacks : IFirmwareUpgradeDataProviderCallbacks, ILoggable
    {
        private readonly string hiUpgradeSessionId;
        private readonly string detectId;
        private readonly IHiUpgradeSessionStorage upgradeSessionStorage;


        /// <summary>
        /// Fixed for the instance. Every handler is built for this side, and
        /// RegisterUpdateStartedRequestStatusChanged reads this side's serial.
        /// </summary>
        private StrictSide Side { get; }

        public ILogging Logging { get; private set; }
        public IConverters Converters { get; }
        private IBondingListBackupManager BondingListBackupManager { get; }
        private IQueryHipcModel QueryHipcModel { get; }
        private IApplicationUsageLogging UsageLogging { get; }
        private IFirmwareUpgradeDataSupport FirmwareUpgradeDataSupport { get; }
        private IHiFirmwareUpgradeCallbacks UICallback { get; }
        private IActionQueue ActionQueue { get; }
        private IHIConnectionManager HIConnectionManager { get; }
        private IWriteImageManager HalWriteImageManager { get; }
        private IUpgradeDataProvider DataProvider { get; }
        private IRegisterRequestRetryQueue RequestQueue { get; }
        private IUpdatePackageCacheSupport UpdatePackageCacheSupport { get; }

        /// <summary>
        /// Stores every dependency as given, without null checks.
        /// </summary>
        public FirmwareUpgradeDataProviderCallbacks(
            string hiUpgradeSessionId,
            string detectId,
            StrictSide side,
            IHiFirmwareUpgradeCallbacks uiCallback,
            IHiUpgradeSessionStorage upgradeSessionStorage,
            IBondingListBackupManager bondingListBackupManager,
            IQueryHipcModel queryHipcModel,
            IApplicationUsageLogging usageLogging,
            IFirmwareUpgradeDataSupport firmwareUpgradeDataSupport,
            IActionQueue actionQueue,
            IHIConnectionManager hiConnectionManager,
            IWriteImageManager halWriteImageManager,
            IUpgradeDataProvider dataProvider,
            IRegisterRequestRetryQueue requestQueue,
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            ILogging logging,
            IConverters converters)
        {
            this.hiUpgradeSessionId = hiUpgradeSessionId;
            this.detectId = detectId;
            this.upgradeSessionStorage = upgradeSessionStorage;
            QueryHipcModel = queryHipcModel;
            UsageLogging = usageLogging;
            FirmwareUpgradeDataSupport = firmwareUpgradeDataSupport;
            BondingListBackupManager = bondingListBackupManager;

            Side = side;
            Logging = logging;
            Converters = converters;
            UICallback = uiCallback;
            ActionQueue = actionQueue;
            HIConnectionManager = hiConnectionManager;
            HalWriteImageManager = halWriteImageManager;
            DataProvider = dataProvider;
            RequestQueue = requestQueue;
            UpdatePackageCacheSupport = updatePackageCacheSupport;
        }

        /// <summary>
        /// The package is forwarded to the handler unchanged. Unlike the other callbacks, this
        /// handler gets this.Log() itself rather than a logger created for its type.
        /// </summary>
        public void UpdatePackageRequestStatusChanged(CloudResponseStatus status,
            FirmwareUpdatePackage package)
        {
            GetAvailableUpdatePackageResponseHandler cloudResponseHandler =
                new GetAvailableUpdatePackageResponseHandler(
                    hiUpgradeSessionId,
                    detectId,
                    Side,
                    package,
                    UICallback,
                    upgradeSessionStorage,
                    QueryHipcModel,
                    FirmwareUpgradeDataSupport,
                    HIConnectionManager,
                    UpdatePackageCacheSupport,
                    this.Log());

            ReQueueHandleCloudResponse(status, cloudResponseHandler);
        }

        public void GetUpdateInformationRequestStatusChanged(CloudResponseStatus status,
            UpdatePackageIdentificationData identificationData)
        {
            GetUpdateInformationResponseHandler cloudResponseHandler =
                new GetUpdateInformationResponseHandler(
                    hiUpgradeSessionId,
                    detectId,
                    Side,
                    identificationData,
                    UICallback,
                    upgradeSessionStorage,
                    QueryHipcModel,
                    DataProvider,
                    HIConnectionManager,
                    this.Log().CreateLogging<GetUpdateInformationResponseHandler>());

            ReQueueHandleCloudResponse(status, cloudResponseHandler);
        }

        public void RegisterUpdateStartedRequestStatusChanged(CloudResponseStatus status,
            string updateUid)
        {
            // Reads the serial at callback time from a read-only view of the session. It is taken
            // from the identification data of the instrument stored for Side.
            var session = upgradeSessionStorage.GetHiUpgradeSessionForRead(hiUpgradeSessionId);

            RegisterUpdateStartedResponseHandler cloudResponseHandler =
                new RegisterUpdateStartedResponseHandler(
                   hiUpgradeSessionId,
                   detectId,
                   updateUid,
                   session.Instruments.Value(Side).IdentificationData.SerialNumber,
                   Side,
                   UICallback,
                   upgradeSessionStorage,
                   BondingListBackupManager,
                   ActionQueue,
                   QueryHipcModel,
                   UsageLogging,
                   HIConnectionManager,
                   DataProvider,
                   this.Log().CreateLogging<RegisterUpdateStartedResponseHandler>(),
                   Converters,
                   HalWriteImageManager);

            ReQueueHandleCloudResponse(status, cloudResponseHandler);
        }

        /// <summary>
        /// Ended and failed registrations both go through the same private method, so their
        /// handling here is identical.
        /// </summary>
        public void RegisterUpdateEndedRequestStatusChanged(CloudResponseStatus status,
            string updateUid)
        {
            RegisterUpdateEndedFailedRequestStatusChanged(status, updateUid);
        }

        public void RegisterUpdateFailedRequestStatusChanged(CloudResponseStatus status,
            string updateUid)
        {
            RegisterUpdateEndedFailedRequestStatusChanged(status, updateUid);
        }

        private void RegisterUpdateEndedFailedRequestStatusChanged(CloudResponseStatus status,
            string updateUid)
        {
            // The handler is built with requestRetryManager set to null, so RequestQueue is the
            // only queue passed to it.
            RegisterUpgradeEndedFailedHandler cloudResponseHandler =
                new RegisterUpgradeEndedFailedHandler(
                    hiUpgradeSessionId,
                    detectId,
                    updateUid,
                    Side,
                    RequestQueue,
                    this.Log().CreateLogging<RegisterUpgradeEndedFailedHandler>(),
                    requestRetryManager: null);

            ReQueueHandleCloudResponse(status, cloudResponseHandler);
        }

        /// <summary>
        /// Each call creates a new queueing wrapper around the given handler and dispatches on the
        /// status at once.
        /// </summary>
        private void ReQueueHandleCloudResponse(CloudResponseStatus status, CloudResponseHandlerBase cloudResponseHandler)
        {
            QueueingCloudResponseHandler queueingCloudResponseHandler =
                new QueueingCloudResponseHandler(
                    hiUpgradeSessionId,
                    detectId,
                    cloudResponseHandler,
                    upgradeSessionStorage,
                    ActionQueue,
                    this.Log().CreateLogging<QueueingCloudResponseHandler>());

            // Each of the eight listed statuses maps to exactly one Handle method of the wrapper.
            switch (status)
            {
                case CloudResponseStatus.Latency:
                    queueingCloudResponseHandler.HandleLatency();
                    break;
                case CloudResponseStatus.Successful:
                    queueingCloudResponseHandler.HandleSuccessful();
                    break;
                case CloudResponseStatus.BadRequest:
                    queueingCloudResponseHandler.HandleBadRequest();
                    break;
                case CloudResponseStatus.Failure:
                    queueingCloudResponseHandler.HandleFailure();
                    break;
                case CloudResponseStatus.Timeout:
                    queueingCloudResponseHandler.HandleTimeout();
                    break;
                case CloudResponseStatus.NotFound:
                    queueingCloudResponseHandler.HandleNotFound();
                    break;
                case CloudResponseStatus.UnderMaintenance:
                    queueingCloudResponseHandler.HandleUnderMaintenance();
                    break;
                case CloudResponseStatus.BadResponse:
                    queueingCloudResponseHandler.HandleBadResponse();
                    break;
                // An unlisted status is logged as an error and dropped: no handler method runs and
                // no exception is thrown.
                default:
                    this.Log().Error("HIUpgradeManagerService: CloudResponseStatus is out of enum range");
                    break;
            }
        }
    }
}
