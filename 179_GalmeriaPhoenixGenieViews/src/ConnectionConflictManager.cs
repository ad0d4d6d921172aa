/*
 * Walks a user through the connection conflicts found after instruments are detected, one conflict
 * at a time and in a fixed priority order. ResolveConflicts stores the per-side connect and detect
 * data, resets earlier choices, works out previous-selection data and queues the present conflicts
 * in the order of orderedConflicts before handing control to ProcessConflicts. Each resolver
 * either decides at once or runs a one-window command whose callback marks conflicts solved and
 * re-enters ProcessConflicts, so the flow resumes through callbacks rather than returning.
 * Per-side setting choices pile up through UpdateSelectedSettings, and Decision packs them with
 * the transfer-settings result. Static helpers judge, without any instance state, whether detected
 * instruments can be selected or connected at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.GenieCustomControls.Windows; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.PasswordProtection;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.GenieViews.Controls.RightMenu; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;
// using Galmeria.Phoenix.GenieViews.Infrastructure; // namespace no part holds, nothing of it used

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Gives end-user possibilities to decide on the connection problems which they introduce while using the HIP.
    /// </summary>
    [Export(typeof(ICommonConnectionConflictResolver), typeof(IConnectionConflictManager), IsSingleton = true)]
    public partial class ConnectionConflictManager : IConnectionConflictManager, ICommonConnectionConflictResolver, ILoggable
    {
        // Lazy<T> is required here to break possible dependency cycle
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<ICommandCatalog> commandCatalog;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<ILogging<ConnectionConflictManager>> logging;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IPasswordManager> passwordManager;
        private readonly Lazy<IConnectionConflictHandlersManager> connectionConflictHandlersManager;
        private readonly Lazy<IMenuAndToolBarCommandManager> menuAndToolBarCommandManager;
        private readonly Lazy<IDetectConnectOneWindowActivator> detectConnectOneWindowActivator;
        /// <summary>
        /// Keeps track of which one-window conflicts the user has already seen, so that
        /// WasOneWindowConflictAlreadyPresented can skip showing them again.
        /// </summary>
        private readonly Lazy<IOneWindowConflictResolutionHelper> oneWindowConflictResolutionHelper;

        /// <summary>
        /// Fitting session passed to the last ResolveConflicts call; instrument snapshots are read
        /// for it and it is sent in ConnectionConflictsResolvedEvent.
        /// </summary>
        private string sessionId;
        private Sideable<DetectInformation> detectInfo;
        /// <summary>
        /// Null after each ResolveConflicts until UpdateSelectedSettings first runs; Decision turns
        /// null or missing sides into SettingSelection.None.
        /// </summary>
        private Sideable<SettingSelection> selectedSettings;
        /// <summary>
        /// Reset to null by ResolveConflicts; Decision logs an error if it is set while no side
        /// chose TransferSettings.
        /// </summary>
        private object transferSettingsDecisionResult;
        /// <summary>
        /// Computed once per ResolveConflicts and shared by the settings decisions and the
        /// select-settings command input.
        /// </summary>
        private PreviousSelectionData previousSelectionData;

        /// <summary>
        /// Ordered queue of this run's pending conflicts, filled by SetupOrderedConflictsToSolve;
        /// its head is the next conflict, and NotifyConflictsResolved needs it empty.
        /// </summary>
        private IList<ConnectConflictType> conflictsToResolve;

        // there is an checkbox before showing SelectedInstrumentsConflict so conflict should not be shown if user doesn't want this
        // so please remember to add here new conflicts taking this checkbox into account
        private readonly ConnectConflictType[] orderedConflicts =
        {
            // Multi-Connect connections
            ConnectConflictType.HaveUnacceptableMulti,
            ConnectConflictType.HaveMulti,

            // Cannot measure only partial instrument
            ConnectConflictType.BothPartial,

            // Incompatible Transducer
            ConnectConflictType.MountWrongSide,
            ConnectConflictType.PoorConnection,
            ConnectConflictType.SoftwareNotMatchInstrument,
            ConnectConflictType.SoftwareNotLatest,

            // Database Connectivity
            ConnectConflictType.LosingIntranetConnection,
            ConnectConflictType.SqliteNotMatching,
            ConnectConflictType.LowBattery,
            ConnectConflictType.FlexNoLicense,
            ConnectConflictType.FlexNoModule,
            ConnectConflictType.FlexNoEtherCan,
            ConnectConflictType.BypassModeConnected,

            // "Do you wish to continue?"
            ConnectConflictType.DifferentAcousticsModel,

            // BCE in technical state
            ConnectConflictType.InTechnicalState,

            // Different ACU Settings Version
            ConnectConflictType.OldSettingsVersion,

            // Settings from different source
            ConnectConflictType.HiInstrumentWithFactory,
            ConnectConflictType.HiInstrumentWithDifferentPreviousSelection,
            ConnectConflictType.HiInstrumentWithDifferentAudioGram,
            ConnectConflictType.Hi3InstrumentWithNonClinicalPreviousSelection,
            ConnectConflictType.OldInstrument,
            ConnectConflictType.IncompleteAccessory,
            ConnectConflictType.SameSerialNumber,

            // Question for option L
            ConnectConflictType.PartialHi3InstrumentWithSameSerialNumber,

            // One window conflicts (in this giant soup for backward compatibility)
            ConnectConflictType.DifferentSerialNumber,
            ConnectConflictType.MultiConnectionMeasureNotAllowed
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionConflictManager"/> class.
        /// </summary>
        [ImportingConstructor] // the composition takes the constructor marked so
        public ConnectionConflictManager(
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<ICommandCatalog> commandCatalog,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ILogging<ConnectionConflictManager>> logging,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISessionManager> sessionManager,
            Lazy<IPasswordManagerFactory> passwordManagerFactory,
            Lazy<IConnectionConflictHandlersManager> connectionConflictHandlersManager,
            Lazy<IMenuAndToolBarCommandManager> menuAndToolBarCommandManager,
            [Instance("NonBlinkingDetectConnectOneWindowActivator")] Lazy<IDetectConnectOneWindowActivator> detectConnectOneWindowActivator, // both activators are exported by name; the one its peers (ConnectionModule, CommunicationErrorSupport) take
            Lazy<IOneWindowConflictResolutionHelper> oneWindowConflictResolutionHelper)
        {
            // Only the Lazy wrappers are stored; no Value is read here, so no dependency is built
            // while this singleton is constructed.
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.confirmationService = confirmationService;
            this.commandCatalog = commandCatalog;
            this.eventAggregator = eventAggregator;
            this.menuAndToolBarCommandManager = menuAndToolBarCommandManager;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.logging = logging;
            this.temporarySessionManager = temporarySessionManager;
            this.transferSettingsSourceSession = transferSettingsSourceSession;
            this.fittingSupport = fittingSupport;
            this.sessionManager = sessionManager;
            // The password manager is made by the factory on first use of passwordManager.Value,
            // not at construction.
            this.passwordManager = new Lazy<IPasswordManager>(() => passwordManagerFactory.Value.CreatePasswordManager());
            this.connectionConflictHandlersManager = connectionConflictHandlersManager;
            this.detectConnectOneWindowActivator = detectConnectOneWindowActivator;
            this.oneWindowConflictResolutionHelper = oneWindowConflictResolutionHelper;
        }

        /// <inheritdoc />
        public ILogging Logging => logging?.Value;

        /// <inheritdoc />
        public Sideable<ConnectInfo> ConnectionInfo { get; private set; }

        /// <inheritdoc />
        public void ResolveConflicts(string fittingSessionId, Sideable<ConnectInfo> connectInfo, Sideable<DetectInformation> newDetectInfo)
        {
            // Each call starts a new resolution run and overwrites the state left by the previous
            // one.
            sessionId = fittingSessionId;
            ConnectionInfo = connectInfo;
            detectInfo = newDetectInfo;
            // Choices and the transfer-settings result from an earlier run are cleared so Decision
            // cannot report them for this run.
            selectedSettings = null;
            transferSettingsDecisionResult = null;

            // flag to have information if entertainment is/was in the system
            var isEntertainment = menuAndToolBarCommandManager.Value.IsAvailable("MenuAndToolBar.Connect");

            // This is needed in case no fitting exists and we don't know yet to which session
            // it will be assigned in the next step to support show instruments popup. When creating
            // fitting this temporary session will be cleared
            var targetSessionId = isEntertainment ? sessionId : temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.PreviousSelection);

            // Non-entertainment source keys come from the session's current instrument selection;
            // entertainment keys come from the newly detected instruments. For example, with
            // entertainment available the left key takes detectInfo.Left.InstrumentKey and ignores
            // the snapshot.
            var transferSettingsSettingsSourceState = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
            var transferSettingsSettingsSourceInformation = new Sideable<InstrumentKey>
            {
                Left = new InstrumentKey
                {
                    InstrumentId = !isEntertainment ? transferSettingsSettingsSourceState?.Left?.InstrumentId : detectInfo.Left?.InstrumentKey,
                    SmartSpeakerModuleData = !isEntertainment ? transferSettingsSettingsSourceState?.Left?.SmartSpeakerModuleData : detectInfo.Left?.SmartSpeakerModuleData
                },
                Right = new InstrumentKey
                {
                    InstrumentId = !isEntertainment ? transferSettingsSettingsSourceState?.Right?.InstrumentId : detectInfo.Right?.InstrumentKey,
                    SmartSpeakerModuleData = !isEntertainment ? transferSettingsSettingsSourceState?.Right?.SmartSpeakerModuleData : detectInfo.Right?.SmartSpeakerModuleData
                }
            };

            // Counts only in entertainment; then it is true if a smart-speaker-module exchange
            // conflict exists or either source key has such a module.
            bool smartSpeakerModulePresent = isEntertainment && (
                                                 connectInfo.HasConflict(ConnectConflictType.SmartSpeakerModuleExchange)
                                                 || transferSettingsSettingsSourceInformation.Any(InstrumentFeatures.HasSmartSpeakerModule));

            // Must run before the queue is built and processed, since the settings resolvers read
            // previousSelectionData.
            previousSelectionData = transferSettingsSourceSession.Value.GetPreviousSelectionData(
                targetSessionId, transferSettingsSettingsSourceInformation, smartSpeakerModulePresent);

            // The queue has to exist before ProcessConflicts, which starts the first resolver.
            SetupOrderedConflictsToSolve();

            ProcessConflicts();
        }

        /// <inheritdoc />
        public void UpdateSelectedSettings(Sideable<SettingSelection> newSelectedSettings)
        {
            // Created lazily with both sides at None, so a call for one side still leaves a valid
            // value for the other.
            if (selectedSettings == null)
            {
                selectedSettings = new Sideable<SettingSelection>
                {
                    Left = SettingSelection.None,
                    Right = SettingSelection.None
                };
            }

            // None never overwrites an existing choice; passing Left=FactorySettings, Right=None
            // after Right=SessionSettings keeps Right as SessionSettings.
            if (newSelectedSettings.Left != SettingSelection.None)
            {
                selectedSettings.Left = newSelectedSettings.Left;
            }

            if (newSelectedSettings.Right != SettingSelection.None)
            {
                selectedSettings.Right = newSelectedSettings.Right;
            }
        }

        public ConflictDecision Decision()
        {
            // With selectedSettings null every side counts as not TransferSettings, so a set
            // result is logged as inconsistent; the decision is still returned unchanged.
            if (ConnectionInfo.StrictSides().All(side => selectedSettings?.Value(side) != SettingSelection.TransferSettings) && transferSettingsDecisionResult != null)
            {
                this.Log().Error($"When resolving session {fittingSupport.Value.SessionId} conflicts TS decision value was set, while it has not been selected as selected resolution.");
            }

            // Missing selections become SettingSelection.None per side, so callers always get both
            // sides filled.
            return new ConflictDecision
            {
                SideDecisions = new Sideable<SideDecision>
                {
                    Left = new SideDecision
                    {
                        Source = selectedSettings?.Left ?? SettingSelection.None
                    },
                    Right = new SideDecision
                    {
                        Source = selectedSettings?.Right ?? SettingSelection.None
                    }
                },
                TransferSettingsDecisionResult = transferSettingsDecisionResult
            };
        }

        /// <summary>
        /// Check whether selected instrument can be measured or not
        /// </summary>
        /// <param name="connectInfo">Connect information for an instrument</param>
        /// <param name="detectInfo">Detection data for an instrument</param>
        /// <returns>true if selected instrument can be measured</returns>
        public static Sideable<bool> CanInstrumentBeSelected(ConnectInfo connectInfo, DetectInformation detectInfo)
        {
            // True only when detection data exists and the instrument is not legacy; when
            // detectInfo is null it is false, so the && chains below never read
            // detectInfo.CanSwapInstrumentSide.
            bool isInstrumentLegacy = detectInfo != null && !detectInfo.IsLegacyInstrument;
            bool hasUnresolvableConflicts = HasUnresolvableConflicts(connectInfo, detectInfo);
            var proposedSide = detectInfo?.ProposedSide;

            // A side is allowed if it is the proposed side or the instrument can swap sides; for
            // example ProposedSide Left with no swapping gives Left=true, Right=false.
            return new Sideable<bool>
            {
                Left = isInstrumentLegacy && !hasUnresolvableConflicts && (proposedSide == StrictSide.Left || detectInfo.CanSwapInstrumentSide),
                Right = isInstrumentLegacy && !hasUnresolvableConflicts && (proposedSide == StrictSide.Right || detectInfo.CanSwapInstrumentSide)
            };
        }

        /// <summary>
        /// Check if any of the instruments has unresolvable conflicts or is a legacy instrument, which means no connection
        /// will be possible.
        /// </summary>
        /// <param name="connectInfo">Connect information for instruments</param>
        /// <param name="detectInfo">Detection data for instruments</param>
        /// <returns>true if there is a possibility to connect to instruments</returns>
        public static bool CanContinueWithInstruments(Sideable<ConnectInfo> connectInfo, Sideable<DetectInformation> detectInfo)
        {
            // A side counts only if it was detected and is neither legacy nor a partial
            // instrument.
            var leftSideOk = detectInfo.HasSide(StrictSide.Left) && !detectInfo.Left.IsLegacyInstrument && !detectInfo.Left.IsPartialPhoenixInstrument;
            var rightSideOk = detectInfo.HasSide(StrictSide.Right) && !detectInfo.Right.IsLegacyInstrument && !detectInfo.Right.IsPartialPhoenixInstrument;

            // Either side's unresolvable conflicts block the whole connection, even when the other
            // side is fine.
            bool hasUnresolvableConflicts = HasUnresolvableConflicts(connectInfo?.Left, detectInfo?.Left) || HasUnresolvableConflicts(connectInfo?.Right, detectInfo?.Right);

            // One usable side is enough; a legacy left and a good right with no unresolvable
            // conflicts gives true.
            return (leftSideOk || rightSideOk) && !hasUnresolvableConflicts;
        }

        /// <summary>
        /// Mounting on the wrong side can't be resolved when detection data is missing or the
        /// instrument can't swap sides; with no connect info it is false.
        /// </summary>
        private static bool HasUnresolvableWrongSideConflict(ConnectInfo connectInfo, DetectInformation detectInfo)
        {
            return connectInfo != null
                   && connectInfo.HasConflict(ConnectConflictType.MountWrongSide)
                   && (detectInfo == null || !detectInfo.CanSwapInstrumentSide);
        }

        /// <summary>
        /// Called before each resolver that shows a one-window step or moves on, so the
        /// entertainment view is closed first.
        /// </summary>
        private void CloseEntertainmentView()
        {
            this.Log().Debug(nameof(CloseEntertainmentView));
            eventAggregator.Value.Publish(new ForceCloseEntertainmentEvent());
        }

        private void SetupOrderedConflictsToSolve()
        {
            // Where keeps the order of orderedConflicts, so the queue follows that priority; a
            // conflict type not listed there never enters the queue.
            conflictsToResolve = orderedConflicts.Where(c => ConnectionInfo.HasConflict(c)).ToList();
        }

        /// <summary>
        /// Must only run once every queued conflict has been marked solved; otherwise it throws and
        /// publishes nothing.
        /// </summary>
        private void NotifyConflictsResolved()
        {
            if (conflictsToResolve.Any())
            {
                throw new InvalidOperationException("At this moment all conflicts should be resolved");
            }

            eventAggregator.Value.Publish(new ConnectionConflictsResolvedEvent { FittingSessionId = sessionId });
        }

        /// <summary>
        /// Session settings win when the detected system fits the previous selection in tuning
        /// mode; a new client or no previous selection in tuning gives factory settings; every
        /// other case asks the user.
        /// </summary>
        private void HandleFactorySettingsOrIncompleteInstrument()
        {
            if (previousSelectionData.IsDetectedHISystemCompatibleConsideringReleasePackageAndPreviousSelectionInTuningMode)
            {
                UseSessionSettings(SettingSelection.SessionSettings);
            }
            else if (previousSelectionData.IsNewClientScenario || !previousSelectionData.IsAnyPreviousSelectionInTuning)
            {
                UseSessionSettings(SettingSelection.FactorySettings);
            }
            else
            {
                ResolveDifferentSettingsConflict();
            }
        }

        /// <summary>
        /// FirstOrDefault yields the enum default on an empty list, so the bool result decides
        /// whether conflict is valid; the head is read, not removed.
        /// </summary>
        private bool TryGetNextConflict(out ConnectConflictType conflict)
        {
            conflict = conflictsToResolve.FirstOrDefault();
            return conflictsToResolve.Count != 0;
        }

        /// <summary>
        /// Starts true and ANDs in, for each side whose DifferentSerialNumber conflict has a
        /// mismatch, whether the other detected side carries that side's snapshot serial. With
        /// snapshot left A, right B and detection left B, right A both checks hold, so it returns
        /// false (only swapped); with detection left C it returns true.
        /// </summary>
        private bool TotallyDifferentSerialNumber()
        {
            bool result = true;
            var transferSettingsSourceState = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
            foreach (var side in ConnectionInfo.SidesWhere(c => c != null && c.Conflicts.Contains(ConnectConflictType.DifferentSerialNumber)))
            {
                if (detectInfo.Value(side)?.SerialNumber != transferSettingsSourceState.Value(side)?.SerialNumber)
                {
                    result &= detectInfo.Value(side.Flip())?.SerialNumber == transferSettingsSourceState.Value(side)?.SerialNumber;
                }
            }

            return !result;
        }

        private void ResolveDifferentSettingsConflict()
        {
            CloseEntertainmentView();
            // Opens the settings selection step; the user's choice is passed to the two-argument
            // ResolveDifferentSettingsConflict with null as its second argument.
            GetCommand("DetectConnect.OneWindow.ShowSelectSettings").Execute(new ConnectionData(ConnectionInfo, detectInfo, selectedSettings, previousSelectionData, x => ResolveDifferentSettingsConflict(x, null)));
        }

        private void ResolveDifferentAcousticsConflict()
        {
            CloseEntertainmentView();
            // Nothing is shown for this conflict here: it is marked solved at once and processing
            // goes on.
            MarkConflictSolved(ConnectConflictType.DifferentAcousticsModel);
            ProcessConflicts();
        }

        private void ResolveInTechnicalStateConflict()
        {
            CloseEntertainmentView();
            var leftSide = ConnectionInfo.HasConflict(StrictSide.Left, ConnectConflictType.InTechnicalState);
            var rightSide = ConnectionInfo.HasConflict(StrictSide.Right, ConnectConflictType.InTechnicalState);
            // Picks the warning text by affected sides: both gives "Both", left only gives "Left",
            // and any other case falls to "Right".
            string key = leftSide & rightSide ? "Both" : (leftSide ? "Left" : "Right");
            var showTechnicalSettingsCommandInput = new ShowTechnicalSettingsCommandInput
            {
                ContinueCallback = () =>
                {
                    // Marking solved before ProcessConflicts keeps the same conflict from being
                    // taken again as the queue head.
                    MarkConflictSolved(ConnectConflictType.InTechnicalState);
                    ProcessConflicts();
                },
                ContentKey = "String.ConnectDetect.Warning.TechnicalMeasurement." + key
            };
            // If the catalog returns no command, nothing runs and the continue callback is never
            // invoked.
            GetCommand("DetectConnect.OneWindow.ShowTechnicalSettings")?.Execute(showTechnicalSettingsCommandInput);
        }

        private void ResolveOutdatedSettingsVersionConflict()
        {
            // An invalid settings version skips the user prompt and takes session settings;
            // otherwise the user picks settings.
            if (ConnectionInfo.HasConflict(ConnectConflictType.InvalidSettingsVersion))
            {
                // use session settings because hi2 in this case is needed for Inspire sessions only and has not the information about which version it uses
                UseSessionSettings(SettingSelection.SessionSettings);
            }
            else
            {
                ResolveDifferentSettingsConflict();
            }
        }

        private void TryResolveOneWindowConflicts(params ConnectConflictType[] conflicts)
        {
            // If the user already saw any of these conflicts on a side that has it, they are all
            // marked solved without showing anything again.
            if (conflicts.Any(WasOneWindowConflictAlreadyPresented))
            {
                ResolveOneWindowConflicts(conflicts);
            }
            else
            {
                // This path marks nothing solved itself; its continue callback only re-enters
                // ProcessConflicts.
                ShowOneWindowSelectedInstrumentsConflict();
            }
        }

        private void ResolveOneWindowConflicts(params ConnectConflictType[] conflicts)
        {
            MarkConflictSolved(conflicts);
            ProcessConflicts();
        }

        private bool WasOneWindowConflictAlreadyPresented(ConnectConflictType conflict)
        {
            // Only sides that actually carry the conflict are passed to the helper.
            var sidesToCheck = ConnectionInfo.StrictSides().Where(side => ConnectionInfo.Value(side).HasConflict(conflict));
            return oneWindowConflictResolutionHelper.Value.WasConflictPresented(sidesToCheck, conflict);
        }

        private void ShowOneWindowSelectedInstrumentsConflict()
        {
            // Every conflict of each side is passed to the view, not just the one-window conflicts
            // being resolved.
            var conflictsMap = ConnectionInfo.Select(x => x.Conflicts.ToArray());
            GetCommand("DetectConnect.OneWindow.ShowSelectedInstrumentsConflict")?.Execute(
                new ShowSelectedInstrumentsConflictCommandInput
                {
                    Conflicts = conflictsMap.ToReadOnly(),
                    ContinueCallback = () => ProcessConflicts()
                });
        }

        /// <summary>
        /// All one-window steps are looked up by string id in the command catalog at the time of
        /// the call.
        /// </summary>
        private IPhoenixCommand GetCommand(string commandId)
        {
            return commandCatalog.Value.GetCommand(commandId);
        }
    }
}
