/*
 * Drives one step of a transfer-settings wizard. It reads instruments and acoustics from a source
 * session and a prepared target session, shows them as source and target previews, and applies the
 * transfer on command. Initialize must run first: it resolves the session ids, makes sure program
 * 1 exists, syncs the target's instrument selection with the detected instruments, corrects the
 * fitting level and builds the target preview. OnStepEnter and the acoustics and selection event
 * handlers start target calculations, coordinated through the isBusy and
 * isCalculationNeededAfterSelectionUpdated flags. Applying fills SharedWizardState with summary
 * keys and a snapshot of the target session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.GenieViews.SelectableAcoustics;
using Galmeria.Phoenix.GenieViews.Shared.AcousticsPreview;
using Galmeria.Phoenix.GenieViews.TransferSettingsSessionPreview;
using Galmeria.Phoenix.GenieViews.TransferSettingWizard;
using Galmeria.Phoenix.GenieViews.Utils;
using Setting = Galmeria.Phoenix.BusinessLogic.Setting; // 200's transfer setting (SingleFeatureTransferResult.Setting)

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep2
{
    /// <summary>
    /// Exported with IsSingleton = false, so each resolution gets a fresh instance with its own
    /// session ids, flags and preview objects.
    /// </summary>
    [Export(new[] { typeof(TransferSettingsStep2ViewModel) }, IsSingleton = false)]
    public class TransferSettingsStep2ViewModel : TransferSettingsStepViewModelBase
    {
        // Starts false. Once set, which happens on the first instrument disconnect, applying goes
        // straight to the target session manager instead of through ResolveConflictAction.
        public bool ShouldControlTransferSettingsTargetSession = false;
        // Invoked with the transfer decision result when applying while
        // ShouldControlTransferSettingsTargetSession is false. It is called without a null check,
        // so it must be assigned before the apply command can run.
        public Action<object> ResolveConflictAction;
        // Set true by the callback given to InitializeAcoustics in SetupTargetInstruments. Set
        // back to false when an AcousticsChangedEvent for the target session is handled.
        public bool IsAcousticsCalculationInProgress;

        // Services are held as Lazy and resolved through Value at their first use in a step
        // method.
        private readonly Lazy<ITransferSettingsPrerequisitesSetter> transferSettingsPrerequisitesSetter;
        private readonly Lazy<IOfficeSessionManager> officeSessionManager;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<ITransferSettingsManager> transferSettingsManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<INotTransferredProgramsProvider> nonTransferredProgramsProvider;
        private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSessionManager;
        private readonly Lazy<ITransferSettingsTargetSessionManager> transferSettingsTargetSessionManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<ITransferSettingsReportDataCollector> transferSettingsReportDataCollector;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        private readonly Lazy<IKnowDetectedInstruments> knowDetectedInstruments;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;

        // Both ids are fixed in Initialize. Every later instrument lookup, acoustics write and
        // transfer calculation keys on them.
        private string sourceSessionId;
        private string targetSessionId;
        private ObservableSideable<TransferSettingsInstrumentData> currentInstruments;
        private Sideable<TransferSettingsInstrumentData> previousInstruments;
        private bool isBusy;
        // Taken from the detected-instruments service in Initialize. Compared side by side against
        // session selections when deciding which target sides to replace.
        private IReadOnlyNotifiableObservableCollection<InstrumentData> detectedInstruments;
        // Set when Initialize rewrites the target selection, so the first calculation waits for
        // the matching selection event. Whichever path then runs the calculation clears it, so a
        // pending calculation runs only once.
        private bool isCalculationNeededAfterSelectionUpdated;

        [ImportingConstructor]
        public TransferSettingsStep2ViewModel(
            Lazy<ITransferSettingsPrerequisitesSetter> transferSettingsPrerequisitesSetter,
            Lazy<IOfficeSessionManager> officeSessionManager,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<ITransferSettingsManager> transferSettingsManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<INotTransferredProgramsProvider> nonTransferredProgramsProvider,
            Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSessionManager,
            Lazy<ITransferSettingsTargetSessionManager> transferSettingsTargetSessionManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IUsageLogger> usageLogger, IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport, 
            Lazy<ITinnitusSupport> tinnitusSupport, 
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            SelectableAcousticsData.Factory selectableAcousticsDataFactory,
            Lazy<ITransferSettingsReportDataCollector> transferSettingsReportDataCollector,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, 
            Lazy<ISortingService> sortingService, 
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport, 
            Lazy<IKnowDetectedInstruments> knowDetectedInstruments, Lazy<IConnectManager> connectManager, Lazy<IDemoFlexSupport> demoFlexSupport)
            : base(viewModelSupport)
        {
            this.transferSettingsPrerequisitesSetter = transferSettingsPrerequisitesSetter;
            this.officeSessionManager = officeSessionManager;
            this.officeClientManager = officeClientManager;
            this.confirmationService = confirmationService;
            this.transferSettingsManager = transferSettingsManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.acousticsManager = acousticsManager;
            this.usageLogger = usageLogger;
            this.nonTransferredProgramsProvider = nonTransferredProgramsProvider;
            this.transferSettingsSourceSessionManager = transferSettingsSourceSessionManager;
            this.transferSettingsTargetSessionManager = transferSettingsTargetSessionManager;
            this.temporarySessionManager = temporarySessionManager;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.tinnitusSupport = tinnitusSupport;
            this.stringResolver = phoenixStringResolver;
            this.transferSettingsReportDataCollector = transferSettingsReportDataCollector;
            // The event aggregator comes from viewModelSupport rather than from its own Lazy
            // import.
            this.eventAggregator = viewModelSupport.EventAggregator;
            this.sortingService = sortingService;
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.knowDetectedInstruments = knowDetectedInstruments;
            this.connectManager = connectManager;
            this.demoFlexSupport = demoFlexSupport;

            // The factory is invoked once here. The same SelectableAcousticsData is then shared
            // with TargetInstruments and with the post-transfer snapshot.
            SelectableAcousticsData = selectableAcousticsDataFactory();
        }

        // Recomputed on every read, because it depends on whether the source session was modified
        // and on CurrentInstruments.
        public string SessionInfo => GetSessionInfo();

        // A new preview object is built on each read from PreviousInstruments and SessionInfo, so
        // it always reflects their current values.
        public TransferSettingsSourcePreviewData SourceInstruments =>
            new TransferSettingsSourcePreviewData(PreviousInstruments, SessionInfo);

        public TransferSettingsTargetPreviewData TargetInstruments { get; set; }

        public SelectableAcousticsData SelectableAcousticsData { get; }

        // The private setter rejects null with ArgumentNullException.
        public Sideable<TransferSettingsInstrumentData> PreviousInstruments
        {
            get => previousInstruments;
            private set => previousInstruments = value ?? throw new ArgumentNullException(nameof(value));
        }

        // The private setter rejects null, so a side can change only by assignment into the
        // existing ObservableSideable.
        public ObservableSideable<TransferSettingsInstrumentData> CurrentInstruments
        {
            get => currentInstruments;
            private set => currentInstruments = value ?? throw new ArgumentNullException(nameof(value));
        }

        // Built in Initialize with an empty action. It carries the step's header label and graphic
        // keys.
        public IUICommand HeaderCommand { get; private set; }


        public override void Initialize()
        {
            // TargetInstruments is created before anything else in Initialize, so later setup and
            // event subscription find an instance.
            TargetInstruments = new TransferSettingsTargetPreviewData(eventAggregator);

            base.Initialize();
            detectedInstruments = knowDetectedInstruments.Value.DetectedInstruments;
            // The source session is the first active temporary session held by the
            // transfer-settings source owner.
            sourceSessionId = temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.TransferSettingsSource); // the source session manager's owner
            var acousticsSessionId = temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.Acoustics); // the acoustics tool's session owner (no part holds AcousticsSessionManager)

            // The target session is prepared from the acoustics session before its id is read
            // back, so GetSessionId returns the prepared session.
            transferSettingsTargetSessionManager.Value.PrepareTransferSettingsTargetSession(acousticsSessionId);
            targetSessionId = transferSettingsTargetSessionManager.Value.GetSessionId();
            // Program 1 is ensured in both the fitting session and the source session before any
            // instruments are read.
            transferSettingsPrerequisitesSetter.Value.EnsureProgram1IsSet(fittingSupport.Value.SessionId);
            transferSettingsPrerequisitesSetter.Value.EnsureProgram1IsSet(sourceSessionId);
            // If sourceSessionId is null or empty, GetInstrumentsFromSession returns null and the
            // setter throws.
            PreviousInstruments = GetInstrumentsFromSession(sourceSessionId);

            HeaderCommand = new UICommand(
                    () => { },
                    () => IsActive,
                    () => false) 
                { LabelKey = "String.TransferSettingsDialog.TransferCommandLabel", GraphicKey = "Step2" };

            // Registers the apply command under the id ApplyTransferSettings. It is executable
            // only while the step is active.
            RegisterCommand(new UICommand(ApplyTransferToRealSession, () => IsActive) { Id = "ApplyTransferSettings" });

            // Order matters. The selection sync may set the pending-calculation flag, the fitting
            // level is then corrected, and only then is the target preview built from the updated
            // target state.
            UpdateSelectionInTargetSession();
            UpdateFittingLevelIfNeeded();
            SetupTargetInstruments();
        }

        public override void OnStepEnter(string previousStepName)
        {
            // Logging and calculation happen only while the target manager is idle. In any other
            // state the method only refreshes the preview below if needed.
            if (transferSettingsTargetSessionManager.Value.TransferState == TransferSettingsState.Idle)
            {
                usageLogger.Value.BeforeTransferActionInvoked(sourceSessionId, targetSessionId);

                if (PreviousInstruments != null)
                {
                    // Marks the step busy before the calculation. OnTransferSettingsStateChanged
                    // later sets the flag from the manager's state.
                    isBusy = true;

                    // Calculation needs at least one source side with an instrument.
                    if (PreviousInstruments.Left != null || PreviousInstruments.Right != null)
                    {
                        // Calculation runs when previousStepName is set or when no selection
                        // update is pending. When it is null and Initialize changed the target
                        // selection, the calculation is left to OnSelectionChangeInternal, which
                        // runs it once the selection event for the target arrives.
                        if (previousStepName != null || !isCalculationNeededAfterSelectionUpdated)
                        {
                            isCalculationNeededAfterSelectionUpdated = false;
                            transferSettingsTargetSessionManager.Value.CalculateTransferTarget(sourceSessionId, 
                                TransferSettingsWizardModule.ConfigurationFileNames);
                        }
                    }
                }
            }

            // Rebuilds the target preview when a side still differs from the detected instruments
            // after a disconnection conflict.
            if (GetTargetSidesToBeUpdated().Any(x => x))
            {
                SetupTargetInstruments();
            }
        }

        public override void CleanupAfterClosing()
        {
            // The target session is closed before the base cleanup runs.
            transferSettingsTargetSessionManager.Value.CloseTransferSettingsTargetSession();
            base.CleanupAfterClosing();
        }

        public override bool IsBusy() => isBusy;

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // The shared preview objects subscribe first, then this step's own handlers.
            // UnsubscribeFromEvents removes the same six events.
            SelectableAcousticsData.SubscribeToEvents();
            TargetInstruments.SubscribeToEvents();

            SubscribeToEvent<TransferSettingsCompletedEvent>(OnTransferSettingsCompleted);
            SubscribeToEvent<InstrumentsDisconnectedEvent>(OnInstrumentsDisconnected);
            SubscribeToEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            SubscribeToEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);
            SubscribeToEvent<SelectionChangeFailedEvent>(OnSelectionChangeFailed);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<TransferSettingsCompletedEvent>(OnTransferSettingsCompleted);
            UnsubscribeFromEvent<InstrumentsDisconnectedEvent>(OnInstrumentsDisconnected);
            UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            UnsubscribeFromEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);
            UnsubscribeFromEvent<SelectionChangeFailedEvent>(OnSelectionChangeFailed);

            SelectableAcousticsData.UnsubscribeFromEvents();
            TargetInstruments.UnsubscribeFromEvents();
        }

        private void SetupTargetInstruments()
        {
            var instruments = GetInstrumentsFromSession(targetSessionId);
            // Copied into an ObservableSideable so OnAcousticsChanged can replace a single side in
            // place.
            CurrentInstruments = new ObservableSideable<TransferSettingsInstrumentData>(instruments.Left, instruments.Right);
            // The callback marks an acoustics calculation as in progress and disables the target
            // preview. OnAcousticsChanged reverses both.
            SelectableAcousticsData.InitializeAcoustics(targetSessionId, 
                () =>
                    {
                        IsAcousticsCalculationInProgress = true;
                        TargetInstruments.IsActive = false;
                    }, false);

            // The preview shares the same instrument and acoustics objects as this step, so later
            // side updates here reach the preview.
            TargetInstruments.Instruments = CurrentInstruments;
            TargetInstruments.SelectableAcousticsData = SelectableAcousticsData;
        }

        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            // Acoustics changes in any session other than the target are ignored.
            if (e.FittingSessionId != targetSessionId)
            {
                return;
            }

            // A new transfer calculation is started only while the step is active and the changed
            // side keeps its fitting level but differs in another option.
            if (IsActive && IsTransferTargetCalculationNeeded(e.Side))
            {
                isBusy = true;
                transferSettingsTargetSessionManager.Value.CalculateTransferTarget(sourceSessionId, 
                    TransferSettingsWizardModule.ConfigurationFileNames);
            }

            // Only the changed side is refreshed. Its initial acoustics become the new baseline,
            // so the next IsTransferTargetCalculationNeeded compares against it.
            CurrentInstruments[e.Side] = GetInstrumentsFromSession(targetSessionId).Value(e.Side);
            TargetInstruments.SelectableAcousticsData.InitialAcoustics.Assign(e.Side, acousticsManager.Value.GetAcousticsSetup(targetSessionId, e.Side));
            IsAcousticsCalculationInProgress = false;
            TargetInstruments.IsActive = true;
        }
        
        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            // Success and failure events share one path, so a failed selection change still
            // releases the deferred calculation.
            OnSelectionChangeInternal(e.FittingSessionId);
        }

        private void OnSelectionChangeFailed(SelectionChangeFailedEvent e)
        {
            OnSelectionChangeInternal(e.FittingSessionId);
        }

        private void OnSelectionChangeInternal(string sessionId)
        {
            // Requires the target session, a pending deferred calculation and an active step. The
            // flag is cleared before calculating so repeated events do not recalculate.
            if (sessionId == targetSessionId && isCalculationNeededAfterSelectionUpdated && IsActive)
            {
                isCalculationNeededAfterSelectionUpdated = false;
                transferSettingsTargetSessionManager.Value.CalculateTransferTarget(sourceSessionId, TransferSettingsWizardModule.ConfigurationFileNames);
            }
        }

        // Returns all false unless the active session has an InstrumentsChangedWhileDisconnected
        // conflict. In that case a side is true when its selected and detected serial numbers
        // differ, or when their smart speaker module serial numbers differ. For example, selected
        // left A and detected left B set Left true, while an unchanged right stays false.
        private Sideable<bool> GetTargetSidesToBeUpdated()
        {
            var connectInfo = connectManager.Value.GetConnectInfo(ActiveFittingSessionId);

            var result = new Sideable<bool>();
            if (!connectInfo.HasConflict(ConnectConflictType.InstrumentsChangedWhileDisconnected))
            {
                return result;
            }

            var selectedInstruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId);
            // Only the sides reported by the connect info are checked.
            foreach (var side in connectInfo.StrictSides())
            {
                var selectedSerialNumber = selectedInstruments.Value(side);
                var detectedSerialNumber = detectedInstruments.GetSelectedInstrument(side);

                if (selectedSerialNumber.SerialNumber != detectedSerialNumber.SerialNumber)
                {
                    result.Assign(side, true);
                }

                // The null-conditional comparison counts a module present on only one of the two
                // instruments as a difference.
                if (selectedSerialNumber.SmartSpeakerModuleData?.SerialNumber !=
                    detectedSerialNumber.InstrumentKey.SmartSpeakerModuleData?.SerialNumber)
                {
                    result.Assign(side, true);
                }
            }

            return result;
        }

        // For each connected side with a detected instrument, checks the source's selected
        // fitting-level acoustic against the fitting level reported by the instrument's smart
        // speaker module. When they disagree, writes a corrected fitting-level option to the
        // target session.
        private void UpdateFittingLevelIfNeeded()
        {
            foreach (var side in connectManager.Value.GetConnectInfo(ActiveFittingSessionId).StrictSides())
            {
                var instrument = detectedInstruments.GetSelectedInstrument(side);
                // A side without a detected instrument is skipped.
                if (instrument is null)
                {
                    continue;
                }

                // Without a module the level is empty. Contains on an empty string is true for any
                // non-null value, so the source then never counts as incorrect and nothing is
                // written.
                var fittingLevel = instrument.InstrumentKey.SmartSpeakerModuleData?.FittingLevel ?? string.Empty;

                var acousticOptions = acousticsManager.Value.GetPossibleAcoustics(instrument.InstrumentKey.InstrumentId);

                var sourceFittingLevel = 
                    acousticsManager.Value.GetSelectedAcoustics(instrument.InstrumentKey.InstrumentId)
                        .FirstOrDefault(x => x.AcousticType == AcousticType.HearingInstrumentPlatformFittingLevel);

                // True only when a source fitting-level option exists with a value that does not
                // contain the detected level. A missing option or value gives false.
                bool? isSourceFittingLevelIncorrect = sourceFittingLevel?.Value?.Contains(fittingLevel) == false;
                // Picks the first possible fitting-level option whose value contains the detected
                // level.
                var correctTargetFittingLevel = acousticOptions.FirstOrDefault(
                                        x => x.AcousticType == AcousticType.HearingInstrumentPlatformFittingLevel &&
                                             x.Value is not null && x.Value.Contains(fittingLevel));

                // With no possible acoustics listed, an option is built by hand. For a detected
                // level L its value is HIPC.FittingLevel.L.
                if (acousticOptions.IsNullOrEmpty() && isSourceFittingLevelIncorrect.HasValue && isSourceFittingLevelIncorrect.Value)
                {
                    var fittingLevelOption = new AcousticOption() { AcousticType = AcousticType.HearingInstrumentPlatformFittingLevel, Value = $"HIPC.FittingLevel.{fittingLevel}" };
                    acousticsManager.Value.SetAcousticOption(targetSessionId, side, fittingLevelOption);
                }

                // Otherwise the matching possible option is written. When the list is non-empty
                // but has no match, nothing is written.
                if (correctTargetFittingLevel is not null && isSourceFittingLevelIncorrect.HasValue && isSourceFittingLevelIncorrect.Value)
                {
                    acousticsManager.Value.SetAcousticOption(targetSessionId, side, correctTargetFittingLevel);
                }
            }
        }

        private void UpdateSelectionInTargetSession()
        {
            var sidesToUpdate = GetTargetSidesToBeUpdated();
            if (!sidesToUpdate.Any(x => x))
            {
                return;
            }

            // The flag is set before SelectInstruments so that a selection event raised for this
            // change finds it set.
            isCalculationNeededAfterSelectionUpdated = true;
            UpdateSelectionInTargetSession(sidesToUpdate);
        }

        private void UpdateSelectionInTargetSession(Sideable<bool> sidesToUpdate)
        {
            // Replaces only the flagged sides with the detected instrument keys and keeps the
            // target's current selection elsewhere. For example, Left true and Right false select
            // detected left plus the target's existing right. The previous selection is passed
            // along as well.
            var selectedInstruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(targetSessionId);
            var left = detectedInstruments.GetSelectedInstrument(StrictSide.Left)?.InstrumentKey;
            var right = detectedInstruments.GetSelectedInstrument(StrictSide.Right)?.InstrumentKey;

            var instruments = new Sideable<InstrumentKey> // Merge detected instrument and target selected instruments based on task flags
            {
                Left = sidesToUpdate.Left ? left : selectedInstruments.Left,
                Right = sidesToUpdate.Right ? right : selectedInstruments.Right
            };

            instrumentSelectionManager.Value.SelectInstruments(targetSessionId, instruments, selectedInstruments);
        }

        // Intersect keeps the options common to the initial and current acoustics, removing
        // duplicates. The result is true when the fitting level is among them but another initial
        // option changed. For example, initial {FL1, Dome} and current {FL1, Vent} give {FL1},
        // length 1 against 2, so true. Current {FL2, Dome} lacks the fitting level, so false.
        private bool IsTransferTargetCalculationNeeded(StrictSide side)
        {
            var initialAcoustics = TargetInstruments.SelectableAcousticsData.InitialAcoustics.Value(side).Acoustics.Acoustics;
            var currentAcoustics = TargetInstruments.SelectableAcousticsData.CurrentAcoustics.Value(side).Acoustics.Acoustics;

            var currentlySelectedRightValues = initialAcoustics.Intersect(currentAcoustics).ToArray();
            return currentlySelectedRightValues.Any(x =>
                x.AcousticType == AcousticType.HearingInstrumentPlatformFittingLevel) &&
                   currentlySelectedRightValues.Length != initialAcoustics.Length;
        }

        private void OnInstrumentsDisconnected(InstrumentsDisconnectedEvent obj)
        {
            // Only the first disconnect switches to direct control and applies the transfer; later
            // disconnects do nothing here.
            if (!ShouldControlTransferSettingsTargetSession)
            {
                ShouldControlTransferSettingsTargetSession = true;
                transferSettingsTargetSessionManager.Value.ApplyTransferToRealSession();
            }
        }

        // Returns null for a null or empty session id. Otherwise builds per-side instrument data
        // from the session's selection snapshot and acoustics setup, with a side left null when no
        // instrument is selected there.
        private Sideable<TransferSettingsInstrumentData> GetInstrumentsFromSession(string sessionId)
        {
            Sideable<InstrumentKey> instrumentKeys;
            Sideable<AcousticsSetup> selectedAcousticOptions;

            if (string.IsNullOrEmpty(sessionId))
            {
                return null;
            }

            instrumentKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
            selectedAcousticOptions = acousticsManager.Value.GetAcousticsSetup(sessionId);

            // A side counts as source data only when the session id equals sourceSessionId. That
            // choice selects the view names and the IsTemporarySession flag.
            return new Sideable<TransferSettingsInstrumentData>
            {
                Left = CreateTransferSettingsInstrumentData(instrumentKeys.Left, StrictSide.Left, sourceSessionId == sessionId,
                    AcousticsPreviewHelper
                        .PrepareSelectedAcousticOptions(selectedAcousticOptions.Left,
                            key => AcousticStringProvider.GetVersionedAcousticOptionKey(instrumentKeys.Left, key))),
                Right = CreateTransferSettingsInstrumentData(instrumentKeys.Right, StrictSide.Right, sourceSessionId == sessionId,
                    AcousticsPreviewHelper
                        .PrepareSelectedAcousticOptions(selectedAcousticOptions.Right,
                            key => AcousticStringProvider.GetVersionedAcousticOptionKey(instrumentKeys.Right, key)))
            };
        }

        private string GetSessionInfo()
        {
            // The modified flag and update time are read from the
            // TransferSettingsSourceSessionManager type, not from the injected instance.
            if (TransferSettingsSourceSessionManager.IsSourceSessionModified)
            {
                var updateTimeString = displayDateTimeProvider.Value.ToShortDateString(TransferSettingsSourceSessionManager.UpdateTime, true);
                // Both sides present picks the binaural wording; otherwise the single-side wording
                // is used. Both are formatted with the invariant culture.
                if (CurrentInstruments.HasBoth)
                {
                    var binauralTextFormat = stringResolver.Value.GetString("String.TransferSettingsDialog.SessionInfo.Binaural.Format(UpdateTime)");
                    return string.Format(CultureInfo.InvariantCulture, binauralTextFormat, updateTimeString);
                }

                var sideTextFormat = stringResolver.Value.GetString("String.TransferSettingsDialog.SessionInfo.Side.Format(UpdateTime)");
                return string.Format(CultureInfo.InvariantCulture, sideTextFormat, updateTimeString);
            }

            // An unmodified source is described by the client's first and last name and the
            // creation date of the client's active session.
            var sessionSummary = officeSessionManager.Value.LoadClientSessionSummary(fittingSupport.Value.ClientId);
            var clientSummary = officeClientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId);
            var creationDate = officeSessionManager.Value.LoadSessionSummary(sessionSummary.ActiveSessionId).CreationDate;
            var creationDateString = displayDateTimeProvider.Value.ToShortDateString(creationDate, true);

            return string.Format(stringResolver.Value.GetString("String.TransferSettingsDialog.SessionInfo.Format(FirstName.SecondName.CreationDate)"),
                clientSummary.FirstName, clientSummary.LastName, creationDateString);
        }

        private TransferSettingsInstrumentData CreateTransferSettingsInstrumentData(InstrumentKey instrument, StrictSide side, bool isSourceSession, string[] currentlySelectedAcoustics)
        {
            // A missing instrument yields null, so that side of the preview stays empty.
            if (instrument is null)
            {
                return null;
            }

            var nameHelper = new InstrumentNameHelper(stringResolver);
            var familyName = nameHelper.GetNamePartValue(instrument, InstrumentNameHelper.NamePart.Family);
            var styleName = nameHelper.GetNamePartValue(instrument, InstrumentNameHelper.NamePart.Style);
            var serialNumberLine = string.Format(stringResolver.Value.GetString("String.TransferSettingsDialog.SerialNumberLabel.Format(SerialNumber)"), instrument.SerialNumber);

            // The side is interpolated into the view names. A source instrument uses the Source
            // image and graph views, and a target instrument uses the Target ones.
            var imageViewName = isSourceSession ? $"InstrumentImageFullTransferSettingsSource{side}View" : $"InstrumentImageFullTransferSettingsTarget{side}View";
            var graphViewName = isSourceSession ? $"TransferSettingsSourceGraph{side}View" : $"TransferSettingsTargetGraph{side}View";

            return new TransferSettingsInstrumentData
            {
                FamilyName = familyName,
                StyleName = styleName,
                FittingLevel = instrument.InstrumentId.FittingLevel(),
                SerialNumberLine = serialNumberLine,
                SelectedAcoustics = currentlySelectedAcoustics,
                ImageViewName = imageViewName,
                GraphViewName = graphViewName,
                IsTemporarySession = isSourceSession,
                IsDemoFlexInstrument = instrument.IsDemoFlexInstrument,
                SerialNumber = instrument.SerialNumber
            };
        }

        private void OnTransferSettingsCompleted(TransferSettingsCompletedEvent obj)
        {
            var result = obj.CompletedResult;
            // Warnings are shown only for a successful transfer.
            if (result.Success)
            {
                ShowTransferSettingsWarnings(result.InfoStatuses);
            }
        }

        private void ShowTransferSettingsWarnings(Sideable<IEnumerable<TransferSettingsInfoStatus>> infoStatuses)
        {
            if (infoStatuses is null)
            {
                return;
            }

            // Each dialog offers a single Ok choice with no action attached.
            Dictionary<string, Action> commands = new() { { "Ok", null } };
            var tsStatuses = new HashSet<TransferSettingsInfoStatus>();

            // Statuses from all available sides are merged into a set, so a status reported for
            // both sides is shown once, each in its own confirmation.
            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                infoStatuses.Value(side).ForEach(status => tsStatuses.Add(status));
            }

            tsStatuses.ForEach(status => confirmationService.Value.RequestConfirmation(commands, "String.TransferSettingsDialog.Information", "String.TransferSettingsDialog." + status, true));
        }

        private void OnTransferSettingsStateChanged(TransferSettingsStateChangedEvent e)
        {
            // Busy exactly while the manager is Preparing. Any other state clears the flag set in
            // OnStepEnter or OnAcousticsChanged.
            isBusy = e.State == TransferSettingsState.Preparing;
        }

        private void ApplyTransferToRealSession()
        {
            // The target acoustics are marked verified and the report details recorded before the
            // transfer is applied or handed off.
            acousticsManager.Value.SetAcousticsVerified(targetSessionId, true);
            transferSettingsReportDataCollector.Value.UpdateMostRecentTransferSettingsOperationDetails(fittingSupport.Value.SessionId, transferSettingsSourceSessionManager.Value.GetSessionId(), targetSessionId);

            if (ShouldControlTransferSettingsTargetSession)
            {
                transferSettingsTargetSessionManager.Value.ApplyTransferToRealSession();
            }
            else 
            {
                // Without direct control, the decision result goes to ResolveConflictAction
                // instead of being applied here.
                var result = transferSettingsManager.Value.GetTransferSettingsDecisionResult(targetSessionId);
                ResolveConflictAction(result);
            }                

            // After applying, the non-transferred programs, the usage log and both summary key
            // lists are stored for later wizard use.
            SharedWizardState.NonTransferredPrograms = nonTransferredProgramsProvider.Value.GetNonTransferredPrograms(sourceSessionId, targetSessionId, "String.TransferSettingsDialog.NonTransferredProgramsSuffix");
            usageLogger.Value.AfterTransferActionInvoked(transferSettingsSourceSessionManager.Value.GetSessionId(), fittingSupport.Value.SessionId);
            SharedWizardState.UpdateTransferredFunctionalities(GetTransferredItemsKeys());
            SharedWizardState.UpdateNotTransferredFunctionalities(GetNotTransferableItemKeys());

            // The post-transfer snapshot re-reads the target session and reuses this step's
            // SelectableAcousticsData.
            var targetInstruments = GetInstrumentsFromSession(targetSessionId);
            SharedWizardState.TargetSessionStateAfterTransfer = new TransferSettingsTargetPreviewData(
                new ObservableSideable<TransferSettingsInstrumentData>(targetInstruments.Left, targetInstruments.Right),
                SelectableAcousticsData);

            // Published last, after SharedWizardState is filled.
            PublishEvent(new TransferSettingsAppliedEvent { FittingSessionId = fittingSupport.Value.SessionId });
        }

        // Maps transferred settings to summary string keys in a fixed display order. It throws
        // ArgumentNullException when the result or its TransferredFeatures is null.
        private IEnumerable<string> GetTransferredItemsKeys()
        {
            var transferredItemKeys = new List<string>();
            var transferResult = transferSettingsManager.Value.GetTransferSettingsResult(sourceSessionId, targetSessionId, TransferSettingsWizardModule.ConfigurationFileNames);

            if (transferResult == null)
            {
                throw new ArgumentNullException($"{nameof(transferSettingsManager.Value.GetTransferSettingsResult)} has returned null.");
            }

            if (transferResult.TransferredFeatures == null)
            {
                throw new ArgumentNullException($"{nameof(transferSettingsManager.Value.GetTransferSettingsResult)} has returned null as the Transferred collection.");
            }

            var transferredSettings = transferResult.TransferredFeatures.Select(x => x.Setting).ToList();

            // Builds a Setting from each name and intersects with the transferred settings. For
            // example, transferred {Gain} matches {Gain, MPO}, so the GainControls key is added.
            bool ContainsAny(string[] conditions) => transferredSettings.Intersect(conditions.Select(x => new Setting(x))).Any();

            if (ContainsAny(new[] { "Gain", "MPO" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.GainControls");
            }

            if (ContainsAny(new[] { "SoftSound", "Brightness" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.SoundControls");
            }

            if (ContainsAny(new[] { "NoiseSuppressionGenie" }))
            {
                // Only the first matching noise-suppression classification adds a key. No case
                // value, or no matching classification, adds nothing.
                var noiseSuppressionVariant = transferSettingsManager.Value.GetNoiseSuppressionCase(sourceSessionId, targetSessionId);
                if (noiseSuppressionVariant.HasValue)
                {
                    if (noiseSuppressionSupport.Value.IsVariantClassificationForMoreSoundIntelligence(noiseSuppressionVariant.Value))
                    {
                        transferredItemKeys.Add("String.TransferSettings.Summary.MoreSoundIntelligence");
                    }
                    else if (noiseSuppressionSupport.Value.IsVariantClassificationForOpenSoundNavigator(noiseSuppressionVariant.Value))
                    {
                        transferredItemKeys.Add("String.TransferSettings.Summary.OSN");
                    }
                    else if (noiseSuppressionSupport.Value.IsVariantClassificationForSupportInNoise(noiseSuppressionVariant.Value))
                    {
                        transferredItemKeys.Add("String.TransferSettings.Summary.SupportInNoise");
                    }
                }
            }

            // The Programs key is always listed, whatever was transferred.
            transferredItemKeys.Add("String.TransferSettings.Summary.Programs");

            if (ContainsAny(new[] { "Automatics", "Automatics_and_ProgramSpecifics", "Automatics_and_FeedbackManager", "TransientNoiseReductionBinaural" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.Automatics");
            }

            if (ContainsAny(new[] { "TransientNoiseAttenuationBinaural" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.TransientNoiseAttenuation");
            }

            if (ContainsAny(new[] { "TinnitusGeneral", "Tinnitus" }))
            {
                // The tinnitus key also needs tinnitus to be configurable and supported in both
                // the source and the target session.
                if (tinnitusSupport.Value.IsTinnitusConfigurable() && tinnitusSupport.Value.IsTinnitusSupported(sourceSessionId) && tinnitusSupport.Value.IsTinnitusSupported(targetSessionId))
                {
                    transferredItemKeys.Add("String.TransferSettings.Summary.Tinnitus");
                }
            }

            if (ContainsAny(new[] { "FrequencyLoweringGeneral", "FrequencyLoweringProgram" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.SpeechRescue");
            }

            if (ContainsAny(new[] { "CROS" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.CROS");
            }

            if (ContainsAny(new[] { "BiModalFitting" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.BiModal");
            }

            if (ContainsAny(new[] { "Buttons", "VolumeControlButtons", "ConnectClipIndicators", "VisualIndicators", "Beeps" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.ButtonsAndIndicators");
            }

            if (ContainsAny(new[] { "TVAdapter", "Phone", "AudioClip", "DAIFM" }))
            {
                transferredItemKeys.Add("String.TransferSettings.Summary.Accessories");
            }

            return transferredItemKeys;
        }

        private string[] GetNotTransferableItemKeys()
        {
            var notTransferableSettings = transferSettingsManager.Value.GetNotTransferableSettings(sourceSessionId, targetSessionId);

            // Not-transferable settings are sorted by name through the sorting service and turned
            // into summary string keys by prefixing the name.
            var notTransferableKeys = sortingService.Value.Sort("TransferSettings.NotTransferableSettings", notTransferableSettings, setting => setting.Name).Select(setting => "String.TransferSettings.Summary." + setting.Name).ToArray();

            return notTransferableKeys;
        }
    }
}
