/*
 * Runs the lifecycle of an instrument upgrade session kept in session storage: it takes over a
 * fitting session's medium connection, detects instruments, fills per-side upgrade data, starts
 * the upgrade and finally hands the connection back or releases it. Upgrade sessions and medium
 * connections are changed only through write transactions from their storages. Where both are
 * open, the upgrade transaction is committed before the medium transaction, and callbacks run
 * after the commits. A detection stores a detect id that later Upgrade and CloseUpgradeSession
 * calls must repeat, and no detect, upgrade or close is accepted while either side reports an
 * upgrade started. Several steps are queued on the action queue under a session id and waited
 * synchronously, so work for one session runs in queue order.
 */
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Registered as a singleton implementation of the upgrade manager interface, so one instance
    /// and its lazily resolved services serve every upgrade session; all per-session state lives in
    /// the storages, not in fields.
    /// </summary>
    [Export("Implementation", typeof(IHiFirmwareUpgradeManagerBase<IQueueExclusivityContext, Task>), IsSingleton = true)]
    internal class HiFirmwareUpgradeManager : IHiFirmwareUpgradeManagerBase<IQueueExclusivityContext, Task>, IRemappableService, ILoggable
    {
        /// <summary>
        /// Every dependency is wrapped in Lazy, so a service is resolved only on the first access
        /// to its Value property, not when the manager is constructed.
        /// </summary>
        private readonly Lazy<IUpgradeDataProvider> upgradeDataProvider;
        private readonly Lazy<IQueryHipcModel> queryHipcModel;
        private readonly Lazy<IQueryConstantsModel> queryConstantsModel;
        private readonly Lazy<IHIConnectionManager> hiConnectionManager;
        private readonly Lazy<IHiFirmwareUpgradeCallbacks> uiCallbacks;
        private readonly Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage;
        private readonly Lazy<IActionQueue> actionQueue;
        private readonly Lazy<IHIConnectionManagerProxy> hiConnectionManagerProxy;
        private readonly Lazy<IBondingListBackupManager> bondingListBackupManager;
        private readonly Lazy<IRegisterRequestRetryManager> registerRequestRetryManager;
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
        private readonly Lazy<IConnectEngineWrapper> connectEngine;
        private readonly Lazy<IFirmwareUpgradeDataSupport> firmwareUpgradeDataSupport;
        private readonly Lazy<IConverters> converters;
        /// <summary>
        /// A plain delegate rather than a Lazy service; DetectInUpgradeSession calls it for each
        /// detection to build callbacks bound to that session id, detect id, serials and
        /// forced-upgrade flag.
        /// </summary>
        private readonly DetectCallbacks.Factory callbacksFactory;
        private readonly Lazy<IUpgradeServiceSelector> upgradeServiceSelector;
        private readonly Lazy<IDetectConnectEngineCallbacks> connectCallbacks;
        private readonly Lazy<IUpgradeExecutor> upgradeExecutor;
        private readonly Lazy<IUpdatePackageCacheSupport> updatePackageCacheSupport;

        /// <summary>
        /// Optional import; when no logger is supplied this stays null and the Logging property
        /// returns null instead of throwing.
        /// </summary>
        private readonly Lazy<ILogging<HiFirmwareUpgradeManager>> logging;

        /// <inheritdoc />
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Only stores the injected services; no service is touched here, so construction cannot
        /// fail because a dependency is unavailable. The connection manager is the instance
        /// registered under the "ServiceWrapper" name.
        /// </summary>
        [ImportingConstructor]
        public HiFirmwareUpgradeManager(DetectCallbacks.Factory callbacksFactory, Lazy<IHiFirmwareUpgradeCallbacks> uiCallbacks,
            Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage, Lazy<IActionQueue> actionQueue,
            Lazy<IUpgradeDataProvider> upgradeDataProvider, Lazy<IQueryHipcModel> queryHipcModel, Lazy<IQueryConstantsModel> queryConstantsModel,
            [Instance("ServiceWrapper")] Lazy<IHIConnectionManager> hiConnectionManager, Lazy<IHIConnectionManagerProxy> hiConnectionManagerProxy, Lazy<IBondingListBackupManager> bondingListBackupManager,
            Lazy<IRegisterRequestRetryManager> registerRequestRetryManager, Lazy<IConnectEngineWrapper> connectEngine,
            Lazy<ISessionStorage> sessionStorage, Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            Lazy<IFirmwareUpgradeDataSupport> firmwareUpgradeDataSupport, Lazy<IConverters> converters,
            Lazy<IUpgradeServiceSelector> upgradeServiceSelector,
            Lazy<IDetectConnectEngineCallbacks> connectCallbacks,
            Lazy<IUpgradeExecutor> upgradeExecutor,
            Lazy<IUpdatePackageCacheSupport> updatePackageCacheSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<HiFirmwareUpgradeManager>> logging = null)
        {
            this.callbacksFactory = callbacksFactory;
            this.uiCallbacks = uiCallbacks;
            this.hiUpgradeSessionStorage = hiUpgradeSessionStorage;
            this.actionQueue = actionQueue;
            this.upgradeDataProvider = upgradeDataProvider;
            this.queryHipcModel = queryHipcModel;
            this.queryConstantsModel = queryConstantsModel;
            this.hiConnectionManager = hiConnectionManager;
            this.hiConnectionManagerProxy = hiConnectionManagerProxy;
            this.bondingListBackupManager = bondingListBackupManager;
            this.registerRequestRetryManager = registerRequestRetryManager;
            this.connectEngine = connectEngine;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.firmwareUpgradeDataSupport = firmwareUpgradeDataSupport;
            this.converters = converters;
            this.upgradeServiceSelector = upgradeServiceSelector;
            this.connectCallbacks = connectCallbacks;
            this.upgradeExecutor = upgradeExecutor;
            this.updatePackageCacheSupport = updatePackageCacheSupport;
            this.logging = logging;
        }

        /// <inheritdoc />
        public async Task DetectInUpgradeSession(IQueueExclusivityContext upgradeSessionContext, string detectId,
            UpgradeCommunicationMedium medium, string applicationVersion)
        {
            // The queue context string is the upgrade session id; every storage lookup below is
            // keyed by it.
            var upgradeSessionId = upgradeSessionContext.Context;
            // Throws for empty ids, for a session whose instruments have started upgrading, and
            // when detectId equals the stored one, so each new detection needs a fresh detect id;
            // a session that does not exist yet passes.
            AssertCanDetect(upgradeSessionId, detectId);

            // These values are read out before anything else happens because RecreateSession below
            // replaces the whole session object, and only the values copied here survive into the
            // new one; instruments, connection states and the original medium string are dropped.
            var upgradeSession = hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForRead(upgradeSessionId);

            Sideable<string> serials = upgradeSession.Serials;
            var isForcedUpgrade = upgradeSession.IsForcedUpgrade;
            var instrumentErrorLoggingEnabled = upgradeSession.CoreDumpReadingEnabledInPreferences;
            var coreDumpReadingStatuses = upgradeSession.CoreDumpReadingStatuses;
            var preferredUpdateMode = upgradeSession.PreferredUpdateMode;
            Sideable<UpdatePackageData> updatePackages = upgradeSession.UpdatePackages;
            Sideable<UpdatePackageDataDict> updatePackagesForIIM = upgradeSession.UpdatePackagesForIIM;
            var allowDevelopmentPackages = upgradeSession.AllowDevelopmentPackages;
            var scope = upgradeSession.Scope;

            // The previous medium of this upgrade session is released before a new one is opened.
            // A session without a MediumSessionId has no previous medium to release.
            if (!string.IsNullOrEmpty(upgradeSession.MediumSessionId))
            {
                await ReleaseUpgradeMediumConnection(upgradeSession.MediumSessionId).ConfigureAwait(false);
            }

            // The proxy returns a tuple: Item1 is the new medium session id and Item2 tells
            // whether opening succeeded.
            var medium1 = await hiConnectionManagerProxy.Value.OpenMediumSession(upgradeSessionId, medium, applicationVersion).ConfigureAwait(false);

            var mediumSessionId = medium1.Item1;
            var mediumOpeningSucceeded = medium1.Item2;

            // The session is rebuilt even when opening failed, so the stored detect id and medium
            // session id always describe the latest detection attempt and a later detect with the
            // same id is rejected.
            RecreateSession(upgradeSessionId, detectId, mediumSessionId, medium, serials, isForcedUpgrade, instrumentErrorLoggingEnabled, coreDumpReadingStatuses, preferredUpdateMode, allowDevelopmentPackages, scope, updatePackages, updatePackagesForIIM);

            // On failure the UI gets a Failed detection status and no detection is started on the
            // medium.
            if (!mediumOpeningSucceeded)
            {
                uiCallbacks.Value.RaiseInstrumentDetectionStatusChanged(upgradeSession.HiUpgradeSessionId, detectId, DetectionStatus.Failed, null);
                return;
            }

            // Detection results arrive through the queued wrapper, which receives the upgrade
            // session storage and the action queue along with the per-detection callbacks;
            // detection itself is started on the medium just opened.
            var callbacks = this.callbacksFactory(upgradeSessionId, detectId, serials, isForcedUpgrade);
            var queuedCallback = new QueuedHalDetectionCallbacks(upgradeSessionId, detectId,
                hiUpgradeSessionStorage.Value,
                callbacks,
                actionQueue.Value, this.Log().CreateLogging<QueuedHalDetectionCallbacks>(),
                converters.Value);
            await hiConnectionManager.Value.DetectAsync(mediumSessionId, queuedCallback).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public Task StartUpgradeSessionForConnected(string fittingSessionId, IQueueExclusivityContext upgradeSessionContext, string detectId, UpgradeScope scope,
            bool isMediumHighSpeed, UpdateMode preferredUpdateMode, bool shouldHandleConnectionLost, bool allowDevelopmentPackages, StrictSide[] simulatedSides)
        {
            // Delegates to StartUpgradeSessionCore; the lambda below fills one side at a time
            // while both the medium and the upgrade transactions are open.
            var upgradeSessionId = upgradeSessionContext.Context;
            return StartUpgradeSessionCore(fittingSessionId, upgradeSessionId, detectId, scope, isMediumHighSpeed, preferredUpdateMode, shouldHandleConnectionLost, allowDevelopmentPackages, async (fittingSession, mediumTx, upgradeTx) =>
            {
                // Iterates the sides selected in the fitting session; a side that is skipped with
                // continue keeps no Instruments entry, and later steps see only the sides assigned
                // here.
                foreach (var side in fittingSession.InstrumentSelection.StrictSides())
                {
                    // Simulated sides get SideExcludedFromUpgrade set and no instrument data;
                    // ShouldTransferMediumConnection later relies on this flag when only one of
                    // two selected sides was upgraded.
                    if (simulatedSides.Contains(side))
                    {
                        // hide "simulated" instrument from unignorably updating
                        upgradeTx.Session.SideExcludedFromUpgrade.Assign(side, true);
                        continue;
                    }

                    // The serial is recorded before any check below, so a side that is later
                    // skipped still has its serial in the upgrade session.
                    upgradeTx.Session.Serials.Assign(side, fittingSession.InstrumentSelection.Value(side).SerialNumber);
                    var phoenixDetectedInstruments = mediumTx.Session.DetectedInstruments.OfType<PhoenixCompleteInstrument>().ToArray();

                    // Do not allow Update Session, if any instrument was detected more than once, only one will be detected
                    if (phoenixDetectedInstruments.GroupBy(i => i.Serial).Any(g => g.Count() > 1))
                    {
                        this.Log().Debug($"There was at least one HI that was detected twice - user needs to re-run detection. /{string.Join("/", phoenixDetectedInstruments.Select(i => i.Serial))}/");
                        continue;
                    }

                    var sessionInstrumentSerialNumber = fittingSession.InstrumentSelection.Value(side).SerialNumber;
                    // SingleOrDefault cannot see two matches here, because duplicate serials were
                    // already ruled out above; no match yields null and the side is skipped.
                    PhoenixCompleteInstrument instrument = phoenixDetectedInstruments.SingleOrDefault(d => d.Serial == sessionInstrumentSerialNumber);

                    if (instrument == null)
                    {
                        this.Log().Debug($"Instrument /{sessionInstrumentSerialNumber}/ was not detected - user needs to re-run detection. /{string.Join("/", phoenixDetectedInstruments.Select(i => i.Serial))}/");
                        continue;
                    }

                    // Should check for ConnectionState or attached deamon for device, if it's null device has been detected offline.
                    // In that case connectstate is already updated with data in TryConnectToInstrument
                    if (mediumTx.Session.ConnectionState.Value(side) == null ||
                        mediumTx.Session.ConnectionState.Value(side).ConnectionStatus != InstrumentConnectionStatus.Connected)
                    {
                        // It is important to perform instruments disconnection before accessing its data,
                        // especially in case of BLE-RMP instrument, because outdated data, may be associated with currently connected instrument, that happens
                        // to be the same (the same serial) as previously connected - e.g. invalid IsAlmostWornOut state, that may prevent upgrade.
                        await connectEngine.Value.DisconnectInstruments(mediumTx.Session, new StrictSide[] { side }, false)
                            .ConfigureAwait(false);

                        // shouldHandleConnectionLost flag means, that current detection is performed due to reacting on connection lost event
                        if (upgradeTx.Session.ShouldHandleConnectionLostStatus)
                        {
                            continue;
                        }
                    }

                    // Battery level and charging state come from the medium session, not from the
                    // detected instrument; a missing charging state counts as not charging.
                    UpdateBatteryLevel(instrument, mediumTx.Session.BatteryLevel.Value(side));
                    UpdateBatteryCharging(instrument, mediumTx.Session.BatteryChargingState?.Value(side)?.IsCharging ?? false);

                    // The builder maps the detected instrument and the session's medium to
                    // per-side instrument data, and the side is marked as detected so no further
                    // detection step is waited for.
                    var instrumentData = new CompleteInstrumentDataBuilder(upgradeTx.Session.Medium, instrument, queryHipcModel.Value, queryConstantsModel.Value, firmwareUpgradeDataSupport.Value).GetInstrumentData(side);
                    instrumentData.IsDetectionCompleted = true;

                    // Only a package already cached for this session, side and serial is applied;
                    // without one the instrument is shown as having no update, and this path never
                    // requests a package.
                    if (updatePackageCacheSupport.Value.TryGetCachedUpdatePackage(upgradeSessionId, side, instrument.Serial, out var updatePackage))
                    {
                        UpdateInstrumentDataUsingZipArchive(instrumentData, updatePackage, upgradeTx.Session.Scope);
                    }
                    else
                    {
                        instrumentData.DetectedInstrument.UpdateAvailable = false;
                    }
                    upgradeTx.Session.Instruments.Assign(side, instrumentData);


                    // updating CoreDump status only when fitting session exist and instruments are selected for fitting
                    var coreDump = fittingSession.TemporaryData?.GetGeneralValue(side, "CoreDumpReadingStatusTemporaryKey")?.Copy();
                    upgradeTx.Session.CoreDumpReadingStatuses.Assign(side, (CoreDumpReadingStatus)(coreDump as IGenericDataObject));
                }

                return;
            }, session =>
            {
                // Runs after the upgrade transaction is committed and always reports the detection
                // status to the UI for this path.
                DetectionController.DetectionStatusChanged(session, uiCallbacks.Value, hiConnectionManager.Value);
            }, AfterMediumSessionCommitted);

            void AfterMediumSessionCommitted(MediumConnectionSession session)
            {
            }
        }

        /// <inheritdoc />
        public Task StartUpgradeSessionForDetected(string fittingSessionId, IQueueExclusivityContext upgradeSessionContext, string detectId, UpgradeScope scope, bool isMediumHighSpeed, UpdateMode preferredUpdateMode, Sideable<string> serials, bool allowDevelopmentPackages, CancellationToken cancellationToken)
        {
            // A null Sideable is rejected, while a Sideable with both sides null is allowed; such
            // serials match no complete instrument, so complete instruments are skipped as not
            // chosen.
            if (serials == null)
            {
                throw new ArgumentNullException(nameof(serials), "Serials cannot be null you can pass Sideable with nulls on both sides -- in case of partial HI without accessible serial number.");
            }
            var upgradeSessionId = upgradeSessionContext.Context;
            // Actions collected here run only after the medium transaction is committed, so
            // requests they start see both sessions already stored.
            var postMediumTransactionCommitActions = new List<Action>();
            // Captured by the lambdas below; any deferred package request clears it, which stops
            // the immediate detection status notification for this call.
            var informAboutDetectionStatusChanged = true;
            return StartUpgradeSessionCore(fittingSessionId, upgradeSessionId, detectId, scope, isMediumHighSpeed, preferredUpdateMode, false, allowDevelopmentPackages, (fittingSession, mediumTx, upgradeTx) =>
            {
                // Every session started through this method is marked as forced, which on close
                // makes ShouldTransferMediumConnection return false and the medium connection is
                // released rather than handed back.
                upgradeTx.Session.IsForcedUpgrade = true;
                this.Log().Debug($"IsForcedUpgrade set to {upgradeTx.Session.IsForcedUpgrade}");

                var phoenixDetectedInstruments = mediumTx.Session.DetectedInstruments.OfType<PhoenixCompleteInstrument>().ToArray();

                // Do not allow Update Session, if any instrument was detected more than once, only one will be detected
                if (phoenixDetectedInstruments.GroupBy(i => i.Serial).Count(g => g.Count() > 1) > 0)
                {
                    this.Log().Debug($"There was at least one HI that was detected twice - user needs to re-run detection. /{string.Join("/", phoenixDetectedInstruments.Select(i => i.Serial))}/");
                    return Task.CompletedTask;
                }

                // Each detected instrument is matched to a side by serial; instruments whose
                // serial matches neither requested side are skipped.
                foreach (var instrumentBase in mediumTx.Session.DetectedInstruments)
                {
                    if (instrumentBase is PhoenixCompleteInstrument completeInstrument)
                    {
                        StrictSide side;
                        // Left is checked first, so if both requested serials are equal the
                        // instrument is assigned to Left only.
                        if (serials.Left == completeInstrument.Serial)
                        {
                            side = StrictSide.Left;
                        }
                        else if (serials.Right == completeInstrument.Serial)
                        {
                            side = StrictSide.Right;
                        }
                        else
                        {
                            this.Log().Debug("Detected HI was not chosen in a fitting session to be updated.");
                            continue;
                        }

                        // Instruments without a configuration get no instrument data at all, so
                        // their side stays empty in the upgrade session.
                        if (completeInstrument.HipcConfiguration == null)
                        {
                            this.Log().Debug("Detected HI is not supported and should not be updated.");
                            continue;
                        }

                        var instrumentData = new CompleteInstrumentDataBuilder(upgradeTx.Session.Medium, completeInstrument, queryHipcModel.Value, queryConstantsModel.Value, firmwareUpgradeDataSupport.Value).GetInstrumentData(side);
                        upgradeTx.Session.Instruments.Assign(side, instrumentData);
                        upgradeTx.Session.Serials.Assign(side, instrumentData.DetectedInstrument.Serial);

                        var identificationData = instrumentData.IdentificationData;
                        // Only the SameFirmware scope looks for a package here; every other scope
                        // marks detection as complete without a package.
                        if (upgradeTx.Session.Scope == UpgradeScope.SameFirmware)
                        {
                            if (completeInstrument.SupportsWirelessUpgrade)
                            {
                                // A cached package is reused; otherwise the package engine for the
                                // preferred update mode is asked synchronously and the result is
                                // cached for this side, even when it is null.
                                if (!updatePackageCacheSupport.Value.TryGetCachedUpdatePackage(upgradeSessionId, side, instrumentData.DetectedInstrument.Serial, out var updatePackage))
                                {
                                    updatePackage = this.upgradeServiceSelector.Value.GetFirmwareUpgradeDataEngine(upgradeTx.Session.PreferredUpdateMode)
                                        .RequestAvailableUpdatePackage(identificationData, completeInstrument.HipcConfiguration, allowDevelopmentPackages, cancellationToken)
                                        .Result
                                        .Result;
                                    updatePackageCacheSupport.Value.CacheUpdatePackage(upgradeTx, side, updatePackage);
                                }
                                // A null result leaves the instrument data unchanged, but
                                // detection is still marked as complete.
                                if (updatePackage != null)
                                {
                                    UpdateInstrumentDataUsingZipArchive(instrumentData, updatePackage, upgradeTx.Session.Scope);
                                }

                                instrumentData.IsDetectionCompleted = true;
                            }
                            else
                            {
                                // Instruments without wireless upgrade support get their package
                                // request after the medium commit, and detection stays incomplete
                                // until that request's result is handled elsewhere.
                                postMediumTransactionCommitActions.Add(() => upgradeDataProvider.Value.RequestAvailableUpdatePackage(upgradeSessionId, detectId, side, completeInstrument.HipcConfiguration));
                                informAboutDetectionStatusChanged = false;
                            }
                        }
                        else
                        {
                            instrumentData.IsDetectionCompleted = true;
                        }
                    }
                    else if (instrumentBase is PhoenixIncompleteInstrument incompleteInstrument)
                    {
                        // Incomplete instruments carry no serial, so their side comes from the
                        // port they were found on, and their data holds only the raw detected
                        // instrument.
                        var targetSide = PortSideConverter.PortToStrictSide(incompleteInstrument.Port);
                        var instrumentData = new InstrumentData
                        {
                            HalDetectedInstrument = instrumentBase,
                        };
                        upgradeTx.Session.Instruments.Assign(targetSide, instrumentData);

                        // For incomplete HIs we need to request package so we can show PP that we can upgrade to
                        postMediumTransactionCommitActions.Add(() => upgradeDataProvider.Value.GetUpdateInformation(upgradeSessionId, detectId, incompleteInstrument.UpgradeId.ToString(), incompleteInstrument.Port));
                        informAboutDetectionStatusChanged = false;
                    }
                    else
                    {
                        // Any other detected instrument type aborts the work, so neither
                        // transaction is committed.
                        throw new ArgumentException($"Unexpected detected instrument type: {instrumentBase.GetType()}");
                    }
                }

                return Task.CompletedTask;
            }, session =>
            {
                if (informAboutDetectionStatusChanged)
                {
                    DetectionController.DetectionStatusChanged(session, uiCallbacks.Value, hiConnectionManager.Value);
                }
            }, session =>
            {
                // Runs the deferred requests in the order the instruments were visited.
                foreach (var action in postMediumTransactionCommitActions)
                {
                    action.Invoke();
                }
            });
        }

        /// <summary>
        /// Shared setup for both start paths. Order matters: the session is created first so the
        /// transfer step can write to it, the medium connection is moved from the fitting session
        /// to the upgrade session, and only then can it be found under the upgrade session id. The
        /// caller's work runs inside both write transactions; the upgrade transaction commits
        /// first, then afterUpgradeSessionCommitted runs, then the medium transaction commits and
        /// afterMediumSessionCommitted runs. An exception from the work skips both commits and
        /// disposes both transactions.
        /// </summary>
        private async Task StartUpgradeSessionCore(string fittingSessionId, string upgradeSessionId, string detectId, UpgradeScope scope, bool isMediumHighSpeed,
            UpdateMode preferredUpdateMode, bool shouldHandleConnectionLost, bool allowDevelopmentPackages,
            Func<SessionData, IMediumConnectionSessionTransaction, IHiUpgradeSessionTransaction, Task> startUpgradeSessionWork, Action<HiUpgradeSession> afterUpgradeSessionCommitted,
            Action<MediumConnectionSession> afterMediumSessionCommitted)
        {

            // Passing null serials clears any serials from an earlier start; the work delegate
            // fills them again per side.
            CreateSession(upgradeSessionId, detectId, serials: null, scope);
            TransferMediumAndOtherDataToUpgradeSession(fittingSessionId, upgradeSessionId, isMediumHighSpeed);
            // Pending register requests for this session are retried on their own queue context
            // before detection data is rebuilt.
            RetryRegisterUpdates(upgradeSessionId);
            // The lookup is by the upgrade session id, which only succeeds if the transfer above
            // moved the connection; otherwise the method ends with a warning, the session created
            // above stays in storage and no callback runs.
            if (!mediumConnectionStorage.Value.TryFindMediumConnectionForWrite(upgradeSessionId, out var mediumTx))
            {
                mediumTx?.Dispose();
                this.Log().Warn("No medium connection found for " + upgradeSessionId);
                return;
            }

            using (mediumTx)
            {
                // A medium session with no detected instruments list is treated as an error rather
                // than as zero instruments.
                if (mediumTx.Session.DetectedInstruments == null)
                {
                    throw new InvalidOperationException("DetectedInstruments is null");
                }

                // when there is no medium session transferred no HI information has been gathered, no need for further mumbo-jumbo
                if (!hiUpgradeSessionStorage.Value.TryGetHiUpgradeSessionForWrite(upgradeSessionId, out var upgradeTx))
                {
                    throw new InvalidOperationException($"Unable to {nameof(hiUpgradeSessionStorage.Value.TryGetOrCreateHiUpgradeSessionForWrite)} for '{upgradeSessionId}'");
                }
                using (upgradeTx)
                {
                    var fittingSession = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                    // this can't happen
                    if (fittingSession == null)
                    {
                        throw new InvalidOperationException($"Unable to {nameof(sessionStorage.Value.GetSessionForRead)} for '{fittingSessionId}'");
                    }

                    // Per-side collections are replaced with empty ones so data from an earlier
                    // start cannot mix with this one.
                    upgradeTx.Session.Instruments = new Sideable<InstrumentData>();
                    upgradeTx.Session.Serials = new Sideable<string>();
                    upgradeTx.Session.CoreDumpReadingStatuses = new Sideable<CoreDumpReadingStatus>();

                    upgradeTx.Session.CoreDumpReadingEnabledInPreferences = fittingSession.HcpPreferences.InstrumentErrorLoggingEnabled;
                    // Detection is recorded as completed and not failed, because the instruments
                    // come from the medium's existing detection instead of a new one.
                    upgradeTx.Session.HasHalDetectionCompleted = true;
                    upgradeTx.Session.HasHalDetectionFailed = false;
                    upgradeTx.Session.PreferredUpdateMode = preferredUpdateMode;
                    upgradeTx.Session.ShouldHandleConnectionLostStatus = shouldHandleConnectionLost;
                    upgradeTx.Session.AllowDevelopmentPackages = allowDevelopmentPackages;
                    upgradeTx.Session.SideExcludedFromUpgrade = new Sideable<bool>();
                    await startUpgradeSessionWork(fittingSession, mediumTx, upgradeTx).ConfigureAwait(false);
                    upgradeTx.Commit();

                    //here we inform us about that we've committed upgrade session with detected instruments and doing stuff with that (not inform about detection, since we don't know which version we can update to
                    afterUpgradeSessionCommitted(upgradeTx.Session);
                }
                // here we inform us about that we've committed medium session with detected instruments and doing stuff with that (e.g. update medium connection since we have that id
                mediumTx.Commit();

                afterMediumSessionCommitted(mediumTx.Session);
            }
        }

        /// <inheritdoc />
        public async Task Upgrade(IQueueExclusivityContext upgradeSessionContext, string detectId, IReadOnlyCollection<StrictSide> sidesToUpdate, UpgradeFlowDecisionMaker upgradeFlowDecisionMaker)
        {
            // The queue context string is used as the upgrade session id.
            var upgradeSessionId = upgradeSessionContext.Context;
            // Rejects an empty side list, a null decision maker, a missing session, a detect id
            // different from the stored one, an upgrade already started, or a session without a
            // medium session id.
            AssertCanUpgrade(upgradeSessionId, detectId, sidesToUpdate, upgradeFlowDecisionMaker);

            HiUpgradeSession hiUpgradeSession;
            Action upgradeWork;
            using (var hiUpgradeSessionTransaction = hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForWrite(upgradeSessionId))
            {
                hiUpgradeSession = hiUpgradeSessionTransaction.Session;
                // Clearing the original connection state marks that an upgrade was attempted;
                // TransferMediumConnection uses a null value to decide whether to disconnect after
                // failures and whether to report the original state back.
                hiUpgradeSession.OriginalConnectionState = null; // Is already validated. Prepare for storing

                // Puts the medium's connection states into a consistent shape before the upgrade
                // starts; this uses a separate medium transaction.
                await EnsureValidConnectionState(hiUpgradeSession.MediumSessionId).ConfigureAwait(false);

                // Either every instrument supports wireless upgrade or none does; mixed sessions
                // are rejected. The wireless path prepares ids and price point backups now and
                // defers the executor; the other path backs up the bonding list and has no further
                // work.
                if (hiUpgradeSession.Instruments.All(x => x.DetectedInstrument.SupportsWirelessUpgrade))
                {
                    SetUpdateUid(hiUpgradeSession, sidesToUpdate);
                    BackupPricePoints(hiUpgradeSession, sidesToUpdate);
                    // Deferred so the executor starts only after this write transaction is
                    // committed and disposed, and the new update ids and price point backups are
                    // already stored.
                    upgradeWork = () => upgradeExecutor.Value.RunUpgrade(hiUpgradeSession, detectId, sidesToUpdate);
                }
                else if (hiUpgradeSession.Instruments.All(x => !x.DetectedInstrument.SupportsWirelessUpgrade))
                {
                    await bondingListBackupManager.Value.BackupBondingList(hiUpgradeSessionTransaction, sidesToUpdate, upgradeFlowDecisionMaker, upgradeDataProvider.Value)
                        .ConfigureAwait(false);
                    upgradeWork = () => { };
                }
                else
                {
                    throw new InvalidOperationException("Unable to upgrade instruments where one SupportsWirelessUpgrade=true and other SupportsWirelessUpgrade=false");
                }

                // Commits the cleared connection state together with whatever the chosen branch
                // wrote.
                hiUpgradeSessionTransaction.Commit();
            }

            upgradeWork();
        }

        /// <inheritdoc />
        public void CloseUpgradeSession(string upgradeSessionId, string fittingSessionId, string detectId)
        {
            // Same checks as Upgrade, so closing is rejected during an upgrade and requires the
            // detect id of the latest detection.
            AssertCanCloseOrUpgradeAndGetSession(upgradeSessionId, detectId, nameof(CloseUpgradeSession));

            // Returning the connection to the fitting session and cleaning up are queued on the
            // upgrade session's queue and each is waited for, so the transfer finishes before
            // cleanup reads the medium session id.
            if (ShouldTransferMediumConnection(upgradeSessionId, fittingSessionId))
            {
                actionQueue.Value.QueueAsyncAction(upgradeSessionId, () => TransferMediumConnection(upgradeSessionId, fittingSessionId), nameof(CloseUpgradeSession)).Wait();
            }

            // Cleanup runs in every case and releases the medium only if the transfer did not
            // already clear the medium session id.
            actionQueue.Value.QueueAsyncAction(upgradeSessionId, () => CleanupUpgradeSession(upgradeSessionId), nameof(CloseUpgradeSession)).Wait();
        }

        /// <inheritdoc />
        public void RetryRegisterUpgrade(string queueContext, string upgradeSessionId)
        {
            // Both ids are required; this public entry point does not build the queue context
            // itself, unlike RetryRegisterUpdates.
            if (string.IsNullOrEmpty(queueContext))
            {
                throw new ArgumentException($"{nameof(queueContext)} is null or empty.");
            }

            if (string.IsNullOrEmpty(upgradeSessionId))
            {
                throw new ArgumentException($"{nameof(upgradeSessionId)} is null or empty.");
            }

            (registerRequestRetryManager.Value as IRegisterRequestRetryManager).RetryAllRequests(queueContext, upgradeSessionId);
        }

        /// <inheritdoc />
        public void PushDemoFlexPackageToSession(string upgradeSessionId, string internalInstrumentModel)
        {
            // Only price point change sessions are changed, but the transaction is committed in
            // every case.
            using (var upgradeTx = hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForWrite(upgradeSessionId))
            {
                var upgradeSession = upgradeTx.Session;
                if (upgradeSession.Scope == UpgradeScope.PricePointChange)
                {
                    upgradeSession.Instruments.AsEnumerable()
                        .ForEach(instrument =>
                        {

                            // The instrument model is converted to an identifier value whose
                            // integer form selects the cached package for each side and serial;
                            // sides without such a cached package keep their data.
                            queryHipcModel.Value.TryConvertHipcEntityToHiidProperty(internalInstrumentModel, out var hiidValue);

                            if (updatePackageCacheSupport.Value.TryGetCachedUpdatePackageForInternalInstrumentModel(upgradeSessionId,
                                    instrument.DetectedInstrument.Side, instrument.DetectedInstrument.Serial, Convert.ToInt32(hiidValue.Value), out var updatePackage))
                            {
                                UpdateInstrumentDataUsingZipArchive(instrument, updatePackage, upgradeTx.Session.Scope);
                            }
                        });
                }

                upgradeTx.Commit();
            }
        }


        private void RetryRegisterUpdates(string upgradeSessionId)
        {
            // Register retries use their own queue context built from a fixed prefix and the
            // session id, so they are queued apart from work queued under the plain upgrade
            // session id.
            string queueContext = "RR/" + upgradeSessionId;
            this.RetryRegisterUpgrade(queueContext, upgradeSessionId);
        }

        /// <summary>
        /// Hands the medium connection back from the upgrade session to the fitting session. After
        /// a failed upgrade the instruments are disconnected first; if no upgrade ran, the original
        /// connection state is reported back to the fitting side. Afterwards the upgrade session
        /// forgets the medium, so cleanup will not release it.
        /// </summary>
        private async Task TransferMediumConnection(string upgradeSessionId, string fittingSessionId)
        {
            using (var upgradeTx = hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForWrite(upgradeSessionId))
            {
                if (mediumConnectionStorage.Value.TryGetMediumConnectionForWrite(upgradeTx.Session.MediumSessionId, out var mediumTx))
                {
                    using (mediumTx)
                    {
                        // Bail out if session that was supposed to be released is now owned by a new upgrade session
                        if (mediumTx.Session.FittingSessionId != upgradeSessionId)
                        {
                            this.Log()
                                .Warn(
                                    $"Tried to transfer medium connection {mediumTx.Session.MediumConnectionId} from session {upgradeSessionId} to {fittingSessionId}, but it' currently attached to session {mediumTx.Session.FittingSessionId}");
                            return;
                        }

                        // A null original state means Upgrade ran; if any side finished without
                        // success, the medium is left with no connected instruments. Example: Left
                        // completed and succeeded, Right completed and failed, so the check is
                        // false and both sides are disconnected.
                        if (upgradeTx.Session.OriginalConnectionState == null && !AreAllUpdatedInstrumentsCBUSuccessful(upgradeTx.Session))
                        {
                            // Ensure medium session does not keep instruments connected after failed upgrade
                            this.Log().Debug("Transferring medium connection after a failed upgrade. Disconnecting instruments...");
                            await connectEngine.Value.DisconnectInstruments(mediumTx.Session).ConfigureAwait(false);
                            // Each side's state is also set to disconnected, with no persistence
                            // and no port, inside the same transaction, so the committed medium
                            // session reflects the disconnect.
                            foreach (var state in mediumTx.Session.ConnectionState.AsEnumerable())
                            {
                                // Equivalent of logic in IConnectEngine.UpdateStateAfter which does a more proper closure of connection
                                // Making accommodations for limited access to member functions
                                state.ConnectionStatus = InstrumentConnectionStatus.Disconnected;
                                state.PersistenceStatus = InstrumentPersistenceStatus.None;
                                state.CommunicationPort = null;
                            }
                        }

                        this.Log().Debug($"Transferring medium connection {mediumTx.Session.MediumConnectionId} from session {upgradeSessionId} to {fittingSessionId}");
                        mediumTx.Session.FittingSessionId = fittingSessionId;
                        mediumTx.Commit();

                        // Only when no upgrade was attempted is the pre-upgrade connection state
                        // reported, with lost connections turned into disconnected first when the
                        // session was handling a lost connection.
                        if (upgradeTx.Session.OriginalConnectionState != null)
                        {
                            UpdateConnectionLostInSessionAfterWrite(upgradeTx);

                            // Send connection status change notification to the fittings layer.
                            connectCallbacks.Value.RaiseConnectionStatusChanged(new MediumConnectionSession
                            {
                                FittingSessionId = fittingSessionId,
                                ConnectionState = upgradeTx.Session.OriginalConnectionState,
                            });
                        }
                    }
                }
                else
                {
                    this.Log().Warn($"Tried to transfer medium connection from session {upgradeSessionId} to {fittingSessionId}, but there is no medium connection in the source session");
                }

                // Runs whether or not a medium connection was found, so a missing medium is also
                // cleared from the upgrade session.
                this.Log().Debug($"Clearing connection state and medium session id...");
                upgradeTx.Session.OriginalConnectionState = null;
                upgradeTx.Session.MediumSessionId = null;
                upgradeTx.Commit();
            }
        }

        /// <summary>
        /// Applies a package's version data to the instrument data. Packages with a final image
        /// version use the first update form and cannot be used for price point changes; packages
        /// with a primary app version use the second form, which also receives the scope. A package
        /// with both versions runs both updates, and one with neither leaves the data unchanged.
        /// </summary>
        private void UpdateInstrumentDataUsingZipArchive(InstrumentData instrumentData, FirmwareUpdatePackage firmwareUpdatePackage, Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade.UpgradeScope scope)
        {
            // Only complete instruments have the data these updates need; anything else is
            // rejected before the package is read.
            if (instrumentData.HalDetectedInstrument is not PhoenixCompleteInstrument)
            {
                throw new ArgumentException($"{nameof(instrumentData.HalDetectedInstrument)} is not {nameof(PhoenixCompleteInstrument)}");
            }

            if (firmwareUpdatePackage.UpdatePackageIdentificationData.FinalImageVersion != null)
            {
                if (scope == UpgradeScope.PricePointChange)
                {
                    throw new InvalidOperationException("Price Point Change is not supported for pre GEN 5 HIs");
                }

                firmwareUpgradeDataSupport.Value.UpdateInstrumentDataFromUpdatePackageV1(instrumentData,
                    firmwareUpdatePackage);
            }

            if (firmwareUpdatePackage.UpdatePackageIdentificationData.PrimaryAppVersion != null)
            {
                firmwareUpgradeDataSupport.Value.UpdateInstrumentDataFromUpdatePackageV2(instrumentData,
                    firmwareUpdatePackage, scope);
            }
        }
        
        /// <summary>
        /// Gets or creates the session and sets only the detect id, serials and scope, leaving
        /// other stored fields as they were.
        /// </summary>
        private void CreateSession(string upgradeSessionId, string detectId, Sideable<string> serials, UpgradeScope scope)
        {
            if (!hiUpgradeSessionStorage.Value.TryGetOrCreateHiUpgradeSessionForWrite(upgradeSessionId, out var upgradeTx))
            {
                throw new InvalidOperationException($"Unable to {nameof(hiUpgradeSessionStorage.Value.TryGetOrCreateHiUpgradeSessionForWrite)} for '{upgradeSessionId}' - intention is to create.");
            }
            using (upgradeTx)
            {
                upgradeTx.Session.DetectId = detectId;
                upgradeTx.Session.Serials = serials;
                upgradeTx.Session.Scope = scope;

                upgradeTx.Commit();
            }
        }

        /// <summary>
        /// Requires an existing session and replaces it with a new object holding only the given
        /// values, so every field not passed in is reset to its default.
        /// </summary>
        private void RecreateSession(string upgradeSessionId, string detectId, string mediumSessionId,
            UpgradeCommunicationMedium medium, Sideable<string> serials, bool isForcedUpgrade,
            bool instrumentErrorLoggingEnabled, Sideable<CoreDumpReadingStatus> coreDumpReadingStatuses,
            UpdateMode preferredUpdateMode, bool allowDevelopmentPackages, UpgradeScope scope,
            Sideable<UpdatePackageData> updatePackages, Sideable<UpdatePackageDataDict> updatePackagesForIIM)
        {
            if (!hiUpgradeSessionStorage.Value.TryGetHiUpgradeSessionForWrite(upgradeSessionId, out var upgradeTx))
            {
                throw new InvalidOperationException($"Unable to {nameof(hiUpgradeSessionStorage.Value.TryGetHiUpgradeSessionForWrite)} for '{upgradeSessionId}'.");
            }

            using (upgradeTx)
            {
                upgradeTx.Session = new HiUpgradeSession
                {
                    HiUpgradeSessionId = upgradeSessionId,
                    DetectId = detectId,
                    MediumSessionId = mediumSessionId,
                    Medium = medium,
                    Serials = serials,
                    IsForcedUpgrade = isForcedUpgrade,
                    CoreDumpReadingEnabledInPreferences = instrumentErrorLoggingEnabled,
                    CoreDumpReadingStatuses = coreDumpReadingStatuses,
                    PreferredUpdateMode = preferredUpdateMode,
                    AllowDevelopmentPackages = allowDevelopmentPackages,
                    Scope = scope,
                    UpdatePackages = updatePackages,
                    UpdatePackagesForIIM = updatePackagesForIIM
                };
                upgradeTx.Commit();
            }
        }

        /// <summary>
        /// Releases the upgrade medium and shrinks the stored session. A SameFirmware session with
        /// no package data is deleted completely; any other session is replaced by one that keeps
        /// only its id and package data. Deletion is deferred until the write transaction is
        /// committed and disposed, so the delete does not run inside the open transaction.
        /// </summary>
        private async Task CleanupUpgradeSession(string upgradeSessionId)
        {
            Action afterTransaction;
            using (var hiUpgradeSessionTransaction = hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForWrite(upgradeSessionId))
            {
                var session = hiUpgradeSessionTransaction.Session;

                // Packages of sides that upgraded successfully or had no update are dropped first,
                // so the emptiness check below sees only the remaining ones.
                this.RemoveUpdatePackageFromSession(session);

                // Skipped when TransferMediumConnection already cleared the medium session id, so
                // a connection handed back is not released here.
                if (!string.IsNullOrWhiteSpace(session.MediumSessionId))
                {
                    await ReleaseUpgradeMediumConnection(session.MediumSessionId).ConfigureAwait(false);
                }

                // remove whole upgrade session if nothing was updated/downloaded
                if ((hiUpgradeSessionTransaction.Session.Scope == UpgradeScope.SameFirmware) && (session.UpdatePackages == null || !session.UpdatePackages.Any()))
                {
                    afterTransaction = () =>
                    {
                        this.Log().Debug("Deleting upgrade session, because there are no update packages...");

                        if (!hiUpgradeSessionStorage.Value.TryDeleteHiUpgradeSession(upgradeSessionId))
                        {
                            // A failed delete is raised after the transaction is committed, so the
                            // shrunken state is already stored when the exception leaves.
                            throw new InvalidOperationException($"Unable to {nameof(hiUpgradeSessionStorage.Value.TryDeleteHiUpgradeSession)} for '{upgradeSessionId}'.");
                        }
                    };
                }
                else
                {
                    this.Log().Debug("Cleaning up upgrade session with persistence of id and update packages...");

                    hiUpgradeSessionTransaction.Session = new HiUpgradeSession
                    {
                        HiUpgradeSessionId = session.HiUpgradeSessionId,
                        UpdatePackages = session.UpdatePackages,
                        UpdatePackagesForIIM = session.UpdatePackagesForIIM
                    };

                    afterTransaction = () => { };
                }

                hiUpgradeSessionTransaction.Commit();
            }

            afterTransaction();
        }

        /// <summary>
        /// Clears the package of each side that either upgraded successfully or had no update
        /// available; sides without instrument data and sides with a pending or failed upgrade keep
        /// their package. Example: Left succeeded and Right has an update but failed, so only Left
        /// is cleared.
        /// </summary>
        private void RemoveUpdatePackageFromSession(HiUpgradeSession upgradeSessionForWrite)
        {
            if (upgradeSessionForWrite.UpdatePackages == null)
            {
                this.Log().Debug("No need to remove UpdatePackageData - there are no packages.");
                return;
            }

            foreach (StrictSide side in upgradeSessionForWrite.UpdatePackages.StrictSides())
            {
                InstrumentData instrument = upgradeSessionForWrite.Instruments.Value(side);
                if (instrument == null)
                {
                    continue;
                }

                bool instrumentUpgrade = instrument.IsUpgradeSuccess || !instrument.DetectedInstrument.UpdateAvailable;
                if (!instrumentUpgrade)
                {
                    continue;
                }

                upgradeSessionForWrite.UpdatePackages.Assign(side, null);
                this.Log().Debug($"UpdatePackageData for {side} side has been removed.");
            }
        }

        private void AssertCanUpgrade(string upgradeSessionId, string detectId, IReadOnlyCollection<StrictSide> sidesToUpdate, UpgradeFlowDecisionMaker upgradeFlowDecisionMaker)
        {
            // A null or empty side list is treated as nothing to upgrade and rejected before the
            // session is read.
            if (sidesToUpdate == null || sidesToUpdate.Count <= 0)
            {
                throw new ArgumentException($"{nameof(sidesToUpdate)} is empty. Nothing to update.");
            }

            if (upgradeFlowDecisionMaker == null)
            {
                throw new ArgumentException($"{nameof(upgradeFlowDecisionMaker)} is null.");
            }

            AssertCanCloseOrUpgradeAndGetSession(upgradeSessionId, detectId, nameof(Upgrade));
        }

        /// <summary>
        /// Reads the session after validating ids; a missing session is allowed here because
        /// detection may be the first call for an upgrade session.
        /// </summary>
        private void AssertCanDetect(string upgradeSessionId, string detectId)
        {
            var upgradeSession = AssertIdsParametersAndGetSession(upgradeSessionId, detectId);
            if (IsUpgrading(upgradeSession))
            {
                throw new InvalidOperationException($"Can't {nameof(DetectInUpgradeSession)} when update is in progress.");
            }

            if (upgradeSession?.DetectId == detectId)
            {
                throw new InvalidOperationException($"New detection is the same as previous one.");
            }
        }
        /// <summary>
        /// Checks run in order: session exists, detect id matches, no upgrade started, medium
        /// session id present. A missing session and a missing medium session id both report that
        /// detection was not called.
        /// </summary>
        private void AssertCanCloseOrUpgradeAndGetSession(string upgradeSessionId, string detectId, string actionName)
        {
            var upgradeSession = AssertIdsParametersAndGetSession(upgradeSessionId, detectId);

            if (upgradeSession == null)
            {
                throw new InvalidOperationException($"{nameof(DetectInUpgradeSession)} was not called.");
            }

            if (upgradeSession.DetectId != detectId)
            {
                throw new InvalidOperationException($"Detection ID mismatch. Current: {upgradeSession.DetectId}, Expected: {detectId}.");
            }

            if (IsUpgrading(upgradeSession))
            {
                throw new InvalidOperationException($"Can't perform {actionName} when update is in progress.");
            }

            if (upgradeSession.MediumSessionId == null)
            {
                throw new InvalidOperationException($"{nameof(DetectInUpgradeSession)} was not called.");
            }
        }

        /// <summary>
        /// Validates both ids and returns the stored session for read, which may be null.
        /// </summary>
        private HiUpgradeSession AssertIdsParametersAndGetSession(string upgradeSessionId, string detectId)
        {
            if (string.IsNullOrEmpty(upgradeSessionId))
            {
                throw new ArgumentException($"{nameof(upgradeSessionId)} is null or empty.");
            }

            if (string.IsNullOrEmpty(detectId))
            {
                throw new ArgumentException($"{nameof(detectId)} is null or empty.");
            }

            var upgradeSession = hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForRead(upgradeSessionId);
            return upgradeSession;
        }

        /// <summary>
        /// True when either side's instrument data has its upgrade started; a null session, null
        /// instruments or null side data count as not started.
        /// </summary>
        private static bool IsUpgrading(HiUpgradeSession session) => session?.Instruments?.Left?.IsUpgradeStarted == true || session?.Instruments?.Right?.IsUpgradeStarted == true;

        /// <summary>
        /// Tells whether exactly one side finished its upgrade in a two-sided session where not
        /// every side had an update available. A one-sided session, or one where all sides had
        /// updates, gives false. Example: Left has an update and completed, Right has none, so the
        /// count of completed sides is 1 and the result is true.
        /// </summary>
        private static bool IsOnlyOneSideUpdatePerformed(Sideable<InstrumentData> instruments)
        {
            if (instruments.HasOne())
            {
                return false;
            }

            if (instruments.All(x => x.DetectedInstrument.UpdateAvailable))
            {
                return false;
            }

            return instruments.AsEnumerable().Count(x => x.IsUpgradeCompleted) == 1;
        }

        private SessionData GetFittingSessionForRead(string fittingSessionId)
        {
            return sessionStorage.Value.GetSessionForRead(fittingSessionId);
        }

        /// <summary>
        /// Removes client from medium connection and disconnects instruments
        /// <para>Medium connection session entry is updated with <see cref="IConnectEngine.DisconnectInstruments{T}"/></para>
        /// </summary>
        /// <param name="upgradeMediumConnectionId">Id of the medium connection session</param>
        /// <returns>Async task</returns>
        private Task ReleaseUpgradeMediumConnection(string upgradeMediumConnectionId)
        {
            if (string.IsNullOrEmpty(upgradeMediumConnectionId))
            {
                throw new ArgumentException($"{nameof(upgradeMediumConnectionId)} is null or empty.");
            }

            if (!mediumConnectionStorage.Value.TryGetMediumConnectionForWrite(upgradeMediumConnectionId, out var mcTx))
            {
                this.Log().Debug("Couldn't get medium connection for write...");
                mcTx?.Dispose();
                return Task.CompletedTask;
            }

            this.Log().Debug("Releasing medium connection...");
            return ReleaseMediumConnection(mcTx);
        }

        /// <summary>
        /// Takes ownership of the transaction and disposes it. Instruments are disconnected only
        /// when some connection state is present, then the medium is released and the change
        /// committed; the storage entry is deleted after the transaction is disposed, using the id
        /// kept on the transaction.
        /// </summary>
        private async Task ReleaseMediumConnection(IMediumConnectionSessionTransaction mcTx)
        {
            using (mcTx)
            {
                if (mcTx.Session.ConnectionState.Any())
                {
                    this.connectEngine.Value.RaiseDisconnectingStartedIfNeeded(mcTx.Session);

                    this.Log().Debug("Disconnecting instruments...");
                    await connectEngine.Value.DisconnectInstruments(mcTx.Session).ConfigureAwait(false);
                }

                this.Log().Debug("Disconnecting medium...");
                await connectEngine.Value.ReleaseMedium(mcTx.Session).ConfigureAwait(false);
                mcTx.Commit();
            }

            this.Log().Debug("Deleting medium connection...");
            this.mediumConnectionStorage.Value.TryDeleteMediumConnection(mcTx.MediumConnectionSessionId);
        }

        // This is needed due to a number of bugs in our software.
        // Sometimes one hearing instrument is correctly disconnected, and the other is not,
        // since these exceptions are considered individually causing the upgrade failure.
        // This further supports Hibaby 2 upgrade, where the other instrument is not even able to be detected over HiLink
        // It also creates a weird solution, allowing you to see one HI correctly disconnected, and one reporte immeditaly for the upgrade, without the connection state report.
        private async Task EnsureValidConnectionState(string mediumSessionId)
        {
            // A missing medium session only logs a warning; the upgrade still proceeds.
            if (!mediumConnectionStorage.Value.TryGetMediumConnectionForWrite(mediumSessionId, out var mcTx))
            {
                this.Log().Warn($"Could not get medium connection session with id: {mediumSessionId}");
                return;
            }

            using (mcTx)
            {
                this.Log().Debug($"Validating {nameof(mcTx.Session.ConnectionState)} before upgrade.");
                Sideable<InstrumentConnectionState> sideables = mcTx.Session.ConnectionState;
                // No state on either side is valid as is, and the transaction is disposed without
                // a commit.
                if (!sideables.Any())
                {
                    this.Log().Debug($"Both sides of {nameof(mcTx.Session.ConnectionState)} are null - valid.");
                    return;
                }

                // Valid when every side is missing, connected or disconnected. Example: Left
                // Connected and Right ConnectionLost fails this check, so both instruments are
                // disconnected and the result committed.
                if (sideables.All(state => state == null
                || state.ConnectionStatus == InstrumentConnectionStatus.Connected
                || state.ConnectionStatus == InstrumentConnectionStatus.Disconnected))
                {
                    this.Log().Debug($"ConnectionStatus valid. {CurrentConnectionStatus(sideables)}");

                    // both serials are null or connected or both disconnected - valid
                    return;
                }

                this.Log().Debug($"Disconnecting instruments to make ConnectionState valid. Current - {CurrentConnectionStatus(sideables)}");
                await connectEngine.Value.DisconnectInstruments(mcTx.Session).ConfigureAwait(false);
                mcTx.Commit();
            }
        }

        /// <summary>
        /// Moves the fitting session's medium connection to the upgrade session on the fitting
        /// session's queue and waits for it. The upgrade session keeps the original connection
        /// string, medium session id, a copy of the per-side connection states and the medium type
        /// derived from the string. The upgrade transaction commits before the medium transaction,
        /// and the fitting side is notified afterwards. If the medium is missing or owned by
        /// another session, nothing is transferred and StartUpgradeSessionCore will not find a
        /// medium under the upgrade session id.
        /// </summary>
        private void TransferMediumAndOtherDataToUpgradeSession(string fittingSessionId, string upgradeSessionId, bool isMediumHighSpeed)
        {
            actionQueue.Value.QueueAction(fittingSessionId, () =>
            {
                if (mediumConnectionStorage.Value.TryFindMediumConnectionForWrite(fittingSessionId, out var mediumTransaction))
                {
                    using (mediumTransaction)
                    {
                        // Bail out if session that was supposed to be released is now owned by a new upgrade session
                        if (mediumTransaction.Session.FittingSessionId != fittingSessionId)
                        {
                            this.Log().Warn($"Tried to transfer medium connection {mediumTransaction.Session.MediumConnectionId} from session {fittingSessionId} to {upgradeSessionId}, but it' currently attached to session {mediumTransaction.Session.FittingSessionId}");
                            return;
                        }

                        this.Log().Debug($"Transferring medium connection {mediumTransaction.Session.MediumConnectionId} from session {fittingSessionId} to {upgradeSessionId}");

                        // Make ready for update manager to take control of connection
                        mediumTransaction.Session.FittingSessionId = upgradeSessionId;

                        using (var upgradeTransaction = hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForWrite(upgradeSessionId))
                        {
                            upgradeTransaction.Session.OriginalMediumConnectionString = mediumTransaction.Session.MediumConnectionString;
                            upgradeTransaction.Session.MediumSessionId = mediumTransaction.MediumConnectionSessionId;
                            // A new Sideable is built for the original state so the upgrade
                            // session holds its own per-side container, separate from the medium
                            // session's.
                            upgradeTransaction.Session.OriginalConnectionState = new Sideable<InstrumentConnectionState>
                            {
                                Left = mediumTransaction.Session.ConnectionState.Left,
                                Right = mediumTransaction.Session.ConnectionState.Right
                            };
                            upgradeTransaction.Session.Medium = GetMediumFromConnectionString(mediumTransaction.Session.MediumConnectionString, isMediumHighSpeed);
                            upgradeTransaction.Commit();
                        }

                        mediumTransaction.Commit();

                        // ConnectionStatus is changed during TransferMediumConnection in upgrade session
                        // send notification to fittings about connection status change
                        connectEngine.Value.RaiseConnectionStatusChangedToDisconnectedIfNeeded(
                            GetFittingSessionForRead(fittingSessionId));
                    }
                }
                else
                {
                    this.Log().Warn($"Tried to transfer medium connection from session {fittingSessionId} to {upgradeSessionId}, but there is no medium connection in the source session");
                }
            }, nameof(TransferMediumAndOtherDataToUpgradeSession)).Wait();
        }

        /// <summary>
        /// Parses the connection string as semicolon-separated key=value pairs: keys are trimmed
        /// and upper-cased, values trimmed, and pairs without exactly one '=' are dropped. Example:
        /// "NAME=serial2; PORT=3" becomes NAME to serial2 and PORT to 3, giving Serial2. A missing
        /// NAME key or a repeated key throws from the dictionary.
        /// </summary>
        private UpgradeCommunicationMedium GetMediumFromConnectionString(string? connectionString, bool isMediumHighSpeed)
        {
            var connectionStringParts = connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                        .Select(p => p.Split('='))
                                                        .Where(p => p.Length == 2)
                                                        .ToDictionary(p => p[0].Trim().ToUpperInvariant(), p => p[1].Trim());

            var name = connectionStringParts["NAME"];
            // Only this name uses an EDITION entry; a missing edition falls back to the high speed
            // flag. Edition values are compared case-sensitively, unlike the name.
            if (name.ToLower() == "hipro")
            {
                if (!connectionStringParts.ContainsKey("EDITION"))
                {
                    // HiPro 2 detection will not have this property and it need to be IsMediumHighSpeed set to correct value
                    return isMediumHighSpeed ? UpgradeCommunicationMedium.Hipro2 : UpgradeCommunicationMedium.Hipro;
                }
                switch (connectionStringParts["EDITION"])
                {
                    case "ComPort":
                        return UpgradeCommunicationMedium.Hipro;
                    case "USB":
                        return UpgradeCommunicationMedium.HiproUsb;
                    case "HighSpeedUSB":
                        return UpgradeCommunicationMedium.Hipro2;
                }

                throw new ArgumentOutOfRangeException($"Unknown Hipro edition: {connectionStringParts["EDITION"]}"); // should never happen
            }

            // Names are compared in lower case, and several names map to the same medium type; the
            // last group of wireless names all map to NoahLinkWireless.
            switch (name.ToLower())
            {
                case "expresslink":
                    return UpgradeCommunicationMedium.ExpressLink;
                case "noahlinkwireless":
                    return UpgradeCommunicationMedium.NoahLinkWireless;
                case "telririaprogrammer":
                    return UpgradeCommunicationMedium.TelririaProgrammer;
                case "noahlinkwirelessemulator":
                    return UpgradeCommunicationMedium.NoahLinkWirelessEmulator;
                case "hipro2emulator":
                    return UpgradeCommunicationMedium.Hipro2Emulator;
                case "serial":
                    return UpgradeCommunicationMedium.HiproUsb;
                case "serial2":
                    return UpgradeCommunicationMedium.Serial2;
                // The detect manager's Bluetooth media (211 MediumHelper's wireless-only names).
                case "pairingmodeble":
                case "reconnectmultipleble":
                case "remoteassistanceble":
                    return UpgradeCommunicationMedium.NoahLinkWireless;
            }

            throw new ArgumentOutOfRangeException($"Unknown medium name: {name}"); // should never happen
        }

        /// <summary>
        /// Should we transfer to keep connection, just like we did before 2.8 - if the medium settings haven't changed and the upgrade hasn't been completed (failed upgrade)
        /// </summary>
        private bool ShouldTransferMediumConnection(string upgradeSessionId, string fittingSessionId)
        {
            // The connection is handed back only when the medium string is unchanged (ignoring
            // case), no price point upgrade was attempted, the session is not forced and not just
            // one side was updated. Then the selected and upgraded side counts must match, or two
            // sides were selected, one was prepared and the other was excluded as simulated.
            // Example: Left and Right selected, only Right prepared, Left excluded, so the result
            // is true.
            var upgradeSession = this.hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForRead(upgradeSessionId);
            var mediumConnectionSession = this.mediumConnectionStorage.Value.GetMediumConnectionForRead(upgradeSession.MediumSessionId);
            var fittingSession = sessionStorage.Value.GetSessionForRead(fittingSessionId);

            if (!(string.Equals(upgradeSession.OriginalMediumConnectionString, mediumConnectionSession.MediumConnectionString, StringComparison.OrdinalIgnoreCase)
                && !this.PricePointUpgradeAttempted(upgradeSession)
                && !upgradeSession.IsForcedUpgrade
                && !IsOnlyOneSideUpdatePerformed(upgradeSession.Instruments)))
            {
                return false;
            }

            var selectedSidesCount = fittingSession.InstrumentSelection.StrictSides().Count();
            var upgradeSidesCount = upgradeSession.Instruments.StrictSides().Count();
            if (selectedSidesCount == upgradeSidesCount)
            {
                return true;
            }

            return selectedSidesCount == 2 && upgradeSidesCount == 1
                && upgradeSession.SideExcludedFromUpgrade?.Value(upgradeSession.Instruments.StrictSides().Single().Flip()) == true;
        }

        /// <summary>
        /// True for price point change sessions where any side started, completed or succeeded an
        /// upgrade.
        /// </summary>
        private bool PricePointUpgradeAttempted(HiUpgradeSession upgradeSession) =>
            upgradeSession.Scope == UpgradeScope.PricePointChange && upgradeSession.Instruments.Any(x => x.IsUpgradeStarted || x.IsUpgradeCompleted || x.IsUpgradeSuccess);

        /// <summary>
        /// Gives each side to update a fresh GUID string on every Upgrade call, so repeated
        /// upgrades of the same side never reuse an id.
        /// </summary>
        private static void SetUpdateUid(HiUpgradeSession upgradeSessionForWrite, IEnumerable<StrictSide> sidesToUpdate)
        {
            foreach (var side in sidesToUpdate)
            {
                var instrumentData = upgradeSessionForWrite.Instruments.Value(side);

                instrumentData.IdentificationData.UpdateUid = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Only price point change sessions store the current product model of each side to update,
        /// creating the per-side container on first use; the cast requires each such side to hold a
        /// complete instrument.
        /// </summary>
        private static void BackupPricePoints(HiUpgradeSession upgradeSessionForWrite, IEnumerable<StrictSide> sidesToUpdate)
        {
            if (upgradeSessionForWrite.Scope != UpgradeScope.PricePointChange)
            {
                return;
            }

            foreach (var side in sidesToUpdate)
            {
                if (upgradeSessionForWrite.PreviousPricePoints == null)
                {
                    upgradeSessionForWrite.PreviousPricePoints = new Sideable<string>();
                }

                var previousPricePoint = ((PhoenixCompleteInstrument)upgradeSessionForWrite.Instruments.Value(side).HalDetectedInstrument).HipcConfiguration.ProductModel();
                upgradeSessionForWrite.PreviousPricePoints.Assign(side, previousPricePoint);
            }
        }
        private static void UpdateBatteryLevel(PhoenixCompleteInstrument instrument, int batteryLevel)
        {
            instrument.BatteryLevel = (uint)batteryLevel;
        }

        private static void UpdateBatteryCharging(PhoenixCompleteInstrument instrument, bool isCharging)
        {
            instrument.IsBatteryCharging = isCharging;
        }

        private static bool IsBinauralSessionWithIdenticalSerialNumberInstruments(SessionData fittingSession)
        {
            return fittingSession.InstrumentSelection.AsEnumerable().Count() == 2
                    && fittingSession.InstrumentSelection.Left.SerialNumber == fittingSession.InstrumentSelection.Right.SerialNumber;
        }

        /// <summary>
        /// Does nothing unless the session is handling a lost connection; otherwise every side in
        /// the original state with a lost connection is rewritten as disconnected before it is
        /// reported.
        /// </summary>
        internal static void UpdateConnectionLostInSessionAfterWrite(IHiUpgradeSessionTransaction upgradeTransaction)
        {
            if (!upgradeTransaction.Session.ShouldHandleConnectionLostStatus)
            {
                return;
            }

            // This is connection lost, otherwise `OriginalConnectionState`
            // handling would have exited earlier.
            foreach (var state in upgradeTransaction.Session.OriginalConnectionState.AsEnumerable().Where(x => x.ConnectionStatus == InstrumentConnectionStatus.ConnectionLost))
            {
                state.ConnectionStatus = InstrumentConnectionStatus.Disconnected;
            }
        }

        /// <summary>
        /// Checks only sides whose upgrade completed; sides that never completed are ignored. With
        /// no completed side the result is true, because All over an empty sequence is true.
        /// Example: Left completed and succeeded, Right not completed, so the result is true.
        /// </summary>
        internal static bool AreAllUpdatedInstrumentsCBUSuccessful(HiUpgradeSession upgradeSession)
        {
            return upgradeSession.Instruments.SidesWhere(x => x?.IsUpgradeCompleted == true).All(side => upgradeSession.Instruments.Value(side).IsUpgradeSuccess);
        }

        /// <summary>
        /// Formats both sides for logs; a missing side prints empty brackets, for example "Left:
        /// [Connected] Right: []".
        /// </summary>
        internal static string CurrentConnectionStatus(Sideable<InstrumentConnectionState> state) => $"Left: [{state.Left?.ConnectionStatus}] Right: [{state.Right?.ConnectionStatus}]";
    }
}
