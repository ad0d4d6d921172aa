/*
 * Drives the connection of hearing instruments in a fitting session through a sequence of public
 * steps. StartFlow checks the session and announces the flow. ResolveConflicts asks a decision
 * maker how to treat detected conflicts and marks the sides as connecting. FinalizeConnection
 * opens the HAL connection per side and folds device data, end-user settings, trial period,
 * battery, logging and backup data into the session. EndFlow clears temporary state and announces
 * the end. Each step finds its session and medium connection through the fitting session id in the
 * exclusivity context and commits its changes in write transactions; waits on the decision maker
 * or watcher run with the queue released, so the stores may change meanwhile.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using global::Phoenix.Serialize;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.ChipService;
    using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
    using Galmeria.Phoenix.BusinessLogic.DemoFlex;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Helpers.SmartSpeakerModuleReanalyzer;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.UsageLogging;
    using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
    using Galmeria.Phoenix.BusinessLogic.EventBroker;
    using Galmeria.Phoenix.BusinessLogic.Fitting;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine;
    using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
    using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
    using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
    using Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.HalDataTypes;
    using Syrora.AudiologyService;
    using Syrora.MpConfig;

    [Export(typeof(IConnectFlowExecutor), IsSingleton = true)]
    internal sealed partial class ConnectFlowExecutor : IConnectFlowExecutor, ILoggable
    {
        /// <summary>
        /// Variant value compared with the variant returned for FittingRationaleAssignment; when
        /// they match, OptionalUpdatesToApplicationState copies the rationale of the instrument's
        /// first program setup into the clinical patient.
        /// </summary>
        private const string RationalePerHI = "FSVM.FittingRationaleAssignment.RationalePerHI";
        /// <summary>
        /// Key passed to the variability model to pick the rationale assignment variant tested
        /// against RationalePerHI.
        /// </summary>
        private const string FittingRationaleAssignment = "FSVM.FittingRationaleAssignment";

        private readonly ICoreDumpLoggingReader coreDumpLoggingReader;
        private readonly IConnectSpecificUtilities connectSpecificUtilities;
        private readonly IFittingManagerFacade fittingManagerFacade;
        private readonly IBinauralPairing binauralPairing;
        private readonly ISessionStorage sessionStorage;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IHIConnectionManager hiConnectionManager;
        /// <summary>
        /// LegalizeSessionData calls this one when the selection does not hold both sides; a null
        /// validator there counts as "no data replaced".
        /// </summary>
        private readonly IValidateMonauralSettings validateMonauralSettings;
        private readonly IApplicationUsageLogging applicationUsageLogging;
        private readonly IActionQueueBlockingController actionQueue;
        /// <summary>
        /// Used by LegalizeSessionData when both sides are selected; if it is null,
        /// LegalizeSessionData returns an empty conflict list instead of throwing.
        /// </summary>
        private readonly IValidateBinauralSettings validateBinauralSettings;
        private readonly IEnumerable<Lazy<ISupportsNewConnectFlow>> wrappers;
        private readonly ICacheBroker cacheBroker;
        /// <summary>
        /// Each binaural conflict decision is matched with Single against CanHandle, so exactly one
        /// handler must claim every decision or HandleBinauralConflicts throws.
        /// </summary>
        private readonly IEnumerable<IBinauralConflictHandler> binauralConflictHandlers;
        /// <summary>
        /// Looked up per settings source with Single in PrepareSessionDataForConnection; a source
        /// that no handler or more than one handler claims throws.
        /// </summary>
        private readonly IEnumerable<ISettingsSelectionHandler> settingsSelectionHandlers;
        /// <summary>
        /// Lazy, so the watcher is only resolved when a flow start or end is first reported; both
        /// reports run through ExecuteOutOfQueueContext.
        /// </summary>
        private readonly Lazy<IConnectionFlowWatcher> connectionFlowCollector;
        private readonly IFittingManager fittingManager;
        private readonly Syrora.AudiologyService.TransformationEngine.ITransformationEngine transformationEngine;
        private readonly IProgramEngine programEngine;
        private readonly IUICallbacks uiCallbacks;
        private readonly IInSituAudiometryEngine inSituAudiometryEngine;
        private readonly AutoFitEngine.IAutoFitEngine autoFitEngine;
        private readonly IUtilityManager utilityManager;
        private readonly IUtilityManagerFacade utilityManagerFacade;
        private readonly ISelectionEngine selectionEngine;
        private readonly IIncompatibleProgramsHandler incompatibleProgramsHandler;
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryHipcModel queryHipcModel;
        private readonly ISettingsValidationEngine settingsValidationEngine;
        private readonly ISharedEndUserSettingsUtility sharedEndUserSettingsUtility;
        private readonly IDemoFlexService demoFlexService;
        private readonly ILastSerialNumbersUpdater lastSerialNumbersUpdater;
        private readonly INewDemoUserDetector newDemoUserDetector;
        private readonly ISpokenNotificationEngine spokenNotificationEngine;
        /// <summary>
        /// Delegate that builds the update callbacks for a spoken-notification package update from
        /// the medium connection id, the ports to update and the completion source that
        /// HandleSpokenNotificationsAsync then awaits.
        /// </summary>
        private readonly SpokenNotificationDduCallbacks.Factory spokenNotificationDduCallbacksFactory;
        private readonly IBatteryUtlServiceFacade batteryUtlServiceFacade;
        private readonly IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration;
        private readonly IPersonalizationEngine personalizationEngine;
        private readonly ISmartSpeakerModuleDetection smartSpeakerModuleDetection;
        /// <summary>
        /// Supplies the logger behind Logging and the MethodCallScope blocks opened around HAL
        /// work, keyed by medium connection id.
        /// </summary>
        private readonly ILoggingSupport<ConnectFlowExecutor> loggingSupport;
        private readonly ITelririaProgrammerManager telririaProgrammerManager;
        private readonly ISharedEndUserSettingsValidator sharedEndUserSettingsValidator;

        /// <summary>
        /// The class is exported as a singleton and every field is a readonly dependency, so
        /// per-session state lives in the session and medium connection stores, not in this object.
        /// Three dependencies are bound to the "ServiceWrapper" instance and the watcher to
        /// "StandardConnectFlowCollector".
        /// </summary>
        [ImportingConstructor]
        public ConnectFlowExecutor(
            ICoreDumpLoggingReader coreDumpLoggingReader,
            IConnectSpecificUtilities connectSpecificUtilities,
            IFittingManagerFacade fittingManagerFacade,
            IBinauralPairing binauralPairing,
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            [Instance("ServiceWrapper")]
            IHIConnectionManager hiConnectionManager,
            IActionQueueBlockingController actionQueue,
            IEnumerable<Lazy<ISupportsNewConnectFlow>> wrappers,
            ICacheBroker cacheBroker,
            IEnumerable<IBinauralConflictHandler> binauralConflictHandlers,
            [Instance("StandardConnectFlowCollector")]Lazy<IConnectionFlowWatcher> connectFlowWatcher,
            [Instance("ServiceWrapper")]
            IFittingManager fittingManager,
            Syrora.AudiologyService.TransformationEngine.ITransformationEngine transformationEngine,
            IProgramEngine programEngine,
            IUICallbacks uiCallbacks,
            IEnumerable<ISettingsSelectionHandler> settingsSelectionHandlers,
            IInSituAudiometryEngine inSituAudiometryEngine,
            AutoFitEngine.IAutoFitEngine autoFitEngine,
            [Instance("ServiceWrapper")]
            IUtilityManager utilityManager,
            IUtilityManagerFacade utilityManagerFacade,
            ISelectionEngine selectionEngine,
            IQueryVariabilityModel variabilityModel,
            IValidateBinauralSettings validateBinauralSettings,
            IValidateMonauralSettings validateMonauralSettings,
            IIncompatibleProgramsHandler incompatibleProgramsHandler,
            IApplicationUsageLogging applicationUsageLogging,
            IQueryHipcModel queryHipcModel,
            ISettingsValidationEngine settingsValidationEngine,
            ISharedEndUserSettingsUtility sharedEndUserSettingsUtility,
            IDemoFlexService demoFlexService,
            ILastSerialNumbersUpdater lastSerialNumbersUpdater,
            INewDemoUserDetector newDemoUserDetector,
            ISpokenNotificationEngine spokenNotificationEngine,
            SpokenNotificationDduCallbacks.Factory spokenNotificationDduCallbacksFactory,
            IBatteryUtlServiceFacade batteryUtlServiceFacade,
            ISmartSpeakerModuleDetection smartSpeakerModuleDetection,
            IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration,
            IPersonalizationEngine personalizationEngine,
            ITelririaProgrammerManager telririaProgrammerManager,
            ISharedEndUserSettingsValidator sharedEndUserSettingsValidator,
            ILoggingSupport<ConnectFlowExecutor> loggingSupport)
        {
            this.coreDumpLoggingReader = coreDumpLoggingReader;
            this.connectSpecificUtilities = connectSpecificUtilities;
            this.fittingManagerFacade = fittingManagerFacade;
            this.binauralPairing = binauralPairing;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.hiConnectionManager = hiConnectionManager;
            this.validateMonauralSettings = validateMonauralSettings;
            this.applicationUsageLogging = applicationUsageLogging;
            this.actionQueue = actionQueue;
            this.validateBinauralSettings = validateBinauralSettings;
            this.wrappers = wrappers;
            this.cacheBroker = cacheBroker;
            this.binauralConflictHandlers = binauralConflictHandlers;
            this.connectionFlowCollector = connectFlowWatcher;
            this.fittingManager = fittingManager;
            this.transformationEngine = transformationEngine;
            this.programEngine = programEngine;
            this.uiCallbacks = uiCallbacks;
            this.settingsSelectionHandlers = settingsSelectionHandlers;
            this.inSituAudiometryEngine = inSituAudiometryEngine;
            this.autoFitEngine = autoFitEngine;
            this.utilityManager = utilityManager;
            this.utilityManagerFacade = utilityManagerFacade;
            this.selectionEngine = selectionEngine;
            this.incompatibleProgramsHandler = incompatibleProgramsHandler;
            this.variabilityModel = variabilityModel;
            this.queryHipcModel = queryHipcModel;
            this.settingsValidationEngine = settingsValidationEngine;
            this.sharedEndUserSettingsUtility = sharedEndUserSettingsUtility;
            this.demoFlexService = demoFlexService;
            this.lastSerialNumbersUpdater = lastSerialNumbersUpdater;
            this.newDemoUserDetector = newDemoUserDetector;
            this.spokenNotificationEngine = spokenNotificationEngine;
            this.spokenNotificationDduCallbacksFactory = spokenNotificationDduCallbacksFactory;
            this.batteryUtlServiceFacade = batteryUtlServiceFacade;
            this.smartSpeakerModuleDetection = smartSpeakerModuleDetection;
            this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
            this.personalizationEngine = personalizationEngine;
            this.loggingSupport = loggingSupport;
            this.telririaProgrammerManager = telririaProgrammerManager;
            this.sharedEndUserSettingsValidator = sharedEndUserSettingsValidator;

            // ILoggable's Logging is the logger underlying the injected logging support, so this
            // class's log output and that support share one logger.
            this.Logging = loggingSupport.UnderlyingLogger;
        }

        public ILogging Logging { get; }

        /// <summary>
        /// Returns false after logging when the session, its instrument selection, a selection for
        /// any requested side, or the medium connection is missing; only a null context throws. On
        /// success it reports the flow start with connect info limited to the requested sides.
        /// </summary>
        public async Task<bool> StartFlow(IQueueExclusivityContext exclusivityContext, StrictSide[] sidesToConnect)
        {
            if (exclusivityContext == null)
            {
                throw new ArgumentNullException(nameof(exclusivityContext), "Exclusive context is null");
            }

            var sessionData = this.sessionStorage.GetSessionForRead(exclusivityContext.Context);

            if (sessionData?.InstrumentSelection == null)
            {
                this.Log().Error("No session or instrument selection selected in session with id " + exclusivityContext.Context);
                return false;
            }

            // ValuesForSides yields null for a requested side without a selection. Example:
            // sidesToConnect is [Left, Right] and only Left is selected, so Right's value is null
            // and the check fails.
            if (sessionData.InstrumentSelection.ValuesForSides(sidesToConnect).Any(s => s == null))
            {
                // Subtracting the selected sides from the requested ones names the missing sides;
                // in the example above this logs "Right".
                var missingSides = string.Join(",", sidesToConnect.Except(sessionData.InstrumentSelection.StrictSides()));
                this.Log().Error("Selection missing in session " + exclusivityContext.Context + " for sides " + missingSides);
                return false;
            }

            if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(exclusivityContext.Context, out var mediumConnectionSession))
            {
                this.Log().Error("Unable to find MediumConnection for fittingSessionId='" + exclusivityContext.Context + "'");
                return false;
            }

            var connectInfo = mediumConnectionSession.GetConnectInfo(sidesToConnect);
            // The watcher is notified with the queue exclusivity released and reacquired, so this
            // call returns only after the context is held again.
            await this.ExecuteOutOfQueueContext(exclusivityContext, () => this.connectionFlowCollector.Value.NotifyConnectionFlowStarted(exclusivityContext.Context, connectInfo)).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// Returns null when no side of the medium connection reports connect conflicts: then no
        /// decision is asked and nothing is written. Otherwise the decision maker chooses a
        /// settings source per side; on abort the requested sides are reset and only the decision
        /// is returned, else the settings selection handlers prepare the session and the sides are
        /// marked Connecting.
        /// </summary>
        public async Task<CombinedResult> ResolveConflicts(IQueueExclusivityContext exclusivityContext, IConnectFlowDecisionMaker decisionMaker, StrictSide[] sidesToConnect)
        {
            if (exclusivityContext == null)
            {
                throw new ArgumentNullException(nameof(exclusivityContext), "Exclusive context is null");
            }

            // Unlike StartFlow, a missing medium connection here is an exception, not a false
            // result.
            if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(exclusivityContext.Context, out var mediumConnection))
            {
                throw new InvalidOperationException("Unable to find MediumConnection for fittingSessionId='" + exclusivityContext.Context + "'");
            }

            if (this.AnySideHadConnectConflicts(mediumConnection))
            {
                // The decision maker runs with the queue released, so the connection read above
                // may be out of date when it returns; the abort path therefore opens a fresh write
                // transaction by id instead of relying on the read copy.
                var conflictDecisions = await this.ExecuteOutOfQueueContext(exclusivityContext, () => this.ResolveDetectionConflicts(mediumConnection, decisionMaker)).ConfigureAwait(false);
                if (Utils.IsAborted(conflictDecisions))
                {
                    this.Log().Debug("Aborted, resetting communication status");

                    // Unknown status in UpdateSidesState also clears each side's
                    // CommunicationPort, so aborted sides lose their port assignment.
                    if (this.mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnection.MediumConnectionId, out var mcTx))
                    {
                        using (mcTx)
                        {
                            UpdateSidesState(
                                mcTx.Session.ConnectionState,
                                sidesToConnect,
                                InstrumentConnectionStatus.Unknown,
                                InstrumentPersistenceStatus.OverwriteWarning,
                                FlushStatus.Unknown);
                            mcTx.Commit();
                            this.uiCallbacks.RaiseConnectionStatus(mcTx.Session);
                        }
                    }
                    else
                    {
                        // Without a write transaction the UI still gets a status event, built from
                        // a bare session that only carries the fitting session id.
                        this.uiCallbacks.RaiseConnectionStatus(
                            new MediumConnectionSession { FittingSessionId = exclusivityContext.Context });
                    }

                    return new CombinedResult { Decision = conflictDecisions };
                }

                // Both transactions stay open until the session and then the medium connection are
                // committed; the cast exposes CommitAsync, which takes the medium connection
                // session being written.
                using (var tx = (IConnectivitySessionDataTransaction)this.sessionStorage.GetSessionForWrite(exclusivityContext.Context))
                using (var mcTx = this.mediumConnectionStorage.FindMediumConnectionForWrite(exclusivityContext.Context))
                {
                    // The handlers change tx.Session and mcTx.Session in place; their results
                    // carry post events that FinalizeConnection later runs through RaiseUiEvents.
                    var conflictHandlerExecutionResults = this.PrepareSessionDataForConnection(tx.Session, mcTx.Session, conflictDecisions, sidesToConnect);

                    // Connecting with Unavailable persistence is the state FinalizeConnection
                    // starts from; it then excludes sides already Connected from its connected
                    // set.
                    UpdateSidesState(
                        mcTx.Session.ConnectionState,
                        sidesToConnect,
                        InstrumentConnectionStatus.Connecting,
                        InstrumentPersistenceStatus.Unavailable,
                        FlushStatus.Unknown);

                    // The session is committed before the medium connection, so if CommitAsync
                    // throws, mcTx.Commit is not reached.
                    await tx.CommitAsync(new CommitSessionDataTransactionSettings(mcTx.Session, new Sideable<bool> { Left = false, Right = false }, false));
                    mcTx.Commit();

                    return new CombinedResult { Decision = conflictDecisions, Results = conflictHandlerExecutionResults };
                }
            }

            return null;
        }

        /// <summary>
        /// With a null context nothing runs and true is returned. Otherwise the HAL connections are
        /// opened, settings conflicts resolved, and the session and medium connection updated and
        /// committed together. False means the committed configuration still has no binaural units,
        /// so the caller must run another iteration of the flow.
        /// </summary>
        public async Task<bool> FinalizeConnection(
            IQueueExclusivityContext exclusivityContext,
            IConnectFlowDecisionMaker decisionMaker,
            CombinedResult conflictResolutionResult,
            Sideable<SideAction> sideActions)
        {
            if (exclusivityContext != null)
            {
                if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(exclusivityContext.Context, out var mediumConnection))
                {
                    throw new InvalidOperationException("Unable to find MediumConnection for fittingSessionId='" + exclusivityContext.Context + "'");
                }

                // Fixed before any HAL connection is attempted: sides asked to Connect whose state
                // is not yet Connected. Example: Left and Right both Connect, Right already
                // Connected, gives [Left]. Failures in EstablishHalConnection do not shrink this
                // array; its own bag only drives program activation.
                var successfullyConnectedSides = sideActions
                    .StrictSides()
                    .Where(side => sideActions.Value(side) == SideAction.Connect && mediumConnection.ConnectionState.Value(side).ConnectionStatus != InstrumentConnectionStatus.Connected)
                    .ToArray();

                // A side whose decision is missing counts as using instrument data, because
                // SideUsesInstrumentData accepts a null source.
                var sidesThatUseInstrumentData = successfullyConnectedSides
                    .Where(side => SideUsesInstrumentData(conflictResolutionResult.Decision?.SideDecisions.Value(side).Source))
                    .ToList();

                // The per-side connection tasks run on pool threads and add to this collection
                // concurrently, so a thread-safe bag is used rather than a list.
                ConcurrentBag<StrictSide> successfullyConnectedSidesConcurrent = new ConcurrentBag<StrictSide>();

                // Each step takes a fresh read copy of the session; the device data read per side
                // here feeds conflict resolution, backups and end-user settings below.
                var readDeviceDataFromHi =
                    await this.EstablishHalConnection(this.sessionStorage.GetSessionForRead(exclusivityContext.Context), mediumConnection, mediumConnection.ConnectionState, sideActions, successfullyConnectedSidesConcurrent, conflictResolutionResult.Decision).ConfigureAwait(false);

                var importDeviceDataConflicts = await this.UpdateApplicationStateAndResolveSettingsConflicts(this.sessionStorage.GetSessionForRead(exclusivityContext.Context), mediumConnection, successfullyConnectedSides, sidesThatUseInstrumentData, readDeviceDataFromHi, exclusivityContext, conflictResolutionResult.Decision, decisionMaker, conflictResolutionResult).ConfigureAwait(false);

                using (var tx = (IConnectivitySessionDataTransaction)this.sessionStorage.GetSessionForWrite(exclusivityContext.Context))
                using (var mcTx = this.mediumConnectionStorage.FindMediumConnectionForWrite(exclusivityContext.Context))
                {
                    // Taken before the session is legalized and end-user settings are handled, so
                    // the clear set reflects the decisions and demo-user check on the session as
                    // loaded.
                    var sidesToClearEus = this.GetSidesToClearEus(tx.Session, conflictResolutionResult, successfullyConnectedSides, mcTx);

                    // Only the side effects matter here (locators, legalized data, UseInSitu
                    // event); the validation result is not kept.
                    this.LegalizeSessionData(tx.Session, importDeviceDataConflicts);
                    if (tx.Session.InstrumentSelection != null)
                    {
                        // Only sides connected in this flow become savable by the user; other
                        // sides keep their flag.
                        tx.Session.InstrumentSelection.ValuesForSides(successfullyConnectedSides).ForEach(x => x.SavableByUser = true);
                    }

                    // Links the fitting session to the medium connection session it was connected
                    // through.
                    tx.Session.MediumConnectionSessionId = mcTx.MediumConnectionSessionId;

                    this.lastSerialNumbersUpdater.Subscribe(tx.Session, mcTx.Session, successfullyConnectedSides);

                    // Uses every side named in sideActions, not only connected ones, so a side not
                    // being connected can still have a stale serial number cleared.
                    this.CopyInstrumentInformation(tx.Session, mcTx.Session, sideActions.StrictSides().ToArray());
                    await this.HandleTrialPeriodDataAsync(tx.Session, mcTx.Session, conflictResolutionResult, successfullyConnectedSides);
                    await this.ReadAdditionalInstrumentDataAsync(tx.Session, mcTx.Session, successfullyConnectedSides);
                    // Backups are taken from the device data read during the HAL connection,
                    // before end-user settings or other session changes are applied.
                    this.CreateBackups(mcTx.Session, successfullyConnectedSides, readDeviceDataFromHi);
                    // Sides with a VersionMigration conflict get Available persistence here, which
                    // keeps isSessionReadyToSave below false.
                    this.MakeUpdatesToApplicationStateNecessaryForConnection(tx.Session, mcTx.Session.ConnectionState, successfullyConnectedSides);
                    // The end-user settings read from the instruments come with the device data of the HAL connection.
                    var readEndUserSettings = readDeviceDataFromHi.Select(deviceData => deviceData?.EndUserSettings);
                    // Runs before ClearEndUserSettings, which rereads the cleared sides from the
                    // instruments and overwrites the session values this call assigned.
                    this.HandleEndUserSettings(tx, mcTx, readEndUserSettings, conflictResolutionResult, successfullyConnectedSides);
                    await this.ClearEndUserSettings(tx, sidesToClearEus, mcTx, readEndUserSettings).ConfigureAwait(false);
                    // Update personalization rules post EUS reading as change in situation may impact rules
                    this.UpdatePersonalizationRules(tx.Session);

                    tx.Session.SessionMode = SessionMode.EditExisting;
                    // tx.CommittingToSession(): the storage runs its committing step (OnTransactionCommittingAsync) inside tx.CommitAsync below.

                    var connectionState = mcTx.Session.ConnectionState;
                    // True only when every connected side still has Unavailable persistence; with
                    // no connected sides All returns true.
                    bool isSessionReadyToSave = successfullyConnectedSides.All(side => connectionState.Value(side).PersistenceStatus == InstrumentPersistenceStatus.Unavailable);

                    // The final status follows the requested action, not connection success:
                    // Connect becomes Connected, any other action Disconnected. The
                    // null-conditional assignment skips a side with no connection state.
                    connectionState.Left?.ConnectionStatus = sideActions.Value(StrictSide.Left) == SideAction.Connect ? InstrumentConnectionStatus.Connected : InstrumentConnectionStatus.Disconnected;
                    connectionState.Right?.ConnectionStatus = sideActions.Value(StrictSide.Right) == SideAction.Connect ? InstrumentConnectionStatus.Connected : InstrumentConnectionStatus.Disconnected;
                    mcTx.MakeConnectlistCopy();

                    this.telririaProgrammerManager.UpdateTelririaProgrammerPropsConnectionLog(tx.Session);
                    // Commit order is session, then medium connection, then the file save check;
                    // the readiness flag computed above is passed to the session commit.
                    await tx.CommitAsync(new CommitSessionDataTransactionSettings(mcTx.Session, new Sideable<bool> { Left = false, Right = false }, isSessionReadyToSave));
                    mcTx.Commit();
                    this.SaveToFileIfCacheInvalidated(tx);

                    // UI events are only raised when binaural units exist; otherwise both
                    // transactions are already committed and false asks the caller for another
                    // iteration.
                    if (tx.Session.HISystemConfiguration.BinauralUnits?.Any() == true)
                    {
                        this.RaiseUiEvents(tx.Session, conflictResolutionResult.Results, sidesThatUseInstrumentData);
                    }
                    else
                    {
                        this.Log().Debug("Detected case where additional iteration of the flow is needed");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sides whose end-user settings are wiped: connected sides that chose Default. A connected
        /// side that chose Session and belongs to a different demo user than the session adds all
        /// connected sides. A side with a FactorySettings conflict (a factory-new instrument) is never cleared.
        /// </summary>
        private StrictSide[] GetSidesToClearEus(SessionData sessionData, CombinedResult conflictResolutionResult, StrictSide[] successfullyConnectedSides, IMediumConnectionSessionTransaction mcTx)
        {
            // Example: Left chose Default, Right chose Session and its demo user changed; Left is
            // added, then both connected sides are added, and Distinct gives [Left, Right]. A side
            // with a FactorySettings conflict is then dropped. A Session side must have a
            // selection, since its data is read without a null check.
            var sidesToClear = new List<StrictSide>();
            sidesToClear.AddRange(GetConnectedSidesWithSettingChoice(conflictResolutionResult, successfullyConnectedSides, SettingSelection.Default));

            foreach (var side in GetConnectedSidesWithSettingChoice(conflictResolutionResult, successfullyConnectedSides, SettingSelection.Session))
            {
                var instrumentData = sessionData.InstrumentSelection.Value(side);
                var input = new DemoUserChangedInput(sessionData, instrumentData.IsDemoFlexInstrument, instrumentData.SerialNumber);

                if (this.newDemoUserDetector.HasUserChangedForDemoInstrument(input))
                {
                    sidesToClear.AddRange(successfullyConnectedSides);
                }
            }

            return sidesToClear.Distinct()
                .Where(side => !mcTx.Session.ConnectionState.Value(side).ConnectConflicts.Contains(ConnectConflictType.FactorySettings))
                .ToArray();
        }

        /// <summary>
        /// Returns at once when nothing was read. Otherwise it clears the end-user settings on the
        /// instruments of the given sides, rereads each cleared side, puts the new values into
        /// readEndUserSettings, and copies that set into the session.
        /// </summary>
        private async Task ClearEndUserSettings(IConnectivitySessionDataTransaction tx, StrictSide[] sidesToClear, IMediumConnectionSessionTransaction mcTx, Sideable<DictionaryProperty> readEndUserSettings)
        {
            // endUserSettings is null when current instrument does not support reading EusSettings
            if (readEndUserSettings == null || !readEndUserSettings.Any())
            {
                return;
            }

            // The facade is called even when sidesToClear is empty; the loop below then does
            // nothing.
            await this.fittingManagerFacade.ClearAllEndUserSettings(tx.Session, sidesToClear).ConfigureAwait(false);

            var mediumConnectionId = mcTx.MediumConnectionSessionId;
            foreach (var side in sidesToClear)
            {
                var instrument = Utils.GetDetectedInstruments(mcTx.Session).Value(side);
                string commPort = mcTx.Session.ConnectionState.Value(side).CommunicationPort;

                // GetEndUserSettings returns null for instruments below generation 6.1 or without
                // a configuration, so such a side keeps the value read earlier.
                var eusDevData = await this.GetEndUserSettings(mediumConnectionId, instrument.HipcConfiguration, commPort).ConfigureAwait(false);
                if (eusDevData == null)
                {
                    this.Log().Error("End user settings could not be read for the given side, this might be due to using the emulator.");
                    continue;
                }

                // Assign changes the caller's read set in place, so the session copy below holds
                // the reread values for cleared sides.
                readEndUserSettings.Assign(side, eusDevData.EndUserSettings);
            }

            AssignReadEndUserSettingsToCurrentSessionBlob(tx.Session, readEndUserSettings);
        }

        /// <summary>
        /// Does not null-check the context. Clears the previous-session temporary value and the
        /// incompatible-programs state, commits, raises the resolution events if they apply, and
        /// reports the flow end with the queue released.
        /// </summary>
        public async Task EndFlow(IQueueExclusivityContext exclusivityContext)
        {
            using (var tx = this.sessionStorage.GetSessionForWrite(exclusivityContext.Context))
            {
                // Taken before Clear runs, so the events below reflect the state the flow left
                // behind.
                var programIncompatibilityResolved = this.incompatibleProgramsHandler.IsIncompatibilityResolved(tx.Session);

                tx.Session.TemporaryData?.RemoveBinauralValue("PreviousSessionData");

                this.incompatibleProgramsHandler.Clear(tx.Session);
                tx.Commit();

                // The UI events are raised only after the commit, so handlers read the cleared
                // state.
                if (programIncompatibilityResolved)
                {
                    this.uiCallbacks.RaiseIncompatibleProgramsResolved(tx.Session.SessionId);
                    this.uiCallbacks.RaiseProgramManagerStateChanged(tx.Session.SessionId);
                }
            }

            await this.ExecuteOutOfQueueContext(exclusivityContext, () => this.connectionFlowCollector.Value.NotifyConnectionFlowEnded(exclusivityContext.Context)).ConfigureAwait(false);
        }

        /// <summary>
        /// True when any selected instrument is a demo-flex instrument whose serial is not among
        /// the last connected serial numbers; a missing list of numbers also counts as "not among".
        /// Example: demo serial A, last numbers [B], gives true.
        /// </summary>
        private bool ShouldForceNewCorrelationId(SessionData sessionData)
        {
            return sessionData.InstrumentSelection?.Any(data => data.IsDemoFlexInstrument && (sessionData.ClientData?.TechnicalData?.LastConnectedSerialNumbers?.Any(number => number == data.SerialNumber) != true)) == true;
        }

        /// <summary>
        /// Null counts as instrument data too, which covers sides without a decision.
        /// </summary>
        private static bool SideUsesInstrumentData(SettingSelection? selection)
        {
            return selection == null ||
                   selection == SettingSelection.Instrument ||
                   selection == SettingSelection.Undefined;
        }

        /// <summary>
        /// Resolves binaural conflicts in two rounds. Program conflicts are decided first with
        /// Program1 active, then the session is legalized again to find what remains, and the
        /// original active program is restored. The remaining conflicts, with FittingGain added
        /// back if it was in the original set, are then decided and applied. Each handler's result
        /// is appended to conflictHandlerExecutionResults.
        /// </summary>
        private async Task HandleBinauralConflicts(
            IQueueExclusivityContext exclusivityContext,
            IConnectFlowDecisionMaker decisionMaker,
            List<ConflictExecutionResult> conflictHandlerExecutionResults,
            IList<BinauralSettingsType> originalBinauralConflicts,
            BinauralSettingsType[] originalProgramConflicts,
            List<BinauralSettingsType> importDeviceDataConflicts)
        {
            IList<BinauralSettingsType> remainingBinauralConflicts;

            // Cache invalidation is requested for the session before any program switch or handler
            // runs.
            this.cacheBroker.InvalidateCacheRequested(exclusivityContext.Context);

            if (originalProgramConflicts.Any())
            {
                ProgramSlot originalProgram;
                using (var tx = this.sessionStorage.GetSessionForWrite(exclusivityContext.Context))
                {
                    originalProgram = this.programEngine.GetActiveProgram(tx.Session);
                    // Program1 is activated only in the session (not persisted to the instruments)
                    // while the program conflicts are decided, and the original program is
                    // restored afterwards.
                    this.programEngine.SetActiveProgram(tx.Session, ProgramSlot.Program1, persistToInstruments: false);
                    tx.Commit();
                }

                // The decision maker runs with the queue released, so the session is reopened for
                // writing afterwards rather than kept open across the wait.
                var programDecisions = await this.ExecuteOutOfQueueContext(exclusivityContext, () => decisionMaker.GetBinauralConflictsDecisions(exclusivityContext.Context, originalProgramConflicts)).ConfigureAwait(false);
                using (var tx = this.sessionStorage.GetSessionForWrite(exclusivityContext.Context))
                {
                    // Single requires exactly one decision for the program conflicts; none or
                    // several throw.
                    var programDecision = programDecisions.Single();
                    var conflictHandler = this.binauralConflictHandlers.Single(h => h.CanHandle(programDecision));
                    conflictHandlerExecutionResults.Add(conflictHandler.Execute(tx.Session, programDecision));

                    // Re-legalizing after the program decision yields the binaural conflicts still
                    // present, including the import conflicts passed in.
                    remainingBinauralConflicts = this.LegalizeSessionData(tx.Session, importDeviceDataConflicts).BinauralConflicts;

                    this.programEngine.SetActiveProgram(tx.Session, originalProgram, persistToInstruments: false);
                    tx.Commit();
                }
            }
            else
            {
                // This is the caller's own list, so the FittingGain addition below also changes
                // originalBinauralConflicts.
                remainingBinauralConflicts = originalBinauralConflicts;
            }

            if (originalBinauralConflicts.Any(x => x == BinauralSettingsType.FittingGain))
            {
                if (!remainingBinauralConflicts.Contains(BinauralSettingsType.FittingGain)) //  This can happen when program gain conflicts persist
                {
                    remainingBinauralConflicts.Add(BinauralSettingsType.FittingGain);
                }
            }

            if (remainingBinauralConflicts.Any())
            {
                // All remaining conflicts go to the decision maker in one call; each returned
                // decision is applied by the single handler that claims it.
                var binauralConflictDecisions = await this.ExecuteOutOfQueueContext(exclusivityContext, () => decisionMaker.GetBinauralConflictsDecisions(exclusivityContext.Context, remainingBinauralConflicts.ToArray())).ConfigureAwait(false);
                using (var tx = this.sessionStorage.GetSessionForWrite(exclusivityContext.Context))
                {
                    foreach (var decision in binauralConflictDecisions)
                    {
                        var conflictHandler = this.binauralConflictHandlers.Single(h => h.CanHandle(decision));
                        conflictHandlerExecutionResults.Add(conflictHandler.Execute(tx.Session, decision));
                    }

                    tx.Commit();
                }
            }
        }

        /// <summary>
        /// Groups the requested sides by their chosen settings source, treating Undefined as
        /// Session, and runs one handler per group. Example: Left Undefined and Right Session form
        /// one Session group with both sides, so one handler call; Left Instrument and Right
        /// Default give two calls.
        /// </summary>
        private List<ConflictExecutionResult> PrepareSessionDataForConnection(SessionData session, MediumConnectionSession mediumConnectionSession, ConflictDecision conflictDecisions, StrictSide[] sidesToConnect)
        {
            List<ConflictExecutionResult> conflictHandlerExecutionResults = new List<ConflictExecutionResult>();
            var groupedInstrumentSides = sidesToConnect.GroupBy(s => conflictDecisions.SideDecisions.Value(s).Source == SettingSelection.Undefined ? SettingSelection.Session : conflictDecisions.SideDecisions.Value(s).Source);
            foreach (var groupOfInstruments in groupedInstrumentSides)
            {
                var sides = groupOfInstruments.ToArray();
                var settingsSource = groupOfInstruments.Key;

                var handler = this.settingsSelectionHandlers.Single(hal => hal.CanHandle(settingsSource));
                var executionResult = handler.Execute(session, mediumConnectionSession, conflictDecisions, sides);
                conflictHandlerExecutionResults.Add(executionResult);
            }

            return conflictHandlerExecutionResults;
        }

        /// <summary>
        /// Sets connection, persistence and flush status on each given side; every side must have a
        /// connection state. Only Unknown clears the CommunicationPort, other statuses keep it.
        /// </summary>
        private static void UpdateSidesState(
            Sideable<InstrumentConnectionState> connectionState,
            StrictSide[] sides,
            InstrumentConnectionStatus connectionStatus,
            InstrumentPersistenceStatus persistenceStatus,
            FlushStatus flushStatus)
        {
            foreach (StrictSide side in sides)
            {
                var instrumentConnectionState = connectionState.Value(side);
                instrumentConnectionState.ConnectionStatus = connectionStatus;
                if (connectionStatus == InstrumentConnectionStatus.Unknown)
                {
                    instrumentConnectionState.CommunicationPort = null;
                }

                instrumentConnectionState.PersistenceStatus = persistenceStatus;
                instrumentConnectionState.FlushStatus = flushStatus;
            }
        }

        /// <summary>
        /// Opens a HAL connection for every side asked to Connect, each in its own task, and
        /// returns the device data read per side. A cancelled side is logged, reset to Unknown with
        /// OverwriteWarning, and yields null; a corrupted instrument is rethrown. After all tasks
        /// finish, Program1 is activated on the sides that did connect.
        /// </summary>
        private async Task<Sideable<DeviceData>> EstablishHalConnection(SessionData sessionDataReadOnlyCopy, MediumConnectionSession mediumConnectionSessionReadOnlyCopy, Sideable<InstrumentConnectionState> connectionState, Sideable<SideAction> sideActions, ConcurrentBag<StrictSide> successfullyConnectedSides, ConflictDecision conflictDecision)
        {
            Sideable<Task<DeviceData>> connectionTasks = new Sideable<Task<DeviceData>>();
            using (this.loggingSupport.MethodCallScope(mediumConnectionSessionReadOnlyCopy.MediumConnectionId))
            {
                foreach (StrictSide side in StrictSides.Both)
                {
                    if (sideActions.Value(side) == SideAction.Connect)
                    {
                        Task<DeviceData> task = Task.Run(async () =>
                        {
                            using (this.loggingSupport.MethodCallScope(mediumConnectionSessionReadOnlyCopy.MediumConnectionId, nameof(ConnectFlowExecutor), $"ConnectToSide.{side}"))
                            {
                                DeviceData result = null;
                                try
                                {
                                    // A side without a decision is treated as choosing the
                                    // instrument, which makes TryGetDeviceDataAsync rethrow on a
                                    // corrupted instrument instead of restoring it from session
                                    // data.
                                    result = await this.EstablishHalConnectionToSide(	sessionDataReadOnlyCopy, 
                                                                                        mediumConnectionSessionReadOnlyCopy, 
                                                                                        connectionState, 
                                                                                        side, 
                                                                                        conflictDecision?.SideDecisions.Value(side) ?? new SideDecision { Source = SettingSelection.Instrument })
                                                                                        .ConfigureAwait(false);
                                    // Only reached when the connection and read succeed, so the
                                    // bag holds exactly the established sides.
                                    successfullyConnectedSides.Add(side);
                                }
                                catch (OperationCanceledException e)
                                {
                                    this.Log().Debug(
                                        string.Format(
                                            CultureInfo.InvariantCulture,
                                            "HAL connection failed for session: {0} on side: {1} with the exception: {2}",
                                            sessionDataReadOnlyCopy.SessionId,
                                            side,
                                            e));
                                    // The failed side's port is cleared by the Unknown status,
                                    // which keeps later per-side reads from using it.
                                    UpdateSidesState(
                                       connectionState,
                                       new[] { side },
                                       InstrumentConnectionStatus.Unknown,
                                       InstrumentPersistenceStatus.OverwriteWarning,
                                       FlushStatus.Unknown);
                                }
                                catch (CorruptedInstrumentException e)
                                {
                                    this.Log().Error(
                                        string.Format(
                                            CultureInfo.InvariantCulture,
                                            "HAL connection failed for session: {0} on side: {1} because of corrupted HI state with the exception: {2}",
                                            sessionDataReadOnlyCopy.SessionId,
                                            side,
                                            e));
                                    // The rethrow faults the task, so the awaited WhenAll below
                                    // throws and program activation is skipped.
                                    throw;
                                }

                                return result;
                            }
                        });
                        connectionTasks.Assign(side, task);
                    }
                }

                // Waits for both sides before any program is activated.
                await Task.WhenAll(connectionTasks.AsEnumerable()).ConfigureAwait(false);
                // Activation targets only sides that connected.
                await this.ActivateCurrentProgramSlotAsync(mediumConnectionSessionReadOnlyCopy, connectionState, ProgramId.Program1, successfullyConnectedSides.ToArray()).ConfigureAwait(false);
            }

            // WhenAll has completed every task here, so reading Result does not block.
            return connectionTasks.Select(t => t.Result);
        }

        /// <summary>
        /// ORs one flag per side, where a side counts when its conflict list is non-null and
        /// non-empty. Example: Left with [FactorySettings] and Right with null gives true; with no
        /// sides the seed false is returned.
        /// </summary>
        private bool AnySideHadConnectConflicts(MediumConnectionSession mediumConnectionSession)
        {
            return mediumConnectionSession.ConnectionState.AsEnumerable()
                .Select((instrumentConnectionState) => instrumentConnectionState.ConnectConflicts?.Any() == true)
                .Aggregate(
                    false,
                    (accumulatedConflicts, conflictsPerSide) =>
                    {
                        accumulatedConflicts |= conflictsPerSide;

                        return accumulatedConflicts;
                    });
        }

        /// <summary>
        /// Leaves the rules unchanged when there is no clinical patient, or when the method is
        /// Audiometry and no audible contrast threshold value is present; otherwise the rules are
        /// recomputed from client data and the instrument selection.
        /// </summary>
        private void UpdatePersonalizationRules(SessionData sessionData)
        {
            ClinicalPatient clinicalPatient = sessionData?.ClientData?.ClinicalPatient;
            if (clinicalPatient == null)
            {
                return;
            }

            if (clinicalPatient.SelectedPersonalizationMethod == PersonalizationMethod.Audiometry && clinicalPatient.AudibleContrastThreshold?.ActValue == null)
            {
                return;
            }

            PersonalizationRule[] rules = this.personalizationEngine.GetPersonalizationRules(sessionData.ClientData, sessionData.InstrumentSelection);
            clinicalPatient.PersonalizationRules = rules;
        }

        /// <summary>
        /// Order: logging data ready, then every result's post events in list order, then the
        /// program manager event when instrument data was used, the active program is invalid, or
        /// program labels are empty or differ between sides, and last the settings requery.
        /// </summary>
        private void RaiseUiEvents(
            SessionData sessionData,
            List<ConflictExecutionResult> executionResults,
            IEnumerable<StrictSide> sidesThatUseInstrumentData)
        {
            this.uiCallbacks.RaiseInstrumentLoggingDataReady(sessionData.SessionId);
            executionResults.ForEach(result => result.ExecutePostEvents());

            if (sidesThatUseInstrumentData.Any() || !this.connectSpecificUtilities.IsActiveProgramValid(sessionData) || sessionData.InstrumentSelection.AreProgramLabelsEmptyOrNotTheSame())
            {
                this.uiCallbacks.RaiseProgramManagerStateChanged(sessionData.SessionId);
            }

            this.uiCallbacks.RaiseInstrumentSettingsRequerySuggested(sessionData.SessionId);
        }

        /// <summary>
        /// Reads device data straight from the instrument. On a corrupted instrument it rethrows if
        /// the instrument's settings were chosen; otherwise it exports device data for this side
        /// from the session, writes it to the instrument with a cache save, and returns that
        /// exported data as the side's device data.
        /// </summary>
        private async Task<DeviceData> TryGetDeviceDataAsync(
            string mediumConnectionId,
            string communicationPort,
            PhoenixCompleteInstrument detectedInstrument,
            MediumConnectionSession mediumConnectionSessionReadOnlyCopy,
            StrictSide sideToEstablishConnectionWith,
            SessionData sessionData,
            SideDecision conflictDecision)
        {
            using (this.loggingSupport.MethodCallScope(mediumConnectionId))
            {
                DeviceData eusDevData = null;
                try
                {
                    // A detected instrument without configuration properties passes null for them
                    // to the read.
                    eusDevData = await this
                                    .fittingManager.GetDeviceDataAsync(mediumConnectionId, communicationPort, detectedInstrument?.HipcConfiguration?.Properties?.ToReadOnlyDictionary(), null, DeviceDataRetrievalOption.ForceFromHi)
                                    .ConfigureAwait(false);
                }
                catch (CorruptedInstrumentException ex) when (ex != null)
                {
                    this.Log().Error($"CorruptedInstrumentException on GetDeviceDataAsync: {ex}");

                    if (conflictDecision.Source == SettingSelection.Instrument)
                    {
                        this.Log().Error("CorruptedInstrumentException on GetDeviceDataAsync - HI settings selected but cannot be used, rethrowing");
                        // Restoration using session data will not be attempted since currently saved settings from HI were selected
                        throw;
                    }

                    this.Log().Error("CorruptedInstrumentException on GetDeviceDataAsync - restored HI using session data");
                    eusDevData = this.transformationEngine.ExportDeviceData(sessionData.ToExportDeviceDataParameters(sideToEstablishConnectionWith));
                    await this.fittingManager.SetDeviceDataAsync(
                        mediumConnectionId,
                        mediumConnectionSessionReadOnlyCopy.ConnectionState.Value(sideToEstablishConnectionWith).CommunicationPort,
                        eusDevData,
                        SetDeviceDataPersistanceOption.WithDeviceDataCacheSave).ConfigureAwait(false);
                }

                return eusDevData;
            }
        }

        /// <summary>
        /// Opens an exclusive HAL connection to the detected instrument by serial on the side's
        /// port, then reads its device data. Both values come from the medium connection read copy;
        /// a missing detected instrument throws.
        /// </summary>
        private async Task<DeviceData> EstablishHalConnectionToSide(SessionData sessionData, MediumConnectionSession mediumConnectionSessionReadOnlyCopy, Sideable<InstrumentConnectionState> connectionState, StrictSide sideToEstablishConnectionWith, SideDecision conflictDecision)
        {
            using (this.loggingSupport.MethodCallScope(mediumConnectionSessionReadOnlyCopy.MediumConnectionId))
            {
                DeviceData result;

                var mediumConnectionId = mediumConnectionSessionReadOnlyCopy.MediumConnectionId;

                var detectedInstrument = Utils.GetDetectedInstruments(mediumConnectionSessionReadOnlyCopy).Value(sideToEstablishConnectionWith);
                var connectionConflicts = connectionState.Value(sideToEstablishConnectionWith).ConnectConflicts;
                var communicationPort = mediumConnectionSessionReadOnlyCopy.ConnectionState.Value(sideToEstablishConnectionWith).CommunicationPort;

                // The HAL connection to the side's instrument (exclusive: it is programmed), before its device data is read.
                await this.hiConnectionManager.ConnectAsync(mediumConnectionId, communicationPort, detectedInstrument.Serial, HIConnection.ConnectionOption.Exclusive).ConfigureAwait(false);
                result = await this.TryGetDeviceDataAsync(mediumConnectionId, communicationPort, detectedInstrument, mediumConnectionSessionReadOnlyCopy, sideToEstablishConnectionWith, sessionData, conflictDecision).ConfigureAwait(false);

                return result;
            }
        }

        /// <summary>
        /// Returns null without touching the instrument when the configuration is missing or below
        /// generation 6.1; otherwise it rereads the full device data from the instrument.
        /// </summary>
        private async Task<DeviceData> GetEndUserSettings(string mediumConnectionId, HipcConfiguration hipcConfiguration, string communicationPort)
        {
            using (this.loggingSupport.MethodCallScope(mediumConnectionId))
            {
                if (this.InstrumentSupportsEndUserSettings(hipcConfiguration))
                {
                    return await this.fittingManager.GetDeviceDataAsync(mediumConnectionId, communicationPort, hipcConfiguration.Properties?.ToReadOnlyDictionary(), null, DeviceDataRetrievalOption.ForceFromHi).ConfigureAwait(false);
                }

                return null;
            }
        }

        /// <summary>
        /// Example: a generation of 6.0 gives false, 6.1 or 7.0 give true, and a configuration
        /// whose generation is unknown compares as 0.0 and gives false.
        /// </summary>
        private bool InstrumentSupportsEndUserSettings(HipcConfiguration hipcConfiguration)
        {
            return hipcConfiguration != null && this.IsGenerationOrLater(hipcConfiguration, 6, 1);
        }

        /// <summary>
        /// Compares the device data cached for the port with device data exported from the session
        /// for the side. Both are first corrected for merged acoustics and normalized, then
        /// compared ignoring fitting id and volatile end-user settings. Any exception is logged and
        /// yields false.
        /// </summary>
        private async Task<bool> CheckProperCase(SessionData sessionData, string mediumSessionId, string port, HipcConfiguration configuration, StrictSide side)
        {
            using (this.loggingSupport.MethodCallScope(mediumSessionId))
            {
                try
                {
                    var deviceDataFromHi = await this.fittingManager.GetDeviceDataAsync(mediumSessionId, port, configuration.Properties.ToReadOnlyDictionary(), null, DeviceDataRetrievalOption.ForceFromCache).ConfigureAwait(false);
                    var deviceDataFromSession = this.transformationEngine.ExportDeviceData(sessionData.ToExportDeviceDataParameters(side));

                    this.selectionEngine.ResolveIncorrectlyMergedAcoustics(deviceDataFromHi.HipcConfiguration);
                    this.selectionEngine.ResolveIncorrectlyMergedAcoustics(deviceDataFromSession.HipcConfiguration);

                    deviceDataFromHi = this.transformationEngine.NormalizeDeviceData(deviceDataFromHi);
                    deviceDataFromSession = this.transformationEngine.NormalizeDeviceData(deviceDataFromSession);
                    return this.fittingManagerFacade.DeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(deviceDataFromHi, deviceDataFromSession);
                }
                catch (Exception e)
                {
                    this.Log().Error("Exception thrown while assessing checksum mismatch", e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Regenerates locators, then legalizes the session with the binaural validator when both
        /// sides are selected or the monaural one otherwise. Import conflicts are appended to the
        /// result's binaural conflicts, and a UseInSituAudiogram import conflict raises its UI
        /// event.
        /// </summary>
        private SessionSettingsValidationResult LegalizeSessionData(SessionData sessionData, List<BinauralSettingsType> importDeviceDataConflicts)
        {
            SessionSettingsValidationResult settingsValidationResult;
            bool sessionDataReplaced = false;

            sessionData.HISystemConfiguration.GenerateLocators();

            if (sessionData.InstrumentSelection.HasBoth())
            {
                // The replacement flag is false in the fallback result because nothing ran to
                // replace data.
                settingsValidationResult = this.validateBinauralSettings?.LegalizeDataInSession(sessionData)
                                           ?? new SessionSettingsValidationResult(new List<BinauralSettingsType>(), sessionDataReplaced);
            }
            else
            {
                sessionDataReplaced = this.validateMonauralSettings?.LegalizeDataInSession(sessionData) ?? false;
                settingsValidationResult = new SessionSettingsValidationResult(new List<BinauralSettingsType>(), sessionDataReplaced);
            }

            if (importDeviceDataConflicts != null && importDeviceDataConflicts.Any())
            {
                settingsValidationResult.BinauralConflicts.AddRange(importDeviceDataConflicts);

                if (importDeviceDataConflicts.Contains(BinauralSettingsType.UseInSituAudiogram))
                {
                    this.uiCallbacks.RaiseUseInSituAudiogramSettingChanged(sessionData.SessionId);
                }
            }

            return settingsValidationResult;
        }

        /// <summary>
        /// Imports device data only for connected sides whose chosen source is Instrument. For them
        /// it also switches to Modify mode, may copy the rationale, enables the battery warning
        /// beep and fixes unreachable program slot data. It then removes in-situ audiograms where a
        /// side has a UseInSituAudiogram conflict. The out list stays empty when no side qualifies.
        /// </summary>
        private void OptionalUpdatesToApplicationState(MediumConnectionSession mediumConnectionSession,
            SessionData sessionData,
            StrictSide[] successfullyConnectedSides,
            Sideable<DeviceData> deviceDataReadFromHiInCaseOfSettingsConflict,
            ConflictDecision conflictDecision,
            out List<BinauralSettingsType> importDeviceDataConflicts)
        {
            var strictSides = successfullyConnectedSides.Where(side => conflictDecision?.SideDecisions.Value(side)?.Source == SettingSelection.Instrument).ToArray();

            // The other sides are set to null so the import sees only the instrument-sourced
            // sides.
            var devDataForImport = new Sideable<DeviceData>
            {
                Left = strictSides.Contains(StrictSide.Left) ? deviceDataReadFromHiInCaseOfSettingsConflict.Left : null,
                Right = strictSides.Contains(StrictSide.Right) ? deviceDataReadFromHiInCaseOfSettingsConflict.Right : null
            };

            importDeviceDataConflicts = new List<BinauralSettingsType>();
            if (strictSides.Any())
            {
                var importDeviceDataResult = this.transformationEngine.ImportDeviceData(sessionData.ToImportDeviceDataParameters(devDataForImport));
                sessionData.ApplyImportedDeviceData(importDeviceDataResult, devDataForImport.StrictSides());
                importDeviceDataConflicts = importDeviceDataResult.Conflicts;

                sessionData.FittingControlState.FittingMode = FittingMode.Modify;
                if (this.variabilityModel.GetVariant(FittingRationaleAssignment) == RationalePerHI)
                {
                    var clientData = sessionData.ClientData.ClinicalPatient;
                    // The rationale comes from the first program setup of the first qualifying
                    // side, so with both sides qualifying the left side's comes first only if Left
                    // precedes Right in strictSides.
                    var programSetup = sessionData.InstrumentSelection.Value(strictSides.First()).Programs.ProgramSetups.First();
                    clientData.FittingRationaleId = programSetup.RationaleName;
                }

                this.UpdateBatteryFinalIndicator(sessionData, strictSides);
                this.connectSpecificUtilities.FixUnreachableProgramSlotData(sessionData);
            }

            bool binauralInSituRemoved = false;
            foreach (StrictSide side in strictSides)
            {
                if (mediumConnectionSession.ConnectionState.Value(side).ConnectConflicts.Contains(ConnectConflictType.UseInSituAudiogram))
                {
                    this.inSituAudiometryEngine.RemoveInSituAudiogram(sessionData, side);
                    this.uiCallbacks.RaiseInSituAudiogramRemoved(sessionData.SessionId, side);
                    binauralInSituRemoved = true;
                }
            }

            // Removing the in-situ audiogram on any side removes the REAG correction on both
            // sides.
            if (binauralInSituRemoved)
            {
                this.RemoveAutoFitCorrection(sessionData);
            }
        }

        private void RemoveAutoFitCorrection(SessionData sessionData)
        {
            foreach (StrictSide side in StrictSides.Both)
            {
                this.autoFitEngine.RemoveReagCorrection(sessionData, side);
            }
        }

        /// <summary>
        /// For each given side, sets BatteryFinalWarningBeep in the "Indicator" unit to "Enable"; a
        /// side without that unit or property is left unchanged.
        /// </summary>
        private void UpdateBatteryFinalIndicator(SessionData sessionData, IEnumerable<StrictSide> sidesThatUseInstrumentData)
        {
            foreach (var strictSide in sidesThatUseInstrumentData)
            {
                // Get the indicator unit
                var indicatorProdRegUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(strictSide).GeneralUnits
                    .FirstOrDefault(u => u.Name == "Indicator");

                // Get the BatteryFinalWarningBeep property
                var batteryFinalWarningBeep = indicatorProdRegUnit?.StringValue
                    .FirstOrDefault(pr => pr.Name == "BatteryFinalWarningBeep");

                // Update the value to Enable
                if (batteryFinalWarningBeep != null)
                {
                    batteryFinalWarningBeep.Value = "Enable";
                }
            }
        }

        /// <summary>
        /// Creates the per-side backup container on first use. A connected side gets a revertible
        /// backup (its HAL device data as XML) only when its settings were not overwritten and it
        /// has no FactorySettings or VersionMigration conflict; otherwise revert is disabled and
        /// the stored data cleared. A null conflict list counts as no conflict.
        /// </summary>
        internal void CreateBackups(MediumConnectionSession mediumConnection, StrictSide[] successfullyConnectedSides, Sideable<DeviceData> deviceDataReadFromHiInCaseOfSettingsConflict)
        {
            if (mediumConnection.DeviceDataToRevertTo == null)
            {
                mediumConnection.DeviceDataToRevertTo = new Sideable<DeviceDataBackup>
                {
                    Left = new DeviceDataBackup(),
                    Right = new DeviceDataBackup()
                };
            }

            // For all sides connected
            foreach (StrictSide side in successfullyConnectedSides)
            {
                var conflicts = mediumConnection.ConnectionState.Value(side).ConnectConflicts;
                var isFactoryNew = conflicts != null && conflicts.Contains(ConnectConflictType.FactorySettings);
                var needsMigration = conflicts != null && conflicts.Contains(ConnectConflictType.VersionMigration);

                if (!mediumConnection.ConnectionState.Value(side).InstrumentSettingsOverwritten
                    && !(isFactoryNew || needsMigration))
                {
                    mediumConnection.DeviceDataToRevertTo.Value(side).RevertAllowed = true;
                    // Stores the device data read during this flow's HAL connection, i.e. the
                    // instrument's state before the session settings are applied.
                    mediumConnection.DeviceDataToRevertTo.Value(side).HiDeviceDataToRevert = deviceDataReadFromHiInCaseOfSettingsConflict.Value(side).ToXmlString();
                    this.Log().Info("Revert to original HI settings: Supported for {0} side.", side);
                }
                else
                {
                    mediumConnection.DeviceDataToRevertTo.Value(side).RevertAllowed = false;
                    mediumConnection.DeviceDataToRevertTo.Value(side).HiDeviceDataToRevert = null;
                    this.Log().Info("Revert to original HI settings: Not supported for {0} side.", side);
                }
            }
        }

        /// <summary>
        /// Makes the instrument's current program match activeProgram on each given side, writing
        /// only when the instrument reports a non-empty program that differs. A cancelled read or
        /// write returns the side to Connecting with Unavailable persistence instead of failing the
        /// flow.
        /// </summary>
        private async Task ActivateCurrentProgramSlotAsync(MediumConnectionSession mediumConnectionSessionReadOnly, Sideable<InstrumentConnectionState> connectionState, ProgramId activeProgram, StrictSide[] successfullyConnectedSidesArray)
        {
            var fittingSessionId = mediumConnectionSessionReadOnly.FittingSessionId;
            var mediumConnectionId = mediumConnectionSessionReadOnly.MediumConnectionId;
            // The program's own name (the [EnumMember] one: ProgramId's other names are aliases of the same values).
            var halProgramToBeSet = typeof(ProgramId).GetFields().First(f => f.IsLiteral && f.IsDefined(typeof(System.Runtime.Serialization.EnumMemberAttribute), false) && activeProgram.Equals(f.GetValue(null))).Name;
            foreach (var side in successfullyConnectedSidesArray)
            {
                try
                {
                    var commPort = mediumConnectionSessionReadOnly.ConnectionState.Value(side).CommunicationPort;
                    var programFromDevice = await this.fittingManager.GetProgramAsync(mediumConnectionId, commPort).ConfigureAwait(false);

                    // An empty or null program reading is treated as unknown, and no program is
                    // written.
                    if (!string.IsNullOrEmpty(programFromDevice) && halProgramToBeSet != programFromDevice)
                    {
                        await this.fittingManager.SetProgramAsync(mediumConnectionId, commPort, halProgramToBeSet).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException)
                {
                    this.Log().Error("{0} failed on {1} side for session: {2}", nameof(this.ActivateCurrentProgramSlotAsync), side.ToString(), fittingSessionId);
                    UpdateSidesState(
                    connectionState,
                    new[] { side },
                    InstrumentConnectionStatus.Connecting,
                    InstrumentPersistenceStatus.Unavailable,
                    FlushStatus.Unknown);
                }
            }
        }

        /// <summary>
        /// For each selected side that is also in sidesToConnect: a detected instrument copies its
        /// smart speaker module, firmware and demo-flex data into the selection, and a change of
        /// module serial marks the session unsaved. If the side is not detected but its selected
        /// serial matches the instrument detected on the other side, that serial is cleared from
        /// this side's selection.
        /// </summary>
        private void CopyInstrumentInformation(SessionData sessionData, MediumConnectionSession mediumConnection, StrictSide[] sidesToConnect)
        {
            var hiDetectedInstrument = Utils.GetDetectedInstruments(mediumConnection);
            foreach (var side in sessionData.InstrumentSelection.StrictSides().Intersect(sidesToConnect))
            {
                if (hiDetectedInstrument.HasSide(side))
                {
                    var detectedInstrument = hiDetectedInstrument.Value(side);
                    var data = sessionData.InstrumentSelection.Value(side);
                    if (data.SmartSpeakerModuleData?.SerialNumber != detectedInstrument.SmartSpeakerModuleData?.SerialNumber)
                    {
                        sessionData.IsSaved = false;
                    }

                    data.SmartSpeakerModuleData = detectedInstrument.SmartSpeakerModuleData;
                    Utils.CopyFirmwareSettings(data, detectedInstrument);
                    Utils.CopyDemoFlexSettings(data, detectedInstrument);
                }
                else if (sessionData.InstrumentSelection.Value(side).SerialNumber == hiDetectedInstrument.Value(side.Flip())?.Serial)
                {
                    sessionData.InstrumentSelection.Value(side).SerialNumber = null;
                }
            }
        }

        /// <summary>
        /// Works on connected sides whose selection is a demo-flex instrument. The first matching
        /// case sets the trial period to unlimited on all those sides: missing trial data or
        /// factory-new instrument, then any side reading zero or less, then a changed demo user.
        /// Any exception is logged and rethrown, which stops FinalizeConnection.
        /// </summary>
        private async Task HandleTrialPeriodDataAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, CombinedResult conflictResolutionResult, StrictSide[] successfullyConnectedSides)
        {
            var instrumentSelection = sessionData.InstrumentSelection;
            // Deferred query, evaluated again in each check, in the local function and in the post
            // event.
            var sidesToHandle = instrumentSelection.StrictSides().Where(side => instrumentSelection.Value(side).IsDemoFlexInstrument).Intersect(successfullyConnectedSides);

            var trialPeriodChangeReason = (TrialPeriodChangeReason?)null;

            try
            {
                bool trialPeriodChanged = false;

                // In first connection TrialPeriodData is not yet available (at session data), instrument will always switch remaining trial period to 0 (unlimited)
                // Subsequent connection will attempt to restore the instrument with configured TrialPeriodData
                if (sidesToHandle.Any(side => instrumentSelection.Value(side).TrialPeriodData == null) || sidesToHandle.Any(side => IsFactoryNewHi(mediumConnectionSession.ConnectionState, side)))
                {
                    trialPeriodChanged = await UpdateInstrumentsTrialPeriod(TrialPeriod.Unlimited);
                    trialPeriodChangeReason = TrialPeriodChangeReason.NewInstrumentConnect;
                }
                else if ((await Task.WhenAll(sidesToHandle.Select(side => Task.Run(async () => await this.demoFlexService.GetTrialPeriodAsync(mediumConnectionSession, side).ConfigureAwait(false)))).ConfigureAwait(false)).Any(r => r <= 0))
                {
                    trialPeriodChanged = await UpdateInstrumentsTrialPeriod(TrialPeriod.Unlimited);
                    trialPeriodChangeReason = TrialPeriodChangeReason.NegativeTrialPeriodOnConnect;
                }
                else if (sidesToHandle.Any(side => this.newDemoUserDetector.HasUserChangedForDemoInstrument(new DemoUserChangedInput(sessionData, instrumentSelection.Value(side).IsDemoFlexInstrument, instrumentSelection.Value(side).SerialNumber))))
                {
                    trialPeriodChanged = await UpdateInstrumentsTrialPeriod(TrialPeriod.Unlimited);
                    trialPeriodChangeReason = TrialPeriodChangeReason.DifferentDemoUser;
                }

                // A success event is queued only when every side's update returned data; it is
                // raised later by RaiseUiEvents. Results must be non-null here.
                if (trialPeriodChanged)
                {
                    var result = new ConflictExecutionResult();
                    result.AddPostEvent(() => sidesToHandle.ForEach(side => this.uiCallbacks.RaiseTrialPeriodChanged(sessionData.SessionId, side, new TrialPeriodChangedData { Result = TrialPeriodOperationResult.Success, Reason = trialPeriodChangeReason!.Value }.ToXmlString())));

                    conflictResolutionResult.Results.Add(result);
                }

                this.Log().Info("HandleTrialPeriodDataAsync: Trial period data updated for session " + sessionData.SessionId);
            }
            catch (Exception e)
            {
                this.Log().Error("HandleTrialPeriodDataAsync: Setting trial period data failed for session " + sessionData.SessionId, e);
                throw;
            }

            // Sets the period on every side in parallel, stores each returned value in that side's
            // selection and marks the session unsaved. Returns true only when no side returned
            // null; the cases above call it only when some side matched.
            async Task<bool> UpdateInstrumentsTrialPeriod(TrialPeriod period)
            {
                var result = await Task.WhenAll(sidesToHandle.Select(async side =>
                {
                    var data = await this.demoFlexService.SetTrialPeriodAsync(mediumConnectionSession, side, period).ConfigureAwait(false);
                    if (data != null)
                    {
                        sessionData.InstrumentSelection.Value(side).TrialPeriodData = data;
                        sessionData.IsSaved = false;
                    }

                    return data;
                })).ConfigureAwait(false);

                return result.All(r => r != null);
            }
        }

        /// <summary>
        /// Order: spoken notifications, adaptation manager progress read and then validated,
        /// battery status, core dump info, then data logging counters for generation 6.0 or later
        /// or memory session data below it.
        /// </summary>
        private async Task ReadAdditionalInstrumentDataAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] successfullyConnectedSides)
        {
            this.Log().Info("ReadAdditionalInstrumentData: Additional data are read on {0}", successfullyConnectedSides.ToDebugString());

            await HandleSpokenNotificationsAsync(sessionData, mediumConnectionSession, successfullyConnectedSides);
            await this.fittingManagerFacade.ReadAdaptationManagerProgressAsync(sessionData, mediumConnectionSession, successfullyConnectedSides).ConfigureAwait(false);
            this.connectSpecificUtilities.ValidateAdaptationManagerProgress(sessionData);
            await this.ReadBatteryStatus(sessionData.InstrumentSelection, mediumConnectionSession, successfullyConnectedSides).ConfigureAwait(false);
            await this.ReadCoreDumpFlowInfo(sessionData, mediumConnectionSession, successfullyConnectedSides).ConfigureAwait(false);

            // The first selected instrument decides the generation for all sides; First throws if
            // the selection is empty.
            if (sessionData.InstrumentSelection.AsEnumerable().First()
                .IsGenerationOrLater(new Version(6, 00)))
            {
                await this.fittingManagerFacade.ReadDataLoggingCountersAsync(sessionData, mediumConnectionSession, successfullyConnectedSides).ConfigureAwait(false);
            }
            else
            {
                await this.fittingManagerFacade.ReadMemorySessionDataAsync(sessionData, mediumConnectionSession, successfullyConnectedSides).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Skipped when the first selected instrument is below generation 7.2, the feature toggle
        /// is off, or the connection string contains "Emulator". It only acts when a firmware
        /// upgrade recorded package info: sides whose recorded package differs from the instrument
        /// are updated and reread, then the recorded data is removed and conflicts rediscovered,
        /// even when no side needed an update.
        /// </summary>
        private async Task HandleSpokenNotificationsAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] successfullyConnectedSides)
        {
            if (!sessionData.InstrumentSelection.AsEnumerable().First().IsGenerationOrLater(new Version(7, 2)) || !this.queryFeatureTogglesConfiguration.IsEnabled(FeatureName.SpokenNotification))
            {
                return;
            }

            if (mediumConnectionSession.MediumConnectionString.Contains("Emulator"))
            {
                return;
            }

            SpokenNotificationPackages spoNoPackagesInfoFromFwUpgradeTemporaryData = this.spokenNotificationEngine.FwUpgradeTemporaryDataHandler.GetLanguagePackageInfoFromFwTemporaryData(sessionData);
            if (spoNoPackagesInfoFromFwUpgradeTemporaryData != null)
            {
                SpokenNotificationPackages spoNoPackagesInInstrument = await this.spokenNotificationEngine.ReadLanguagePackageInfoAsync(sessionData, mediumConnectionSession, successfullyConnectedSides).ConfigureAwait(false);
                // A side is updated only when a package was recorded for it and it differs from
                // what the instrument reports; equal packages are left alone.
                StrictSide[] sidesToUpdate = successfullyConnectedSides.Where(side => spoNoPackagesInfoFromFwUpgradeTemporaryData.Value(side) != null && !spoNoPackagesInfoFromFwUpgradeTemporaryData.Value(side).Equals(spoNoPackagesInInstrument.Value(side))).ToArray();
                if (sidesToUpdate.Any())
                {
                    var dduSides = sidesToUpdate.Select(side => mediumConnectionSession.ConnectionState.Value(side).CommunicationPort).ToArray();
                    var completionSource = new TaskCompletionSource<object>();
                    var updateCallbacks = this.spokenNotificationDduCallbacksFactory(mediumConnectionSession.MediumConnectionId, dduSides, completionSource);

                    foreach (StrictSide side in sidesToUpdate)
                    {
                        SpokenNotificationPackageInformation recordedSideData = spoNoPackagesInfoFromFwUpgradeTemporaryData.Value(side);
                        // Starts the update on each side with the shared callbacks; completion is
                        // awaited once for all sides below.
                        this.spokenNotificationEngine.UpdateLanguagePackage(sessionData, mediumConnectionSession, updateCallbacks, side, recordedSideData.Language, recordedSideData.SpeakerType);
                    }

                    // Waits until the completion source handed to the callbacks is completed, then
                    // rereads only the updated sides.
                    await completionSource.Task.ConfigureAwait(false);
                    await this.spokenNotificationEngine.ReadLanguagePackageInfoAsync(sessionData, mediumConnectionSession, sidesToUpdate).ConfigureAwait(false);
                }

                this.spokenNotificationEngine.FwUpgradeTemporaryDataHandler.RemoveFwUpgradeTemporaryData(sessionData);
                this.spokenNotificationEngine.DiscoverSpokenNotificationConflicts(sessionData);
            }
        }

        /// <summary>
        /// A generation the model cannot report compares as 0.0. Example: generation 7.2 against
        /// 6.1 gives true, against 7.3 false.
        /// </summary>
        private bool IsGenerationOrLater(HipcConfiguration instrumentId, int majorVersion, int minorVersion = 0)
        {
            return (this.queryHipcModel.GetVersionInformation(instrumentId.ToHearingDeviceConfiguration()).Generation ?? new Version()) >= new Version(majorVersion, minorVersion);
        }

        /// <summary>
        /// Reads battery level and lifespan for connected rechargeable sides, storing a lifespan
        /// missing from the instrument as zeros. A cancelled side returns to Connecting with
        /// Unavailable persistence. Charging state is reset for both sides on each call, then
        /// refreshed for rechargeable sides of generation 7.0 or later; a failure there is logged
        /// and not rethrown.
        /// </summary>
        private async Task ReadBatteryStatus(Sideable<InstrumentSelectionData> selectedInstruments, MediumConnectionSession mediumConnectionSession, StrictSide[] successfullyConnectedSides)
        {
            mediumConnectionSession.BatteryLevel ??= new Sideable<int>();
            mediumConnectionSession.BatteryLifespan ??= new Sideable<BatteryLifespan>();

            var sidesWithRechargeableInstruments = successfullyConnectedSides.Where(side => selectedInstruments.Value(side).InstrumentKey.IsRechargeable()).ToArray();
            foreach (StrictSide side in sidesWithRechargeableInstruments)
            {
                string mediumConnectionId = mediumConnectionSession.MediumConnectionId;
                string communicationPort = mediumConnectionSession.ConnectionState.Value(side).CommunicationPort;
                try
                {
                    int batteryLevel = await this.utilityManager.GetBatteryLevelAsync(mediumConnectionId, communicationPort).ConfigureAwait(false);
                    mediumConnectionSession.BatteryLevel.Assign(side, batteryLevel);
                    var batteryLifespan = await this.utilityManager.GetBatteryLifespanAsync(mediumConnectionId, communicationPort).ConfigureAwait(false);
                    var updatedValue = new BatteryLifespan { Lifespan = batteryLifespan?.Lifespan ?? 0, LifespanThreshold = batteryLifespan?.LifespanThreshold ?? 0 };
                    mediumConnectionSession.BatteryLifespan.Assign(side, updatedValue);
                }
                catch (OperationCanceledException)
                {
                    this.Log().Error("{0} failed on {1} side for session: {2}", nameof(this.ReadBatteryStatus), side.ToString(), mediumConnectionSession.FittingSessionId);
                    UpdateSidesState(
                        mediumConnectionSession.ConnectionState,
                        new[] { side },
                        InstrumentConnectionStatus.Connecting,
                        InstrumentPersistenceStatus.Unavailable,
                        FlushStatus.Unknown);
                }
            }

            // Replaced, not merged, so non-rechargeable or older sides keep a default charging
            // state.
            mediumConnectionSession.BatteryChargingState = new Sideable<BatteryChargingState>
            {
                Left = new BatteryChargingState(),
                Right = new BatteryChargingState()
            };

            var sidesPostGen7WithCharging = sidesWithRechargeableInstruments.Where(side => selectedInstruments.Value(side).IsGenerationOrLater(new Version(7, 0))).ToArray();
            if (sidesPostGen7WithCharging.Any())
            {
                try
                {
                    await this.batteryUtlServiceFacade.UpdateBatteryChargingStateAsync(mediumConnectionSession, sidesPostGen7WithCharging, null).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    this.Log().Error("ReadBatteryStatus: failed to update battery charging state for session " + mediumConnectionSession.FittingSessionId, e);
                }
            }
        }

        /// <summary>
        /// For each connected side, reads the core dump status kept in the session's temporary
        /// data, lets the reader update it from the instrument, preferences and version data, and
        /// stores it back under the same key. A cancelled side returns to Connecting with
        /// Unavailable persistence.
        /// </summary>
        private async Task ReadCoreDumpFlowInfo(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] successfullyConnectedSides)
        {
            foreach (var side in successfullyConnectedSides)
            {
                try
                {
                    var instrument = sessionData.InstrumentSelection.Value(side);
                    var configuration = instrument.InstrumentKey;
                    var readingInformation = (CoreDumpReadingStatus)sessionData.TemporaryData.GetGeneralValue(
                        side,
                        "CoreDumpReadingStatusTemporaryKey");

                    readingInformation = await this.coreDumpLoggingReader.UpdateCoreDumpStatusAsync(
                                         readingInformation,
                                         mediumConnectionSession.MediumConnectionId,
                                         mediumConnectionSession.ConnectionState.Value(side).CommunicationPort,
                                         mediumConnectionSession.EnableCoreDumpQuerying,
                                         sessionData.HcpPreferences.InstrumentErrorLoggingEnabled,
                                         configuration.ReleasePackageVersionFull(),
                                         configuration.ProductModel(),
                                         instrument.SerialNumber).ConfigureAwait(false);

                    sessionData.TemporaryData.SetGeneralValue(
                        readingInformation,
                        side,
                        "CoreDumpReadingStatusTemporaryKey");
                }
                catch (OperationCanceledException)
                {
                    this.Log().Error("{0} failed on {1} side for session: {2}", nameof(this.ReadCoreDumpFlowInfo), side.ToString(), sessionData.SessionId);
                    UpdateSidesState(
                        mediumConnectionSession.ConnectionState,
                        new[] { side },
                        InstrumentConnectionStatus.Connecting,
                        InstrumentPersistenceStatus.Unavailable,
                        FlushStatus.Unknown);
                }
            }
        }

        /// <summary>
        /// Creates the fitting control state and fitting id container when missing, and the
        /// persisted software version container when missing and any side is given. Each side with
        /// a VersionMigration conflict gets Available persistence, a new fitting id and a copy of
        /// the current software version.
        /// </summary>
        private void MakeUpdatesToApplicationStateNecessaryForConnection(SessionData sessionData, Sideable<InstrumentConnectionState> connectionState, StrictSide[] sidesToConnect)
        {
            sessionData.FittingControlState ??= new FittingControlState();
            sessionData.FittingControlState.FittingId ??= new Sideable<Guid>();

            if (sessionData.PersistedFittingSoftwareVersion == null && sidesToConnect.Any())
            {
                sessionData.PersistedFittingSoftwareVersion = new Sideable<SoftwareVersion>();
            }

            foreach (StrictSide side in sidesToConnect)
            {
                if (connectionState.Value(side).ConnectConflicts.Contains(ConnectConflictType.VersionMigration))
                {
                    connectionState.Value(side).PersistenceStatus = InstrumentPersistenceStatus.Available;
                    sessionData.FittingControlState.FittingId.Assign(side, Guid.NewGuid());
                    sessionData.PersistedFittingSoftwareVersion.Assign(side, sessionData.FittingSoftwareVersion?.Copy());
                }
            }
        }

        /// <summary>
        /// Both sides are assigned from the read set, not only the connected ones.
        /// </summary>
        private static void AssignReadEndUserSettingsToCurrentSessionBlob(SessionData sessionData, Sideable<DictionaryProperty> eusData)
        {
            sessionData.EndUserSettings ??= new Sideable<DictionaryProperty>();
            foreach (StrictSide strictSide in StrictSides.Both)
            {
                sessionData.EndUserSettings.Assign(strictSide, eusData.Value(strictSide));
            }
        }

        /// <summary>
        /// Returns at once when nothing was read. When a connected side is factory-new, session
        /// values are merged into the read blobs, which then replace the session's end-user
        /// settings. It stops there if all connected sides chose Default or AllSessions. Otherwise
        /// it merges shared settings with product registers, queues change events, and hands the
        /// rest to HandleNonSharedEndUserSettings.
        /// </summary>
        private void HandleEndUserSettings(IConnectivitySessionDataTransaction tx, IMediumConnectionSessionTransaction mcTx, Sideable<DictionaryProperty> readEndUserSettings, CombinedResult conflictResolutionResult, StrictSide[] successfullyConnectedSides)
        {
            using (this.loggingSupport.MethodCallScope(mcTx.MediumConnectionSessionId))
            {
                if (readEndUserSettings == null || !readEndUserSettings.Any())
                {
                    return;
                }

                var isFactoryNewHi = new Sideable<bool>();
                // A side counts as factory-new only if it connected in this flow and has a
                // FactorySettings conflict.
                isFactoryNewHi.Left = IsSideConnected(successfullyConnectedSides, StrictSide.Left) && IsFactoryNewHi(mcTx.Session.ConnectionState, StrictSide.Left);
                isFactoryNewHi.Right = IsSideConnected(successfullyConnectedSides, StrictSide.Right) && IsFactoryNewHi(mcTx.Session.ConnectionState, StrictSide.Right);

                if (isFactoryNewHi.Any(isFactoryNew => isFactoryNew) && tx.Session.EndUserSettings != null)
                {
                    foreach (StrictSide sidewhichIsFactoryNew in tx.Session.EndUserSettings.StrictSides())
                    {
                        DictionaryProperty sourceEusToMerge = readEndUserSettings.Value(sidewhichIsFactoryNew);
                        if (sourceEusToMerge == null)
                        {
                            continue;
                        }

                        // Arguments are (source, target): the session's existing values are copied
                        // into the freshly read blob, so a factory-new instrument takes over what
                        // the session held.
                        this.MergeEndUserSettingBlobWithExistingSession(tx.Session.EndUserSettings.Value(sidewhichIsFactoryNew), sourceEusToMerge);
                    }
                }

                AssignReadEndUserSettingsToCurrentSessionBlob(tx.Session, readEndUserSettings);

                // With no connected sides both checks are true, since All over an empty array is
                // true, so the method returns here.
                if (IsAllConnectedSidesSettingSelection(conflictResolutionResult, successfullyConnectedSides, SettingSelection.Default) || IsAllConnectedSidesSettingSelection(conflictResolutionResult, successfullyConnectedSides, SettingSelection.AllSessions))
                {
                    return;
                }

                bool sharedEndUserSettingsReadSuccessfully = false;
                // Shared settings are validated only when both sides are selected and both
                // connected in this flow.
                if (tx.Session.InstrumentSelection.HasBoth()
                    && IsSideConnected(successfullyConnectedSides, StrictSide.Left, StrictSide.Right))
                {
                    sharedEndUserSettingsReadSuccessfully = this.sharedEndUserSettingsUtility.ValidateSharedEndUserSettings(tx.Session);
                }

                var sidesToBeCleared = this.GetSidesToClearEus(tx.Session, conflictResolutionResult, successfullyConnectedSides, mcTx);

                var changedEUS = new List<ChangedEndUserSetting>();
                foreach (var strictSide in tx.Session.InstrumentSelection.StrictSides())
                {
                    if (!sidesToBeCleared.Contains(strictSide))
                    {
                        // The value is true when the side is not among the connected sides.
                        var isSideConnected = !IsSideConnected(successfullyConnectedSides, strictSide);
                        changedEUS.AddRange(this.sharedEndUserSettingsUtility.MergeSharedEndUserSettingsWithProdRegs(tx.Session, strictSide, isFactoryNewHi, isSideConnected));
                    }
                }

                if (sharedEndUserSettingsReadSuccessfully)
                {
                    tx.Session.IsSaved = false;
                }

                if (changedEUS.Any())
                {
                    tx.Session.IsSaved = false;
                    var executionResult = new ConflictExecutionResult();

                    string sessionSessionId = tx.Session.SessionId;

                    // MO-45266 Issue identified where RaiseEndUserSettingsChanged is called multiple times for Indicator setting.
                    // The following list of units which should raise the event only oncce has maintained only for indicator setting for now.
                    var unitsThatTriggerEventsOnlyOnce = new List<string> { "IndicatorSEUS" };

                    foreach (var unit in unitsThatTriggerEventsOnlyOnce)
                    {
                        if (changedEUS.Any(x => x.UnitName == unit))
                        {
                            var changedUnitSides = changedEUS.Where(x => x.UnitName == unit).Select(x => x.Side).Distinct().ToArray();
                            executionResult.AddPostEvent(() => this.uiCallbacks.RaiseEndUserSettingsChanged(sessionSessionId, changedUnitSides, null, null, unit));
                            conflictResolutionResult.Results.Add(executionResult);
                        }
                    }

                    // Other changes are grouped by setting name, so one event carries both sides'
                    // new values. Example: Volume changed on Left to "5" and Right to "6" gives
                    // sides [Left, Right] with those values.
                    foreach (var changedEndUserSetting in changedEUS.Where(x => !unitsThatTriggerEventsOnlyOnce.Contains(x.UnitName)).GroupBy(changedEndUserSetting => changedEndUserSetting.SettingName))
                    {
                        var changedSides = changedEndUserSetting.Select(x => x.Side).ToArray();
                        var newValue = new Sideable<string>
                        {
                            Left = changedEndUserSetting.SingleOrDefault(setting => setting.Side == StrictSide.Left)?.NewValue,
                            Right = changedEndUserSetting.SingleOrDefault(setting => setting.Side == StrictSide.Right)?.NewValue
                        };

                        var unitName = changedEndUserSetting.First().UnitName;

                        executionResult.AddPostEvent(() => this.uiCallbacks.RaiseEndUserSettingsChanged(sessionSessionId, changedSides, changedEndUserSetting.Key, newValue, unitName));
                        conflictResolutionResult.Results.Add(executionResult);
                    }
                }

                var sessionEndUSerSettings = tx.Session.EndUserSettings;
                // An end-user settings container with no side is replaced by null, and non-shared
                // settings are not processed.
                if (sessionEndUSerSettings != null && !sessionEndUSerSettings.Any())
                {
                    tx.Session.EndUserSettings = null;
                    return;
                }

                this.HandleNonSharedEndUserSettings(tx.Session, conflictResolutionResult, sessionEndUSerSettings, sidesToBeCleared);
            }
        }

        /// <summary>
        /// For each side not being cleared, reads the mic_eq values of situations 1 to 4 and turns
        /// them into sound equalizer data for the matching program slot. Each value becomes
        /// round(value × 0.1881). Example: 50 gives 9.405, stored as 9; 2 gives 0.3762, stored as
        /// 0. Any non-zero result logs a usage event and queues a SoundEqualizer change event.
        /// </summary>
        private void HandleNonSharedEndUserSettings(SessionData sessionData, CombinedResult conflictResolutionResult, Sideable<DictionaryProperty> sessionEndUserSettings, StrictSide[] sidesToBeCleared)
        {
            var soundEqualizerData = new Sideable<List<SoundEqualizerData>>();

            var eqValueChanged = false;

            var prodRegs = sessionData.HISystemConfiguration.HIProdRegs;

            foreach (var side in sessionEndUserSettings.StrictSides())
            {
                if (sidesToBeCleared.Contains(side))
                {
                    continue;
                }

                // Only sides processed here get a list; skipped sides reach
                // AssignNonSharedEndUserDataToSession without one.
                soundEqualizerData.Assign(side, new List<SoundEqualizerData>());

                var infomicPath = prodRegs.Value(side).GeneralUnits
                    .SingleOrDefault(unit => unit.Name == "ProgramInfo")?.StringValue;

                var endUserSettings = sessionEndUserSettings.Value(side);

                var situations = new[]{
                    new {id = "situation_1", programSlot = ProgramSlot.Program1, infomicProdRegId = "InfoMicPathOnP1"},
                    new {id = "situation_2", programSlot = ProgramSlot.Program2, infomicProdRegId = "InfoMicPathOnP2"},
                    new {id = "situation_3", programSlot = ProgramSlot.Program3, infomicProdRegId = "InfoMicPathOnP3"},
                    new {id = "situation_4", programSlot = ProgramSlot.Program4, infomicProdRegId = "InfoMicPathOnP4"}
                };

                foreach (var data in situations) // Get eqs for all situation
                {
                    // A situation is used only if its program slot has a program setup on this
                    // side.
                    var programSetup = sessionData.InstrumentSelection.Value(side).Programs[data.programSlot.ToProgramId()];

                    if (programSetup != null && this.TryGetSituationValue(endUserSettings, data.id, "mic_eq", out var value) && value is DictionaryProperty eusDictionaryProperty)
                    {
                        var values = new List<int>();
                        foreach (var eqValue in eusDictionaryProperty.Value)
                        {
                            if (eqValue.Value is IntProperty eq)
                            {
                                var hiValue = (int) Math.Round(eq.Value * 0.1881);
                                values.Add(hiValue);
                                if (hiValue != 0)
                                {
                                    eqValueChanged = true;
                                }
                            }
                            else
                            {
                                this.Log().Error("Failed to parse sound equalizer values from end user settings.");
                            }
                        }

                        var template = new ProgramTemplate { Name = programSetup.ProgramTemplate };
                        var rationale = new Rationale { Name = programSetup.RationaleName };
                        // A missing InfoMic prod reg, or a missing entry for the program, counts
                        // as "On", so the equalizer stays available.
                        var isMicSelectionAllowed = infomicPath?.SingleOrDefault(pi => pi.Name == data.infomicProdRegId)?.Value ?? "On";
                        var isMicEnabled = isMicSelectionAllowed == "On";
                        soundEqualizerData.Value(side).Add(new SoundEqualizerData
                        {
                            Program = data.programSlot,
                            ProgramTemplate = template,
                            Rationale = rationale,
                            Values = values.ToArray(),
                            IsEqualizerAvailable = isMicEnabled
                        });
                    }
                }
            }

            AssignNonSharedEndUserDataToSession(sessionData, soundEqualizerData);

            if (eqValueChanged)
            {
                // The usage event gets copies of the equalizer data rather than the session's own
                // objects.
                var eqData = sessionData.NonSharedEndUserSettings.Select(sideData => sideData?.SoundEqualizerData?.Select(eqData => eqData.Copy()).ToArray());
                this.applicationUsageLogging.TrackEvent(new SoundEqualizerSettingsEvent(sessionData.SessionId, eqData));

                var executionResult = new ConflictExecutionResult();
                string sessionSessionId = sessionData.SessionId;
                executionResult.AddPostEvent(() => this.uiCallbacks.RaiseEndUserSettingsChanged(sessionSessionId, null, "SoundEqualizer", null, string.Empty));
                conflictResolutionResult.Results.Add(executionResult);
            }
        }

        /// <summary>
        /// Looks up endUserSettings["situation"][situationId][propertyName] and returns its "value"
        /// entry; any missing dictionary level returns false with a null value.
        /// </summary>
        private bool TryGetSituationValue(DictionaryProperty endUserSettings, string situationId, string propertyName, out PropertyBase value)
        {
            DictionaryProperty eusSituationProperties;
            DictionaryProperty eusIdForSituationId;
            DictionaryProperty eusMicEqPropertyForSituationId;

            if (endUserSettings.TryGetValue("situation", out eusSituationProperties) &&
                eusSituationProperties.TryGetValue(situationId, out eusIdForSituationId) &&
                eusIdForSituationId.TryGetValue(propertyName, out eusMicEqPropertyForSituationId))
            {
                value = eusMicEqPropertyForSituationId["value"];
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Replaces both sides with new NonSharedEndUserSettings that hold only the equalizer data,
        /// so other values in the previous objects are not kept. A side without a list gets null.
        /// </summary>
        private static void AssignNonSharedEndUserDataToSession(
            SessionData sessionData,
            Sideable<List<SoundEqualizerData>> soundEqualizerData)
        {
            var data = sessionData.NonSharedEndUserSettings ?? (sessionData.NonSharedEndUserSettings = new Sideable<NonSharedEndUserSettings>());

            foreach (StrictSide strictSide in StrictSides.Both)
            {
                data.Assign(strictSide, new NonSharedEndUserSettings());
                data.Value(strictSide).SoundEqualizerData = soundEqualizerData?.Value(strictSide)?.ToArray();
            }
        }

        /// <summary>
        /// True for an empty side list; a side without a decision never matches the choice.
        /// </summary>
        private static bool IsAllConnectedSidesSettingSelection(CombinedResult conflictResolutionResult, StrictSide[] successfullyConnectedSides, SettingSelection settingSelectionChoice)
        {
            return successfullyConnectedSides.All(side => conflictResolutionResult?.Decision?.SideDecisions.Value(side)?.Source == settingSelectionChoice);
        }

        /// <summary>
        /// A side without a decision is left out, whatever choice is asked for.
        /// </summary>
        private static StrictSide[] GetConnectedSidesWithSettingChoice(CombinedResult conflictResolutionResult, StrictSide[] successfullyConnectedSides, SettingSelection settingSelectionChoice)
        {
            return successfullyConnectedSides.Where(side => conflictResolutionResult?.Decision?.SideDecisions.Value(side)?.Source == settingSelectionChoice).ToArray();
        }

        /// <summary>
        /// Copies values from source into target recursively when both have the same runtime type
        /// and name. Dictionaries recurse key by key; a source key missing in the target is logged
        /// and skipped, and target keys absent from the source keep their values. An unknown
        /// property type is logged and nothing is copied.
        /// </summary>
        private void MergeEndUserSettingBlobWithExistingSession(PropertyBase source, PropertyBase target)
        {
            Type sessionType = source.GetType();
            if (sessionType != target.GetType())
            {
                this.Log().Warn("*EndUserSettings*: Types do not match and cannot be merged.");
                return;
            }

            if (source.Name != target.Name)
            {
                return;
            }

            switch (source)
            {
                case DictionaryProperty dictionaryProperty:
                    {
                        if ((target as DictionaryProperty) is DictionaryProperty tgtDictProp)
                        {
                            foreach (EusEntry property in dictionaryProperty.Value)
                            {
                                if (tgtDictProp.TryGetValue(property.Key, out PropertyBase tgtProp))
                                {
                                    this.MergeEndUserSettingBlobWithExistingSession(property.Value, tgtProp);
                                }
                                else
                                {
                                    this.Log().Warn($"*EndUserSettings*: Source end user settings blob contained entry which was not in target: {property.Key}");
                                }
                            }
                        }

                        break;
                    }

                case IntProperty intProperty:
                    if ((target as IntProperty) is IntProperty intProperyFromCachedSessionData)
                    {
                        intProperyFromCachedSessionData.Value = intProperty.Value;
                    }

                    break;
                case StringProperty stringProperty:
                    if ((target as StringProperty) is StringProperty strProperyFromCachedSessionData)
                    {
                        strProperyFromCachedSessionData.Value = stringProperty.Value;
                    }

                    break;
                case DoubleProperty doubleProperty:
                    if ((target as DoubleProperty) is DoubleProperty doubleProperyFromCachedSessionData)
                    {
                        doubleProperyFromCachedSessionData.Value = doubleProperty.Value;
                    }

                    break;
                case BooleanProperty booleanProperty:
                    if ((target as BooleanProperty) is BooleanProperty boolProperyFromCachedSessionData)
                    {
                        boolProperyFromCachedSessionData.Value = booleanProperty.Value;
                    }

                    break;
                case VectorDoubleProperty vectorProperty:
                    if ((target as VectorDoubleProperty) is VectorDoubleProperty vectorDoubleProperyFromCachedSessionData)
                    {
                        vectorDoubleProperyFromCachedSessionData.Value = vectorProperty.Value;
                    }

                    break;
                case MatrixDoubleProperty matrixProperty:
                    if ((target as MatrixDoubleProperty) is MatrixDoubleProperty matrixDoubleProperyFromCachedSessionData)
                    {
                        matrixDoubleProperyFromCachedSessionData.Value = matrixProperty.Value;
                    }

                    break;

                default:
                    {
                        this.Log().Error("*EndUserSettings*: Unknown type: " + sessionType.FullName + " with name: " + source.Name);
                        break;
                    }
            }
        }

        /// <summary>
        /// For each side still Connecting, closes its HI connection on its port and marks it
        /// Unknown, keeping the port. Nothing happens when the medium connection or its write
        /// transaction cannot be found.
        /// </summary>
        private async Task DisconnectConnectingIntruments(string fittingSessionId)
        {
            if (this.mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnectionSession)
                && this.mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionSession.MediumConnectionId, out var mcTx))
            {
                using (mcTx)
                {
                    foreach (var connectionState in mcTx.Session.ConnectionState.AsEnumerable())
                    {
                        if (connectionState.ConnectionStatus == InstrumentConnectionStatus.Connecting)
                        {
                            await this.hiConnectionManager.CloseAsync(mcTx.Session.MediumConnectionId, connectionState.CommunicationPort);
                            connectionState.ConnectionStatus = InstrumentConnectionStatus.Unknown;
                        }
                    }

                    mcTx.Commit();
                }
            }
        }

        private async Task<ConflictDecision> ResolveDetectionConflicts(MediumConnectionSession mediumConnectionSession, IConnectFlowDecisionMaker decisionMaker)
        {
            // Connect info for every side is passed, unlike StartFlow, which limits it to the
            // requested sides.
            Sideable<ConnectInfo> connectInfo = mediumConnectionSession.GetConnectInfo();
            var connectionConflicts = new ConnectionConflicts
            {
                ConnectInfo = connectInfo,
            };
            ConflictDecision resolutionResult = await decisionMaker.GetConflictDecision(mediumConnectionSession.FittingSessionId, connectionConflicts).ConfigureAwait(false);

            // Logs each side's decision as display text, joined with commas.
            this.Log().Debug("ResolveDetectionConflicts returns " + string.Join(", ", resolutionResult.SideDecisions.Select((side, value) => $"{side}: {Utils.ToDisplayString(value)}").AsEnumerable()));

            return resolutionResult;
        }

        /// <summary>
        /// Releases the queue exclusivity while the operation runs so other queued actions can
        /// proceed during a long wait such as a user dialog, then acquires it again before
        /// returning. State read before the call may have changed by the time it returns.
        /// </summary>
        private async Task ExecuteOutOfQueueContext(IQueueExclusivityContext exclusivityContext, Func<Task> operation)
        {
            await exclusivityContext.Release().ConfigureAwait(false);
            await operation().ConfigureAwait(false);
            await exclusivityContext.Acquire().ConfigureAwait(false);
        }

        /// <summary>
        /// Generic form that returns the operation's result after the context is reacquired.
        /// </summary>
        private async Task<T> ExecuteOutOfQueueContext<T>(IQueueExclusivityContext exclusivityContext, Func<Task<T>> operation)
        {
            await exclusivityContext.Release().ConfigureAwait(false);
            var result = await operation().ConfigureAwait(false);
            await exclusivityContext.Acquire().ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Factory-new means the side's connect conflicts include FactorySettings; the conflict
        /// list must be non-null.
        /// </summary>
        private static bool IsFactoryNewHi(Sideable<InstrumentConnectionState> connectionState, StrictSide side)
        {
            return connectionState.Value(side).ConnectConflicts.Contains(ConnectConflictType.FactorySettings);
        }

        /// <summary>
        /// True when any instrument detected on the medium connection is a demo-flex instrument.
        /// </summary>
        private static bool DemoFlexInstrumentConnected(MediumConnectionSession mediumConnectionSession)
        {
            return Utils.GetDetectedInstruments(mediumConnectionSession).Any(instrument => instrument.IsDemoFlexInstrument);
        }
    }
}
