/*
 * Runs a hearing instrument firmware upgrade for each requested side in parallel. For each side it
 * raises a started event, creates a HAL wrapper and begins a session. The core dump flow then runs
 * through the action queue, inside a write transaction on the stored upgrade session. After that
 * it registers the upgrade start, applies the combined update package only when that registration
 * is accepted, and ends the session. Failures reach the UI through callbacks, with registration
 * statuses mapped to upgrade errors. Dependencies are Lazy, so each one is resolved on first use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;
using UpdatePackageIdentificationData = Galmeria.Phoenix.BusinessLogic.UpgradeSession.UpdatePackageIdentificationData;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Not a singleton, so each import gets its own executor.
    /// </summary>
    [Export(typeof(IUpgradeExecutor), IsSingleton = false)]
    internal class UpgradeExecutor : IUpgradeExecutor, ILoggable
    {
        /// <summary>
        /// Called once per side with the upgrade session id and detect id; the callbacks it builds
        /// are handed to that side's HAL wrapper.
        /// </summary>
        private readonly WirelessUpgradeCallbacks.Factory wirelessUpgradeCallbacksFactory;
        private readonly Lazy<IHiFirmwareUpgradeCallbacks> uiCallbacks;
        private readonly Lazy<IHalHermetizationWrapperFactory> halHermetizationWrapperFactory;
        private readonly Lazy<IFirmwareUpgradeDataSupport> firmwareUpgradeDataSupport;
        private readonly Lazy<IUpgradeStateRegistrar> upgradeStateRegistrar;
        private readonly Lazy<ICoreDumpLoggingService> coreDumpLoggingService;
        private readonly Lazy<IActionQueue> actionQueue;
        private readonly Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage;
        private readonly Lazy<IDeviceUpdateManagerCallbacksCleaner> callbacksCleaner;

        public ILogging Logging { get; private set; }

        /// <summary>
        /// Maps a failed registration status to the error shown in the UI; the Unknown row also
        /// serves as the fallback for any status that is not listed.
        /// </summary>
        private readonly Dictionary<CloudResponseStatus, UpgradeError> errorTranslator = new Dictionary<CloudResponseStatus, UpgradeError>
        {
            { CloudResponseStatus.NotAuthorized, UpgradeError.UpdateApiNotAuthorizedError },
            { CloudResponseStatus.Cloud, UpgradeError.UpdateApiCloudError },
            { CloudResponseStatus.Timeout, UpgradeError.UpdateApiTimeoutError },
            { CloudResponseStatus.ServiceCertificate, UpgradeError.UpdateApiServiceCertificateError },
            { CloudResponseStatus.TokenExpired, UpgradeError.UpdateApiTokenExpiredError },
            { CloudResponseStatus.Unknown, UpgradeError.UpdateApiConnectionError }
        };

        #region Construction

        /// <summary>
        /// The constructor only stores its arguments; no Lazy value is resolved here. The callbacks
        /// cleaner is the instance named "HalManagerAdapter".
        /// </summary>
        [ImportingConstructor]
        public UpgradeExecutor(
            WirelessUpgradeCallbacks.Factory wirelessUpgradeCallbacksFactory,
            Lazy<IHiFirmwareUpgradeCallbacks> uiCallbacks,
            Lazy<IHalHermetizationWrapperFactory> halHermetizationWrapperFactory,
            Lazy<IFirmwareUpgradeDataSupport> firmwareUpgradeDataSupport,
            Lazy<IUpgradeStateRegistrar> upgradeStateRegistrar,
            Lazy<ICoreDumpLoggingService> coreDumpLoggingService,
            Lazy<IActionQueue> actionQueue,
            Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage,
            [Instance("HalManagerAdapter")] Lazy<IDeviceUpdateManagerCallbacksCleaner> callbacksCleaner,
            [Instance(IsOptional = true)] ILogging<UpgradeExecutor> logging = null)
        {
            this.wirelessUpgradeCallbacksFactory = wirelessUpgradeCallbacksFactory;
            this.uiCallbacks = uiCallbacks;
            this.halHermetizationWrapperFactory = halHermetizationWrapperFactory;
            this.firmwareUpgradeDataSupport = firmwareUpgradeDataSupport;
            this.upgradeStateRegistrar = upgradeStateRegistrar;
            this.coreDumpLoggingService = coreDumpLoggingService;
            this.actionQueue = actionQueue;
            this.hiUpgradeSessionStorage = hiUpgradeSessionStorage;
            this.callbacksCleaner = callbacksCleaner;
            this.Logging = logging;
        }

        #endregion
        public virtual void RunUpgrade(HiUpgradeSession upgradeSession, string detectId, IReadOnlyCollection<StrictSide> sidesToUpdate)
        {
            // Parallel.ForEach does not await async lambdas, so this returns once each side's work
            // has been started, not when the upgrades finish; an exception from RunUpgradeForSide
            // is reported to the UI as that side's upgrade error.
            Parallel.ForEach(
                sidesToUpdate, async (side) =>
                {
                    try
                    {
                        // Task.Run unwraps the Task returned by RunUpgradeForSide, so this await
                        // waits for the whole side flow and receives its exceptions.
                        await Task.Run(() => RunUpgradeForSide(upgradeSession, detectId, side));
                    }
                    catch (Exception)
                    {
                        // The serial is looked up null-safely because the failure may come before
                        // instrument data is usable; the error is always Unexpected.
                        this.uiCallbacks.Value.RaiseInstrumentUpgradeError(upgradeSession.HiUpgradeSessionId, detectId, side, upgradeSession.Instruments.Value(side)?.DetectedInstrument?.Serial, UpgradeError.Unexpected);
                    }
                });
        }

        protected async Task RunUpgradeForSide(HiUpgradeSession upgradeSession, string detectId, StrictSide side)
        {
            var hiUpgradeSessionId = upgradeSession.HiUpgradeSessionId;
            // Each side gets its own callbacks, built from the same upgrade session id and detect
            // id.
            var wirelessUpgradeCallbacks = wirelessUpgradeCallbacksFactory(hiUpgradeSessionId, detectId);
            var sessionId = upgradeSession.MediumSessionId;
            var instrumentData = upgradeSession.Instruments.Value(side);
            // If Instruments.Value(side) returns null, this dereference throws and RunUpgrade
            // reports Unexpected for the side.
            var updateToken = instrumentData.IdentificationData.UpdateToken;
            var port = instrumentData.HalDetectedInstrument.Port;
            var serial = instrumentData.DetectedInstrument.Serial;

            // The started event is raised before the session begins, so it fires even when
            // BeginSession fails.
            uiCallbacks.Value.RaiseInstrumentUpgradeStarted(hiUpgradeSessionId, detectId, side);
            var halHermetizationWrapper =
                halHermetizationWrapperFactory.Value.Create(
                    sessionId,
                    port,
                    serial,
                    updateToken,
                    wirelessUpgradeCallbacks);

            var sopiSessionStarted = await halHermetizationWrapper.BeginSession();

            // When the session does not start, the wrapper is closed and the HAL callbacks for
            // this session id and port are cleaned up; EndSession is not called on this path and
            // no UI error is raised here.
            if (!sopiSessionStarted)
            {
                halHermetizationWrapper.Close();
                callbacksCleaner.Value.CleanupCallback(sessionId, port);
                return;
            }

            // The performance sensor times the whole core dump flow, including waiting in the
            // action queue.
            using (this.Log().CreatePerformanceSensor("CoreDumpsDuringDFU.Total"))
            {
                (bool coreDumpFlowSuccess, upgradeSession) = TryReadCoreDumps(upgradeSession, halHermetizationWrapper, side, port);
                // A failed core dump flow skips the update but still ends the session with keeping
                // allowed, so the session is kept unless the upgrade is forced or recovery-only.
                if (!coreDumpFlowSuccess)
                {
                    await FinalizeUpdateSession(upgradeSession, halHermetizationWrapper, true);
                    return;
                }
            }

            // Read again because TryReadCoreDumps returns the session taken from the write
            // transaction, which holds the core dump statuses stored there.
            instrumentData = upgradeSession.Instruments.Value(side);

            // Start performing update.
            var updateSucceeded = false;
            var reportStatus =
                this.ReportUpgradeStarted(
                    hiUpgradeSessionId,
                    instrumentData.IdentificationData,
                    side,
                    detectId,
                    serial);
            // An OK response counts, and so does the offline engine's NotSent (its registrations stay
            // unsent); any other status skips ApplyUpdate and is shown to the user as an error.
            var startReported = reportStatus is CloudResponseStatus.OK or CloudResponseStatus.NotSent;

            if (startReported)
            {
                // The HAL package identification is built from the instrument's identification
                // data and the newest firmware version offered to the user.
                var identificationData = firmwareUpgradeDataSupport.Value.CreateHalUpgradePackageIdentificationData(
                    instrumentData.IdentificationData,
                    instrumentData.DetectedInstrument.FirmwareNewestVersionForUser );

                var combinedUpdatePackage = new CombinedUpdatePackage
                {
                    IdentificationData = identificationData,
                    PrimaryUpdatePackageJson = instrumentData.PrimaryUpdatePackageJson,
                    MaintenanceUpdatePackageJson = instrumentData.MaintenanceUpdatePackageJson
                };

                updateSucceeded = await halHermetizationWrapper.ApplyUpdate(combinedUpdatePackage);
            }

            // The session is always ended here, and keeping it is allowed only when the start was
            // reported and the update succeeded. Example: start reported but ApplyUpdate returns
            // false gives false, so the session is not kept.
            await FinalizeUpdateSession(upgradeSession, halHermetizationWrapper, startReported && updateSucceeded);

            // The UI error is raised only after the session has been ended. Example: Timeout maps
            // to UpdateApiTimeoutError; an unlisted status maps to UpdateApiConnectionError.
            if (!startReported)
            {
                // A status missing from errorTranslator takes its Unknown row.
                var error = this.errorTranslator.TryGetValue(reportStatus, out var known) ? known : this.errorTranslator[CloudResponseStatus.Unknown];

                this.uiCallbacks.Value.RaiseInstrumentUpgradeError(hiUpgradeSessionId, detectId, side, serial, error);
            }
        }

        /// <summary>
        /// keepSopiSession is true only when the upgrade is not forced, the caller allows keeping,
        /// and the scope is not RecoveryOnly. Example: a forced upgrade always ends with false.
        /// Close follows EndSession in every case.
        /// </summary>
        private async Task FinalizeUpdateSession(HiUpgradeSession upgradeSession, IHalHermetizationWrapper halHermetizationWrapper, bool letKeepSopiSession = true)
        {
            bool keepSopiSession = !upgradeSession.IsForcedUpgrade && letKeepSopiSession && upgradeSession.Scope != UpgradeScope.RecoveryOnly;
            this.Log().Debug($"DFU EndSession called with keepSopiSession set to {keepSopiSession}");
            await halHermetizationWrapper.EndSession(keepSopiSession);
            halHermetizationWrapper.Close();
        }

        /// <summary>
        /// Registers the Started state for this side and returns only the response status;
        /// RunUpgradeForSide decides from that status whether to apply the update.
        /// </summary>
        private CloudResponseStatus ReportUpgradeStarted(
            string hiUpgradeSessionId,
            UpdatePackageIdentificationData upid,
            StrictSide side,
            string detectId,
            string serial)
        {
            var regResult = upgradeStateRegistrar.Value.RegisterUpdateState(hiUpgradeSessionId, RegisterRequestType.Started, upid, side, false);
            return regResult.ResponseStatus;
        }

        /// <summary>
        /// Queues the core dump flow on the action queue under the upgrade session id and blocks on
        /// Wait until it has finished. The flow runs inside a write transaction, so the statuses it
        /// assigns are committed with the session. The session from the transaction is returned so
        /// the caller continues with it.
        /// </summary>
        private (bool success, HiUpgradeSession upgradeSession) TryReadCoreDumps(HiUpgradeSession upgradeSession, IHalHermetizationWrapper halHermetizationWrapper, StrictSide side, string port)
        {
            // Set inside the queued lambda and read only after Wait returns.
            bool coreDumpsSuccess = false;
            var hiUpgradeSessionId = upgradeSession.HiUpgradeSessionId;
            actionQueue.Value.QueueAsyncAction(hiUpgradeSessionId, async () =>
            {
                using (var hiUpgradeSessionTransaction = hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForWrite(hiUpgradeSessionId))
                {
                    coreDumpsSuccess = await TryReadCoreDumpsCoreAsync(halHermetizationWrapper, hiUpgradeSessionTransaction.Session, side, port);
                    upgradeSession = hiUpgradeSessionTransaction.Session;
                    hiUpgradeSessionTransaction.Commit();
                }
            }, "TryReadCoreDumps").Wait();

            return (coreDumpsSuccess, upgradeSession);
        }

        private async Task<bool> TryReadCoreDumpsCoreAsync(IHalHermetizationWrapper halHermetizationWrapper, HiUpgradeSession upgradeSession, StrictSide side, string port)
        {
            // The stored status comes from an earlier run for this side; InvalidCoreDump skips the
            // read and counts as success, so the update still goes ahead.
            var coreDumpFlowStatus = upgradeSession.CoreDumpReadingStatuses.Value(side);
            if (coreDumpFlowStatus != null && coreDumpFlowStatus.Status == CoreDumpStatus.InvalidCoreDump)
            {
                this.Log().Warn($"Skip reading out core dumps for update session session: {upgradeSession.HiUpgradeSessionId} on port: {port}");
                return true;
            }

            // The flow needs a PhoenixCompleteInstrument for its firmware text, product model and
            // serial; any other instrument type throws.
            if (!(upgradeSession.Instruments.Value(side).HalDetectedInstrument is PhoenixCompleteInstrument hipcPackageReleaseInstrument))
            {
                throw new InvalidOperationException("there should be a PhoenixCompleteInstrument after detection.");
            }

            var firmwareText = hipcPackageReleaseInstrument.HipcConfiguration.ReleasePackageVersionFull();
            var productModel = hipcPackageReleaseInstrument.HipcConfiguration.ProductModel();
            var serial = hipcPackageReleaseInstrument.Serial;
            // Any medium other than Serial2 or HiproUsb is treated as Bluetooth.
            bool isBluetooth = upgradeSession.Medium != UpgradeCommunicationMedium.Serial2 && upgradeSession.Medium != UpgradeCommunicationMedium.HiproUsb;

            coreDumpFlowStatus = await halHermetizationWrapper.UpdateCoreDumpStatusAsync(
                coreDumpFlowStatus,
                upgradeSession.MediumSessionId,
                port,
                isBluetooth,
                upgradeSession.CoreDumpReadingEnabledInPreferences,
                firmwareText,
                productModel,
                serial);
            // Stored in the session being written, so it is persisted when the transaction
            // commits.
            upgradeSession.CoreDumpReadingStatuses.Assign(side, coreDumpFlowStatus);

            // Ready or Inconclusive ends the flow normally: a usage event is logged and the update
            // may proceed.
            if (coreDumpFlowStatus.Status == CoreDumpStatus.CoreDumpsAreReady || coreDumpFlowStatus.Status == CoreDumpStatus.Inconclusive)
            {
                var usageLoggingEvent = new CoreDumpFlowEndedWithoutExceptionEvent(
                    upgradeSession.HiUpgradeSessionId,
                    side,
                    CoreDumpFlowEndCause.CoreDumpFlowEndedNormally,
                    default,
                    coreDumpFlowStatus.StatusMessage);
                this.coreDumpLoggingService.Value.LogToTheLocalLogAndToTheUsageLogging(usageLoggingEvent);
                return coreDumpFlowStatus.Status != CoreDumpStatus.InvalidCoreDump;
            }

            // Only ReadCoreDump triggers reading the dumps from the instrument; the status after
            // reading replaces the stored one.
            if (coreDumpFlowStatus.Status == CoreDumpStatus.ReadCoreDump)
            {
                CoreDumpData coreDumps;
                using (this.Log().CreatePerformanceSensor("CoreDumpsDuringDFU.ReadingCoreDumpsFromHI"))
                {
                    (coreDumps, coreDumpFlowStatus) = await halHermetizationWrapper.ReadCoreDumpsAsync(
                        coreDumpFlowStatus,
                        upgradeSession.MediumSessionId,
                        port);
                    upgradeSession.CoreDumpReadingStatuses.Assign(side, coreDumpFlowStatus);
                }

                // A read failure is logged as an error end and returns false, so the caller ends
                // the session without applying the update.
                if (coreDumpFlowStatus.Status == CoreDumpStatus.FailedReadingCoreDump)
                {
                    CoreDumpFlowEndedWithoutExceptionEvent usageLoggingEvent = new CoreDumpFlowEndedWithoutExceptionEvent(
                        upgradeSession.HiUpgradeSessionId,
                        side,
                        CoreDumpFlowEndCause.ErrorWhileReadingCoreDumpFromHI,
                        default,
                        coreDumpFlowStatus.StatusMessage);
                    this.coreDumpLoggingService.Value.LogToTheLocalLogAndToTheUsageLogging(usageLoggingEvent);
                    return false;
                }

                if (coreDumpFlowStatus.Status == CoreDumpStatus.ReadyToBeUploaded)
                {
                    // The upload is not awaited: the flow returns true at once and the upload
                    // finishes in the background.
                    Task.Run(() =>
                    {
                        using (this.Log().CreatePerformanceSensor("CoreDumpsDuringDFU.CloudCommunicationPart"))
                        {
                            coreDumpLoggingService.Value.UploadCoreDumpsToCloud(
                                upgradeSession.HiUpgradeSessionId,
                                side,
                                coreDumpFlowStatus.CoreDumpInstrumentInfo,
                                coreDumps,
                                true /*letAlsoDeliverSentryEvent*/);
                        }
                    });
                }
            }

            // Every remaining status counts as success, including ReadyToBeUploaded after an
            // upload has been started.
            return true;
        }
    }
}
