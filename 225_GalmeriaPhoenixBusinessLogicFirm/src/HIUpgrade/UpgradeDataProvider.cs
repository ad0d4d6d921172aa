/*
 * Forwards firmware upgrade data requests for one side of a hearing-instrument upgrade session to
 * the firmware upgrade data engine, which answers through a callbacks object. Each public call
 * builds a fresh FirmwareUpgradeDataProviderCallbacks bound to the session id, detect id and side.
 * That object carries every injected service plus this provider itself, and the call hands it to
 * the engine. Session data is read from session storage by id. Ended and failed registrations are
 * also placed in the retry queue before they are sent. The two Retry methods resend queued entries
 * with a lighter callbacks type tied to the queue entry.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Diagnostics;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Exported as a singleton, so one instance and its injected services serve every session;
    /// per-request state lives only in the callbacks objects.
    /// </summary>
    [Export(typeof(IUpgradeDataProvider), IsSingleton = true)]
    internal class UpgradeDataProvider : IUpgradeDataProvider, ILoggable
    {
        private readonly IFirmwareUpgradeDataEngineV1 firmwareUpgradeDataEngine;
        private readonly IRegisterRequestRetryQueue requestQueue;
        private readonly IQueryHipcModel queryHipcModel;
        private readonly IApplicationUsageLogging usageLogging;
        private readonly IFirmwareUpgradeDataSupport firmwareUpgradeDataSupport;
        private readonly IActionQueue actionQueue;
        private readonly IHIConnectionManager hiConnectionManager;
        private readonly IWriteImageManager writeImageManager;
        private readonly IBondingListBackupManager bondingListBackupManager;
        private readonly DetectConnectEngine.IConverters converters;
        private readonly IHiUpgradeSessionStorage upgradeSessionStorage;
        private readonly IHiFirmwareUpgradeCallbacks uiCallback;
        private readonly IUpdatePackageCacheSupport updatePackageCacheSupport;

                /// <summary>
                /// The connection manager and write-image manager are imported by the instance name
                /// ServiceWrapper. Logging is optional and may be null.
                /// </summary>
                [ImportingConstructor]
        public UpgradeDataProvider(
            IFirmwareUpgradeDataEngineV1 firmwareUpgradeDataEngine,
            IHiUpgradeSessionStorage upgradeSessionStorage,
            IRegisterRequestRetryQueue requestQueue,
            IQueryHipcModel queryHipcModel,
            IApplicationUsageLogging usageLogging,
            IFirmwareUpgradeDataSupport firmwareUpgradeDataSupport,
            IActionQueue actionQueue,
            [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
            [Instance("ServiceWrapper")] IWriteImageManager writeImageManager,
            IHiFirmwareUpgradeCallbacks uiCallback,
            IBondingListBackupManager bondingListBackupManager,
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            DetectConnectEngine.IConverters converters,
            [Instance(IsOptional = true)] ILogging<UpgradeDataProvider> logging = null)
        {
            this.firmwareUpgradeDataEngine = firmwareUpgradeDataEngine;
            this.upgradeSessionStorage = upgradeSessionStorage;
            this.requestQueue = requestQueue;
            this.queryHipcModel = queryHipcModel;
            this.usageLogging = usageLogging;
            this.firmwareUpgradeDataSupport = firmwareUpgradeDataSupport;
            this.actionQueue = actionQueue;
            this.hiConnectionManager = hiConnectionManager;
            this.writeImageManager = writeImageManager;
            this.bondingListBackupManager = bondingListBackupManager;
            this.converters = converters;
            this.uiCallback = uiCallback;
            this.updatePackageCacheSupport = updatePackageCacheSupport;
            this.Logging = logging;
        }

        public ILogging Logging { get; private set; }

                /// <summary>
                /// Serves a cached update package when one exists for this session, side and
                /// detected serial. In that case it calls the callbacks directly with Ok and
                /// returns before the engine is contacted; otherwise it asks the engine using the
                /// side's identification data. The side must already hold a detected instrument,
                /// because its Serial is read before the cache lookup.
                /// </summary>
                public void RequestAvailableUpdatePackage(string hiUpgradeSessionId, string detectId, StrictSide side, Phoenix.HipcConfiguration hipc)
        {
            // A new callbacks object per request keeps each response tied to the session, detect
            // id and side it was made for.
            var callbacks = new FirmwareUpgradeDataProviderCallbacks(hiUpgradeSessionId, detectId, side, uiCallback, upgradeSessionStorage, bondingListBackupManager, queryHipcModel, usageLogging, firmwareUpgradeDataSupport, actionQueue, hiConnectionManager, writeImageManager, this, requestQueue, updatePackageCacheSupport, this.Log().CreateLogging<FirmwareUpgradeDataProviderCallbacks>(), converters);
            var instruments = this.upgradeSessionStorage.GetHiUpgradeSessionForRead(hiUpgradeSessionId).Instruments.Value(side);

            // CR 14280
            if (this.updatePackageCacheSupport.TryGetCachedUpdatePackage(hiUpgradeSessionId, side, instruments.DetectedInstrument.Serial, out var updatePackage))
            {
                callbacks.UpdatePackageRequestStatusChanged(CloudResponseStatus.Ok, updatePackage);
                return;
            }

            this.firmwareUpgradeDataEngine.RequestAvailableUpdatePackage(instruments.IdentificationData, callbacks, hipc);
        }

                /// <summary>
                /// Looks up update details by update uid alone. The identification data sent
                /// carries only UpdateUid, and the side given to the callbacks comes from
                /// converting the port.
                /// </summary>
                public void GetUpdateInformation(string hiUpgradeSessionId, string detectId, string updateUid, string port)
        {
            var side = PortSideConverter.PortToStrictSide(port);
            var identificationData = new BusinessLogic.UpgradeSession.UpdatePackageIdentificationData
            {
                UpdateUid = updateUid
            };
            var callbacks = new FirmwareUpgradeDataProviderCallbacks(hiUpgradeSessionId, detectId, side, uiCallback, upgradeSessionStorage, bondingListBackupManager, queryHipcModel, usageLogging, firmwareUpgradeDataSupport, actionQueue, hiConnectionManager, writeImageManager, this, requestQueue, updatePackageCacheSupport, this.Log().CreateLogging<FirmwareUpgradeDataProviderCallbacks>(), converters);

            this.firmwareUpgradeDataEngine.GetUpdateInformationRequest(identificationData, callbacks);
        }

                /// <summary>
                /// Registers the start of an upgrade. Unlike the ended and failed paths, it puts
                /// nothing in the retry queue.
                /// </summary>
                public void RegisterUpgradeStarted(string hiUpgradeSessionId, string detectId, StrictSide side)
        {
            var session = this.upgradeSessionStorage.GetHiUpgradeSessionForRead(hiUpgradeSessionId);
            var instruments = session.Instruments.Value(side);
            var updatePackageIdentificationData = instruments.IdentificationData;

            // The HAL-detected instrument must be a PhoenixCompleteInstrument, or this cast throws
            // InvalidCastException.
            var halDetectedInstrument =
                (BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument)instruments
                .HalDetectedInstrument;
            // The instrument's final image version is converted to the cloud version format and
            // set on the identification data read from the session. This way the registration
            // carries the version found by HAL detection.
            updatePackageIdentificationData.FinalImageVersion = StringFormatter.ConvertToCloudVersion(halDetectedInstrument.FinalImageVersion.ToString());

            var callbacks = new FirmwareUpgradeDataProviderCallbacks(hiUpgradeSessionId, detectId, side, uiCallback, upgradeSessionStorage, bondingListBackupManager, queryHipcModel, usageLogging, firmwareUpgradeDataSupport, actionQueue, hiConnectionManager, writeImageManager, this, requestQueue, updatePackageCacheSupport, this.Log().CreateLogging<FirmwareUpgradeDataProviderCallbacks>(), converters);

            this.firmwareUpgradeDataEngine.RegisterUpdateStarted(updatePackageIdentificationData, callbacks);
        }

                /// <summary>
                /// The side comes from the port. The request is added to the retry queue as a wired
                /// entry before the engine is called, so the queue holds it however this attempt
                /// ends.
                /// </summary>
                public void RegisterUpgradeEnded(string hiUpgradeSessionId, string detectId, string port)
        {
            var session = this.upgradeSessionStorage.GetHiUpgradeSessionForRead(hiUpgradeSessionId);
            var strictSide = PortSideConverter.PortToStrictSide(port);
            var identificationData = session.Instruments.Value(strictSide).IdentificationData;

            EnqueueRequest(strictSide: strictSide, identificationData, RegisterRequestType.Ended);

            var callbacks = new FirmwareUpgradeDataProviderCallbacks(hiUpgradeSessionId, detectId, strictSide, uiCallback, upgradeSessionStorage, bondingListBackupManager, queryHipcModel, usageLogging, firmwareUpgradeDataSupport, actionQueue, hiConnectionManager, writeImageManager, this, requestQueue, updatePackageCacheSupport, this.Log().CreateLogging<FirmwareUpgradeDataProviderCallbacks>(), converters);

            this.firmwareUpgradeDataEngine.RegisterUpdateEnded(identificationData, callbacks);
        }

                /// <summary>
                /// Follows the same order as RegisterUpgradeEnded, but takes the side directly
                /// instead of converting it from a port.
                /// </summary>
                public void RegisterUpgradeFailed(string hiUpgradeSessionId, string detectId, StrictSide side)
        {
            var session = this.upgradeSessionStorage.GetHiUpgradeSessionForRead(hiUpgradeSessionId);
            var identificationData = session.Instruments.Value(side).IdentificationData;

            EnqueueRequest(strictSide: side, identificationData, RegisterRequestType.Failed);

            var callbacks = new FirmwareUpgradeDataProviderCallbacks(hiUpgradeSessionId, detectId, side, uiCallback, upgradeSessionStorage, bondingListBackupManager, queryHipcModel, usageLogging, firmwareUpgradeDataSupport, actionQueue, hiConnectionManager, writeImageManager, this, requestQueue, updatePackageCacheSupport, this.Log().CreateLogging<FirmwareUpgradeDataProviderCallbacks>(), converters);
            this.firmwareUpgradeDataEngine.RegisterUpdateFailed(identificationData, callbacks);
        }

                /// <summary>
                /// Resends a queued ended registration. The RetryRegisterUpgradeCallbacks carry the
                /// queue entry id, the retry queue and the retry manager rather than session data,
                /// so no session is read. Nothing is enqueued here, so a retry does not add a
                /// second queue entry.
                /// </summary>
                public void RetryRegisterUpgradeEnded(string queueId, StrictSide side, Galmeria.Phoenix.BusinessLogic.UpgradeSession.UpdatePackageIdentificationData identificationData, IRegisterRequestRetryManager registerRequestRetryManager)
        {
            var callbacks = new RetryRegisterUpgradeCallbacks(queueId, side, requestQueue, this.Log().CreateLogging<RetryRegisterUpgradeCallbacks>(), registerRequestRetryManager);
            this.firmwareUpgradeDataEngine.RegisterUpdateEnded(identificationData, callbacks);
        }

                /// <summary>
                /// Counterpart of RetryRegisterUpgradeEnded for failed registrations, using the
                /// same callbacks type.
                /// </summary>
                public void RetryRegisterUpgradeFailed(string queueId, StrictSide side, Galmeria.Phoenix.BusinessLogic.UpgradeSession.UpdatePackageIdentificationData identificationData, IRegisterRequestRetryManager registerRequestRetryManager)
        {
            var callbacks = new RetryRegisterUpgradeCallbacks(queueId, side, requestQueue, this.Log().CreateLogging<RetryRegisterUpgradeCallbacks>(), registerRequestRetryManager);
            this.firmwareUpgradeDataEngine.RegisterUpdateFailed(identificationData, callbacks);
        }

        /// <summary>
        /// Builds the retry queue entry for this provider's ended and failed registrations. These
        /// entries are always marked Wired, whereas UpgradeStateRegistrar marks its own entries
        /// Wireless.
        /// </summary>
        private void EnqueueRequest(StrictSide strictSide, Galmeria.Phoenix.BusinessLogic.UpgradeSession.UpdatePackageIdentificationData identificationData, RegisterRequestType type)
        {
                        var request = new RegisterRequest
            {
                Side = strictSide,
                IdentificationData = identificationData,
                RequestType = type,
                UpgradeCommunicationMode = UpgradeCommunicationMode.Wired
            };
            this.requestQueue.Add(request);
        }
    }
}
