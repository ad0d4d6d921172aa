/*
 * Backs the instrument selection screen: a Left and Right InstrumentSelectionSide plus a family
 * list are kept in step with the fitting session's instrument selection. Initialize snapshots the
 * session into a temporary session and records the initial instruments and acoustics as a
 * baseline. Changes made on either side flow into ApplySelection, which either restores the
 * snapshot, restores one side's baseline instrument, or writes the new selection to the session.
 * Event-bus handlers for selection, connection, acoustics, detection and activation rebuild
 * families or reinitialize the sides. On closing, ConfirmClosingInternal compares the final
 * selection with the baseline, may ask the user to accept or revert, and then either commits the
 * selection into the snapshot session or copies the snapshot back, before CleanupAfterClosing
 * closes the temporary sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Syrora.MpConfig;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.FamilySelection;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    // The HIPC extensions both 202 and 171 hold are taken from 202 (the fuller copy); 171-only ones (Compare) from 171
    using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions;
    using HipcConfigurationExtensions = Galmeria.Phoenix.Application.BusinessTierFacade.HipcConfigurationExtensions;
    /// <summary>
    /// Base for concrete selection screens; subclasses customize through the virtual hooks such as
    /// GetExtendedNoneStyle, FillFamilyItems, ReprescribeIfNeeded and the Show* properties.
    /// </summary>
    public abstract class InstrumentSelectionViewModel : PhoenixViewModelBase, ICanBlockUserInteraction, ILoggable
    {
        /// <summary>
        /// Family resource keys are built from these parts; for a family named "Alpha" the label
        /// key is "String.Alpha" and the description key is "String.Alpha.Description".
        /// </summary>
        protected const string FamilyStringResourcePrefix = "String.";
        protected const string FamilyStringResourceDescriptionSuffix = ".Description";
        protected const string FamilyStringResourceLabelSuffix = ".Label";

        /// <summary>
        /// Dependencies arrive as Lazy wrappers, so each service is resolved only on its first
        /// .Value access.
        /// </summary>
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<ITransferSettingsUsageLogger> transferSettingsUsageLogger;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly Lazy<IInstrumentHazardsWarningProcessor> instrumentHazardsWarningProcessor;
        private readonly Lazy<ITransferSettingsReportDataCollector> transferSettingsReportDataCollector;
        private readonly Lazy<IAllowClosingOneWindowEntertainmentStep> allowClosingOneWindowEntertainmentStep;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<IQueryVariabilityModel> variabilityModel;
        private readonly Lazy<ICROSSupport> crosSupport;
        /// <summary>
        /// Baseline selection taken in Initialize and replaced by SetInitialInstruments whenever a
        /// selection is committed; compatibility and release-version checks on close are made
        /// against it.
        /// </summary>
        private Sideable<InstrumentKey> initialInstruments;
        /// <summary>
        /// Baseline captured after a connection is gained; where it is set, the ?? expressions in
        /// ApplySelection, SelectInstruments and the banner check prefer it over
        /// initialInstruments.
        /// </summary>
        private Sideable<InstrumentKey> initialInstrumentsAfterUpdateToConnectionStatus;
        /// <summary>
        /// Families last read from InstrumentSelectionSupport; GetDefaultFamily,
        /// OnInstrumentActivation and the inactive-family check all read this array, so
        /// InitializeFamilies must run before them.
        /// </summary>
        private ProductFamily[] productFamilies;
        /// <summary>
        /// Temporary session holding the session data as it was when the screen opened; it is the
        /// restore source on revert, the commit target on accept, and is closed in
        /// CleanupAfterClosing.
        /// </summary>
        private TemporarySessionId originalSettingsSessionId;
        /// <summary>
        /// Temporary session snapshot taken on the latest gained connection; it stays null until
        /// then and, when present, is preferred as the restore source.
        /// </summary>
        private TemporarySessionId settingsAfterGainedConnectionSessionId;
        /// <summary>
        /// True when the current selection came from detection or a connect;
        /// ShouldShowAcceptNewSelectionDialog uses it to suppress the accept dialog, and
        /// ApplySelection clears it on any manual change.
        /// </summary>
        private bool isLastSelectionChangedByConnect;
        /// <summary>
        /// Set by the copy commands and cleared at the end of ApplySelection, so a copied
        /// instrument is not treated as a return to the baseline style.
        /// </summary>
        private bool isLastSelectionChangedByCopy;
        /// <summary>
        /// Value of isLastSelectionChangedByConnect at the last gained connection, restored after
        /// ApplySelection has reverted to the snapshot.
        /// </summary>
        private bool initialIsLastSelectionChangedByConnect;
        /// <summary>
        /// Per side, whether the connect changed the SSM fitting level compared with
        /// initialInstruments; used on revert to pick sides to disconnect.
        /// </summary>
        private Sideable<bool> hasSmartSpeakerModuleFittingLevelChangedByConnect;
        /// <summary>
        /// Per side result of ShouldSsmInstrumentBeDisconnected, computed in ConfirmClosingInternal
        /// only when a selected instrument supports SSM; null until then.
        /// </summary>
        private Sideable<bool> shouldSmartSpeakerInstrumentsBeDisconnected;
        /// <summary>
        /// Captured once in Initialize from the IsBimodalAvailable condition and used to decide
        /// whether to offer the bimodal-removal dialog.
        /// </summary>
        private bool isBimodalAvailableInOriginalSession;
        /// <summary>
        /// Instruments handed over by Configure; a non-null value makes Initialize treat the
        /// selection as detected.
        /// </summary>
        private Sideable<InstrumentKey> detectionSelectedInstruments;
        private readonly IInSituWarningManager inSituWarningManager;
        /// <summary>
        /// Set by ApplySelection when release package versions would differ, and consumed by the
        /// next OnSelectionChanged to force a full reinitialization of both sides.
        /// </summary>
        private bool forceInitializeWhenSelectionChanged;
        /// <summary>
        /// Identifies the accept dialog so OnConnectedSidesChangedEvent can close it when a side
        /// disconnects; Initialize creates a new one each time.
        /// </summary>
        private Guid acceptNewSelectionDialogToken;

        /// <summary>
        /// Condition exposed to the UI as HcpInstrumentSelected; it is not self-updating, so
        /// handlers call Refresh after selection changes.
        /// </summary>
        private UICondition hcpInstrumentSelectedCondition;

        protected Lazy<IFittingSupport> FittingSupport { get; }
        protected Lazy<IAcousticsManager> AcousticsManager { get; }
        protected Lazy<ISelectionSupport> SelectionSupport { get; }
        protected Lazy<IInstrumentSelectionSupport> InstrumentSelectionSupport { get; }
        protected Lazy<ISortingService> SortingService { get; }
        /// <summary>
        /// Acoustic options saved per side at the baseline; sides without an initial instrument
        /// stay null.
        /// </summary>
        protected Sideable<AcousticOption[]> InitialAcoustics { get; private set; }
        /// <summary>
        /// Acoustic options captured after a gained connection; ApplyInitialAcousticsToSession
        /// prefers these over InitialAcoustics.
        /// </summary>
        protected Sideable<AcousticOption[]> InitialAcousticsAfterConnection { get; private set; }
        /// <summary>
        /// Extra family-list entry appended after the real families, used to show a selected family
        /// that is not among productFamilies.
        /// </summary>
        protected UICommand InactiveInstrument { get; set; }
        public ILogging Logging { get; } 

        /// <summary>
        /// Family entries bound to the view; items are UICommands, which UpdateFamiliesCheckState
        /// and SetFamilyToChecked rely on when casting.
        /// </summary>
        public HierarchicalUIData FamiliesList
        {
            get => GetBackingValue<HierarchicalUIData>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// True when the selected family is not a current product family; set by
        /// DetermineIfInactiveInstrumentSelected.
        /// </summary>
        public bool InactiveInstrumentSelected
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Shows the disconnect warning and reports whether the Ok action ran; the result is read
        /// right after RequestConfirmation returns, and Cancel maps to a null action, so cancelling
        /// leaves it false.
        /// </summary>
        private bool ConfirmIsOkToDisconnect()
        {
            var result = false;

            confirmationService.Value.RequestConfirmation(
                new Dictionary<string, Action>
                {
                    {
                        "Ok", () =>
                        {
                            result = true;
                        }
                    },
                    {
                        "Cancel", null
                    },
                },
                "String.InstrumentSelection.DisconnectOnSelectionChangeConfirmation.Header",
                "String.InstrumentSelection.DisconnectOnSelectionChangeConfirmation.Content",
                Severity.Warning,
                true,
                false);

            return result;
        }

        /// <summary>
        /// Returns true when there is nothing to upload (no ConfirmUpload command, or it cannot
        /// execute). Otherwise it starts the upload confirmation with a title, message and severity
        /// tuple and returns false, so the caller abends the current change whatever the user
        /// answers there.
        /// </summary>
        private bool ConfirmIsOkToProceedWithUnuploadedChanges()
        {
            var confirmUploadCommand = GetCommand("ConfirmUpload");
            
            if (confirmUploadCommand == null || !confirmUploadCommand.CanExecute(null))
            {
                return true;
            }

            confirmUploadCommand.Execute((
                    "String.Ra.Disconnect.UnuploadedSettingsConfirmationDialog.Title",
                    "String.Ra.Disconnect.UnuploadedSettingsConfirmationDialog.Message",
                    Severity.Confirmation
                ));

            return false;
        }

        /// <summary>
        /// Callback given to each side: a change is aborted only when a connected instrument would
        /// be affected and the user does not clear both checks. Example: Left connected, Right not,
        /// a Right-only change that does not disconnect both sides returns false without any
        /// prompt.
        /// </summary>
        private bool ShouldAbortSelectionChange(StrictSide side, bool wouldDisconnectBothHIs)
        {
            // The null-conditional form treats a null InstrumentsWithConnection as not connected;
            // with wouldDisconnectBothHIs false, a connection on the other side is ignored.
            var hasConnectionOnGivenSide = wouldDisconnectBothHIs
                ? InstrumentsWithConnection?.Left == true || InstrumentsWithConnection?.Right == true
                : InstrumentsWithConnection.Value(side);

            if (!hasConnectionOnGivenSide)
            {
                return false;
            }

            // The || short-circuits, so the disconnect question is asked only when the upload
            // check has allowed proceeding.
            return !ConfirmIsOkToProceedWithUnuploadedChanges() || !ConfirmIsOkToDisconnect();
        }

        public string SelectedFamilyName
        {
            // Resolves the family's resource key to display text; null when no family is selected.
            get { return SelectedFamily == null ? null : FamilyLabel(SelectedFamily).GetString(); }
        }

        /// <summary>
        /// Every assignment, including those made through InitializeSelectedFamily, also refreshes
        /// bindings, stores the family as the default-family preference (null included) and updates
        /// the check marks.
        /// </summary>
        public FamilyKey SelectedFamily
        {
            get => GetBackingValue<FamilyKey>();
            set
            {
                SetBackingValue(value);
                RefreshSelectedFamilyState(value);
            }
        }

        /// <summary>
        /// A null family unchecks every entry; otherwise exactly the entries whose Id equals the
        /// family name (ordinal) are checked, which can include InactiveInstrument when its Id was
        /// set to that name.
        /// </summary>
        protected virtual void UpdateFamiliesCheckState(FamilyKey value)
        {
            if (value == null)
            {
                foreach (var commandItem in FamiliesList.Items)
                {
                    ((UICommand)commandItem).IsChecked = false;
                }

                return;
            }

            var commandId = FamilyCommandId(value);
            foreach (var commandItem in FamiliesList.Items)
            {
                ((UICommand)commandItem).IsChecked = string.CompareOrdinal(commandItem.Id, commandId) == 0;
            }
        }

        public virtual bool ShowFamilyNameLeft
        {
            get
            {
                // A side with no instrument or a none style shows the family name; otherwise
                // InstrumentFeatures decides from the selected family's name.
                return !Left.IsNoneStyleOrNoInstrument(Left.SelectedStyle?.StyleId)
                    ? InstrumentFeatures.ShowFamilyName(SelectedFamily?.Name)
                    : true;
            }
        }

        public virtual bool ShowFamilyNameRight
        {
            get
            {
                return !Right.IsNoneStyleOrNoInstrument(Right.SelectedStyle?.StyleId)
                    ? InstrumentFeatures.ShowFamilyName(SelectedFamily?.Name)
                    : true;
            }
        }

        public virtual bool ShowCrosIndicatorLeft
        {
            // Overridable per screen; UpdatePropertiesChanged raises change notifications for it
            // after style or none selections.
            get => false;
        }
        public virtual bool ShowCrosIndicatorRight
        {
            get => false;
        }

        /// <summary>
        /// Created once in the constructor with the private setter; handlers here subscribe to its
        /// SelectedInstrumentChanged, NoneInstrumentSelected and SelectedStyleChanged events.
        /// </summary>
        public InstrumentSelectionSide Left
        {
            get => GetBackingValue<InstrumentSelectionSide>();
            private set => SetBackingValue(value);
        }
        public InstrumentSelectionSide Right
        {
            get => GetBackingValue<InstrumentSelectionSide>();
            private set => SetBackingValue(value);
        }
        public bool ShowFamilyFeaturesOverview
        {
            // Toggled on by the features command and off by the CloseFeaturesOverview command.
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public UICommand DisplayFeaturesCommand { get; private set; }
        public ICommand CopyToRightCommand { get; private set; }
        public ICommand CopyToLeftCommand { get; private set; }
        public virtual bool ShowFittingLevel => true;

        public virtual bool ShowTableOfFeatures => true;

        /// <summary>
        /// Has no setter, so it stays null unless a subclass overrides it.
        /// </summary>
        public virtual string BottomPanelViewName { get; }

        /// <summary>
        /// Per-side connection state passed into each side's Initialize; filled from the session
        /// summary, or set to true on both sides when instruments come from detection.
        /// </summary>
        public Sideable<bool> InstrumentsWithConnection { get; set; } = new Sideable<bool>();

        /// <summary>
        /// Only stores dependencies and builds the two sides and an empty family list; session work
        /// waits for Initialize. Logging is optional and defaults to null.
        /// </summary>
        protected InstrumentSelectionViewModel(
            Lazy<ISessionManager> sessionManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IUsageLogger> usageLogger,
            Lazy<ISortingService> sortingService,
            Lazy<ITransferSettingsUsageLogger> transferSettingsUsageLogger,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IInstrumentHazardsWarningProcessor> instrumentHazardsWarningProcessor,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IInSituWarningManager inSituWarningManager,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<ITransferSettingsReportDataCollector> transferSettingsReportDataCollector,
            Lazy<IAllowClosingOneWindowEntertainmentStep> allowClosingOneWindowEntertainmentStep,
            Lazy<IConnectManager> connectManager,
            Lazy<INotificationService> notificationService,
            Lazy<IQueryVariabilityModel> variabilityModel,
            Lazy<ICROSSupport> crosSupport,
            ILogging logging = null) : base(viewModelSupport)
        {
            Logging = logging;

            this.sessionManager = sessionManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.confirmationService = confirmationService;
            this.preferenceManager = preferenceManager;
            this.usageLogger = usageLogger;
            this.transferSettingsUsageLogger = transferSettingsUsageLogger;
            this.clinicalDataManager = clinicalDataManager;
            this.transferSettingsSourceSession = transferSettingsSourceSession;
            this.temporarySessionManager = temporarySessionManager;
            this.configurationManagerSupport = configurationManagerSupport;
            this.instrumentHazardsWarningProcessor = instrumentHazardsWarningProcessor;
            this.transferSettingsReportDataCollector = transferSettingsReportDataCollector;
            this.allowClosingOneWindowEntertainmentStep = allowClosingOneWindowEntertainmentStep;
            this.connectManager = connectManager;
            this.notificationService = notificationService;
            this.variabilityModel = variabilityModel;
            this.crosSupport = crosSupport;
            FittingSupport = fittingSupport;
            AcousticsManager = acousticsManager;
            SelectionSupport = selectionSupport;
            InstrumentSelectionSupport = instrumentSelectionSupport;
            SortingService = sortingService;
            this.inSituWarningManager = inSituWarningManager;
            // Each side receives an abort callback bound to its own side, so
            // ShouldAbortSelectionChange knows which side's connection to check.
            Left = new InstrumentSelectionSide(
                StrictSide.Left,
                UiSynchronizationContext,
                InstrumentSelectionSupport,
                AcousticsManager,
                this.inSituWarningManager,
                SortingService,
                fittingSupport,
                selectionSupport,
                configurationManagerSupport,
                wouldDisconnectBothHIs => ShouldAbortSelectionChange(StrictSide.Left, wouldDisconnectBothHIs),
                viewModelSupport.EventAggregator, instrumentSelectionManager, variabilityModel);

            Right = new InstrumentSelectionSide(
                StrictSide.Right,
                UiSynchronizationContext,
                InstrumentSelectionSupport,
                AcousticsManager,
                this.inSituWarningManager,
                SortingService,
                fittingSupport,
                selectionSupport,
                configurationManagerSupport,
                wouldDisconnectBothHIs => ShouldAbortSelectionChange(StrictSide.Right, wouldDisconnectBothHIs),
                viewModelSupport.EventAggregator, instrumentSelectionManager, variabilityModel);
            // Stays empty until InitializeFamilies fills it during Initialize.
            FamiliesList = new HierarchicalUIData();
        }

        /// <summary>
        /// Order matters: the snapshot session must exist before anything changes the selection,
        /// and families must be loaded before a default family can be looked up.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Snapshot of the session at open; it is the basis for reverting or committing in
            // ConfirmClosingInternal.
            originalSettingsSessionId = temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.InstrumentSelection, false);

            // Fills productFamilies, which GetFamilyOverride below reads when both sides are
            // empty.
            InitializeFamilies();

            // The session's own selection becomes the baseline even when detection supplies the
            // instruments shown.
            Sideable<InstrumentKey> instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(FittingSupport.Value.SessionId);
            SetInitialInstruments(instruments);

            bool instrumentsAreFromDetection = detectionSelectedInstruments != null;
            Sideable<InstrumentKey> selectedInstruments = instrumentsAreFromDetection ? detectionSelectedInstruments : instruments;
            // A default family is used only when neither side has an instrument;
            // DetermineSelectedFamily may also null out sides whose family conflicts.
            InitializeSelectedFamily(selectedInstruments, GetFamilyOverride(selectedInstruments));

            // Detected instruments mark both sides as connected; otherwise the session summary
            // decides.
            UpdateSidesWithConnection(instrumentsAreFromDetection);

            // Reset after UpdateSidesWithConnection so that only ApplyDetectedInstruments below
            // can set it during startup.
            isLastSelectionChangedByConnect = false;

            if (instrumentsAreFromDetection)
            {
                ApplyDetectedInstruments(detectionSelectedInstruments);
            }

            // Without a family the sides are left uninitialized, since InitializeLeftAndRight
            // builds their setup from the selected family.
            if (SelectedFamily != null)
            {
                InitializeLeftAndRight(selectedInstruments);
            }

            // Read at open so that a later CROS selection can be compared with the bimodal state
            // of the original session.
            SaveInitialBimodalState();

            inSituWarningManager.ShowWarningIfNecessary();

            // Lock event paired with the unlock events published in CleanupAfterClosing,
            // RestoreSession and the revert path of ConfirmClosingInternal.
            PublishEvent(new NoahOfficeLockableEvent()
            {
                NoahEventAction = NoahEventAction.Locked
            });

            hcpInstrumentSelectedCondition.Refresh();

            // A fresh token per opening keeps CloseConfirmations from touching dialogs that belong
            // to another instance or opening.
            acceptNewSelectionDialogToken = Guid.NewGuid();
        }

        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            RegisterCommand(new UICommand(InstrumentSelectionCloseFeaturesOverviewCommandExecute) { Id = "CloseFeaturesOverview" });
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            DisplayFeaturesCommand = new UICommand(ExecuteDisplayFeatures, null)
            {
                LabelKey = "String.InstrumentSelection.Content.Features",
            };

            // Copy commands are enabled only while the source side has an instrument and its
            // family is active.
            CopyToRightCommand = new UICommand(ApplyLeftInstrumentToRightSide, CanCopyLeftToRight) { Id = "CopyLeftToRight" };
            CopyToLeftCommand = new UICommand(ApplyRightInstrumentToLeftSide, CanCopyRightToLeft) { Id = "CopyRightToLeft" };
        }

        /// <summary>
        /// Closes the snapshot sessions created by this screen; the after-connection session exists
        /// only if a connection was gained.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            SelectionSupport.Value.Refresh();
            temporarySessionManager.Value.CloseTemporarySession(originalSettingsSessionId);

            if (settingsAfterGainedConnectionSessionId != null)
            {
                temporarySessionManager.Value.CloseTemporarySession(settingsAfterGainedConnectionSessionId);
            }

            inSituWarningManager.CloseWarning();

            PublishEvent(new NoahOfficeLockableEvent()
            {
                NoahEventAction = NoahEventAction.UnLocked
            });

            base.CleanupAfterClosing();
        }

        /// <summary>
        /// Besides bus events, the sides' own change events are hooked here; UnsubscribeFromEvents
        /// removes the same set.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments);
            SubscribeToEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);
            SubscribeToEvent<SelectionChangeFailedEvent>(OnSelectionChangeFailed);
            SubscribeToEvent<InstrumentActivationEvent>(OnInstrumentActivation);
            SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
            SubscribeToEvent<AvailableInstrumentsChangedEvent>(OnAvailableInstrumentsChanged);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
            Left.SelectedInstrumentChanged += OnSelectedInstrumentChanged;
            Right.SelectedInstrumentChanged += OnSelectedInstrumentChanged;
            Left.NoneInstrumentSelected += OnNoneSelectedInstrument;
            Right.NoneInstrumentSelected += OnNoneSelectedInstrument;
            Left.SelectedStyleChanged += OnSelectedStyleChanged;
            Right.SelectedStyleChanged += OnSelectedStyleChanged;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments);
            UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);
            UnsubscribeFromEvent<SelectionChangeFailedEvent>(OnSelectionChangeFailed);
            UnsubscribeFromEvent<InstrumentActivationEvent>(OnInstrumentActivation);
            UnsubscribeFromEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
            UnsubscribeFromEvent<AvailableInstrumentsChangedEvent>(OnAvailableInstrumentsChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
            Left.SelectedInstrumentChanged -= OnSelectedInstrumentChanged;
            Right.SelectedInstrumentChanged -= OnSelectedInstrumentChanged;
            Left.NoneInstrumentSelected -= OnNoneSelectedInstrument;
            Right.NoneInstrumentSelected -= OnNoneSelectedInstrument;
            Left.SelectedStyleChanged -= OnSelectedStyleChanged;
            Right.SelectedStyleChanged -= OnSelectedStyleChanged;
        }

        protected override void RegisterConditions()
        {
            base.RegisterConditions();

            // The condition's value is computed by IsInstrumentSelected each time it is refreshed.
            hcpInstrumentSelectedCondition = RegisterUICondition("HcpInstrumentSelected",
                () => IsInstrumentSelected());
        }

        /// <summary>
        /// Hazard warnings are shown only after the selection has been confirmed; the finally block
        /// calls DisallowClosing even if showing the warnings throws.
        /// </summary>
        public override bool ConfirmClosing(string[] statesToEnter)
        {
            if (ConfirmClosingInternal())
            {
                try
                {
                    allowClosingOneWindowEntertainmentStep.Value.AllowClosing();
                    instrumentHazardsWarningProcessor.Value.ShowInstrumentHazardsWarningsIfNeeded();
                }
                finally
                {
                    allowClosingOneWindowEntertainmentStep.Value.DisallowClosing();
                }

                return true;
            }

            return false;
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Family name text comes from a resource key, so it must be re-resolved in the new
            // language.
            RaisePropertyChanged(nameof(SelectedFamilyName));
        }

        public override string HelpId => "Help.8_Selection_SelectInstruments";

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            // Property pattern also filters out null event data; only requeries for this fitting
            // session reinitialize the sides.
            if (eventData is { FittingSessionId: var sessionId } && sessionId == FittingSupport.Value.SessionId)
            {
                ReinitializeLeftAndRight();
            }
        }

        /// <summary>
        /// Keeps the sides in step with the session after a selection change: either a full
        /// reinitialization or a per-side update, followed by connection state, pediatric mode,
        /// condition and notification refresh.
        /// </summary>
        protected virtual void OnSelectionChanged(SelectionChangedEvent e)
        {
            void Update(InstrumentSelectionSide side, InstrumentKey instrument)
            {
                // The default comparer checks family and instrument id with default compare
                // options, so a side is refreshed only when that core data differs.
                if (InstrumentHasChanged(instrument, side.SelectedInstrument, new InstrumentCoreDataEqualityComparer()))
                {
                    side.OnSelectionChanged(instrument);
                }
            }

            using (this.Log().CreatePerformanceSensor("EventHandler", "SelectionChangedEvent+" + nameof(InstrumentSelectionViewModel)))
            {
                // Events for other fitting sessions are ignored.
                if (e.FittingSessionId != FittingSupport.Value.SessionId)
                {
                    return;
                }

                var instrumentsBeforeEvent = new Sideable<InstrumentKey>
                {
                    Left = Left.SelectedInstrument,
                    Right = Right.SelectedInstrument
                };

                var currentInstruments = SelectionSupport.Value.Instruments.ToSideable;

                // A pending force flag from ApplySelection or a release-version mismatch requires
                // rebuilding both sides from the session; the flag is cleared so it applies once.
                if (forceInitializeWhenSelectionChanged
                    || HasInvalidReleasePackageVersion(instrumentsBeforeEvent, currentInstruments))
                {
                    forceInitializeWhenSelectionChanged = false;
                    InitializeLeftAndRight(currentInstruments, true);
                }
                else
                {
                    Update(Left, currentInstruments?.Left);
                    Update(Right, currentInstruments?.Right);
                }

                // Connection state is re-read from the session on both paths before the condition
                // is refreshed.
                UpdateSidesWithConnectionFromSession();
                clinicalDataManager.Value.TryToEnterPediatricFittingMode(FittingSupport.Value.SessionId);
                hcpInstrumentSelectedCondition.Refresh();
                ClearNotificationCenter();
            }
        }

        private void OnSelectionChangeFailed(SelectionChangeFailedEvent e)
        {
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                hcpInstrumentSelectedCondition.Refresh();
            }
        }

        /// <summary>
        /// Publishes one removal event per message id for this session: the consent message, the
        /// sound-equalizer message and each shared end-user setting message.
        /// </summary>
        private void ClearNotificationCenter()
        {
            var messageIds = new[]
            {
                "ConversationActivityConsentMissingMessageId",
                NotificationCenterMessageConstants.SoundEqualizerMessageId.ToString()
            }.Concat(NotificationCenterMessageConstants.SharedEndUserSettingMessageIds.Select(messageId => messageId.ToString()));
            
            foreach (var messageId in messageIds)
            {
                PublishEvent(new RemoveNotificationCenterMessageEvent()
                {
                    FittingSessionId = FittingSupport.Value.SessionId,
                    NotificationId = messageId
                });
            }
        }

        /// <summary>
        /// Acoustics events for other sessions are ignored; subclasses can override
        /// HandleAcousticsChanged.
        /// </summary>
        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                HandleAcousticsChanged(e);
            }
        }

        /// <summary>
        /// On a gained connection, takes a new snapshot and new after-connection baselines; on any
        /// newly disconnected side, closes an open accept dialog.
        /// </summary>
        private void OnConnectedSidesChangedEvent(ConnectedSidesChangedEvent e)
        {
            bool HasSmartSpeakerModuleFittingLevelChangedByConnect(InstrumentKey initialInstrument, InstrumentKey selectedInstrument)
            {
                // Without SSM data on both instruments there is no fitting level to compare, so no
                // change is reported.
                if (initialInstrument?.SmartSpeakerModuleData == null || selectedInstrument?.SmartSpeakerModuleData == null)
                {
                    return false;
                }

                return initialInstrument.SmartSpeakerModuleData.FittingLevel != selectedInstrument.SmartSpeakerModuleData.FittingLevel;
            }

            if (e.GainedConnection())
            {
                // Only the latest after-connection snapshot is kept; an earlier one is closed
                // before being replaced.
                if (settingsAfterGainedConnectionSessionId != null)
                {
                    temporarySessionManager.Value.CloseTemporarySession(settingsAfterGainedConnectionSessionId);
                }
                settingsAfterGainedConnectionSessionId = temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.InstrumentSelection, false);
                
                var instrumentsAfterConnection = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(FittingSupport.Value.SessionId);

                // Compared with the most recent baseline; the flag is only set here, never
                // cleared.
                if (InstrumentsHaveChanged(instrumentsAfterConnection, initialInstrumentsAfterUpdateToConnectionStatus ?? initialInstruments))
                {
                    isLastSelectionChangedByConnect = true;
                }

                // Saved so ApplySelection can restore the flag after it reverts to this snapshot.
                initialIsLastSelectionChangedByConnect = isLastSelectionChangedByConnect;

                // Compared with initialInstruments, not the after-connection baseline, so the
                // flags reflect the change since the screen opened.
                hasSmartSpeakerModuleFittingLevelChangedByConnect = new Sideable<bool>()
                {
                    Left = HasSmartSpeakerModuleFittingLevelChangedByConnect(initialInstruments.Left, instrumentsAfterConnection.Value(StrictSide.Left)),
                    Right = HasSmartSpeakerModuleFittingLevelChangedByConnect(initialInstruments.Right, instrumentsAfterConnection.Value(StrictSide.Right))
                };

                // Cloned so later changes to the session's instrument objects do not alter this
                // baseline.
                initialInstrumentsAfterUpdateToConnectionStatus = new Sideable<InstrumentKey>()
                {
                    Left = instrumentsAfterConnection.Left?.Clone(),
                    Right = instrumentsAfterConnection.Right?.Clone()
                };

                // Acoustics are read only for sides that have an instrument after the connection;
                // other sides stay null.
                InitialAcousticsAfterConnection = new Sideable<AcousticOption[]>()
                {
                    Left = initialInstrumentsAfterUpdateToConnectionStatus.Left != null
                        ? AcousticsManager.Value.GetTaggedAcousticOptions(FittingSupport.Value.SessionId, StrictSide.Left)
                        : null,
                    Right = initialInstrumentsAfterUpdateToConnectionStatus.Right != null
                        ? AcousticsManager.Value.GetTaggedAcousticOptions(FittingSupport.Value.SessionId, StrictSide.Right)
                        : null
                };
            }
            // Uses the token so only this screen's accept dialog is closed.
            if (e.NewlyDisconnectedSides().Any())
            {
                confirmationService.Value.CloseConfirmations(acceptNewSelectionDialogToken);
            }
        }

        private void OnAvailableInstrumentsChanged(AvailableInstrumentsChangedEvent e)
        {
            // Rebuilds the family list; the selected family and sides are left as they are.
            InitializeFamilies();
        }

        /// <summary>
        /// Same steps as the detection branch of Initialize, applied to instruments detected while
        /// the screen is open; the baseline is not replaced.
        /// </summary>
        private void OnApplyingDetectedInstruments(ApplyingDetectedInstrumentsEvent e)
        {
            if (e.DetectedInstruments != null)
            {
                InitializeSelectedFamily(e.DetectedInstruments, GetFamilyOverride(e.DetectedInstruments));
                UpdateSidesWithConnection(true);
                ApplyDetectedInstruments(e.DetectedInstruments);
                InitializeLeftAndRight(e.DetectedInstruments);
            }
        }

        /// <summary>
        /// Rebuilds families and reinitializes the sides with the instruments currently shown,
        /// choosing a fallback family when nothing is shown.
        /// </summary>
        private void OnInstrumentActivation(InstrumentActivationEvent e)
        {
            var currentlyShownInstruments = new Sideable<InstrumentKey>
            {
                Left = Left.SelectedInstrument,
                Right = Right.SelectedInstrument
            };

            InitializeFamilies();

            var familyToSet = SelectedFamily;
            if (currentlyShownInstruments.Left == null && currentlyShownInstruments.Right == null)
            {
                // With no instrument shown, the stored default family is tried first.
                familyToSet = preferenceManager.Value.GetPreference<FamilyKey>(InstrumentSelectionPreferencePaths.DefaultFamilyPath);

                // Null top-level families are skipped; the candidates are their sub-families.
                var currentFamilies = productFamilies
                    .Where(f => f != null)
                    .SelectMany(f => f.SubFamilies)
                    .ToArray();

                // If the stored family is no longer offered, the first family in
                // "Instrument.Families" sort order is used and style selections are reset.
                if (!currentFamilies.Contains(familyToSet))
                {
                    familyToSet = GetFirstAvailableFamily(currentFamilies, "Instrument.Families");

                    currentlyShownInstruments = new Sideable<InstrumentKey>();
                    Left.ResetStyleSelection();
                    Right.ResetStyleSelection();
                }
            }

            InitializeSelectedFamily(currentlyShownInstruments, familyToSet);

            // Forced so both sides rebuild against the possibly changed family list.
            InitializeLeftAndRight(currentlyShownInstruments, true);
        }

        /// <summary>
        /// Reacts only to NotConnected and NormalRetrainingRequired; the sides are rebuilt only
        /// when the set of connected sides really differs from InstrumentsWithConnection.
        /// </summary>
        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            if (e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.NotConnected) ||
                e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.NormalRetrainingRequired))
            {
                // Example: InstrumentsWithConnection is Left and Right, the event reports only
                // Left connected; the lists differ, so connection state is reloaded and both sides
                // reinitialized.
                var previouslyConnectedSides = new List<StrictSide>();
                var currentlyConnectedSides = e.ConnectionInfo.GetConnectedSides(SelectionSupport.Value);

                if (InstrumentsWithConnection.Left)
                {
                    previouslyConnectedSides.Add(StrictSide.Left);
                }
                if (InstrumentsWithConnection.Right)
                {
                    previouslyConnectedSides.Add(StrictSide.Right);
                }

                if (currentlyConnectedSides.AreSidesArrayNotEqual(previouslyConnectedSides))
                {
                    UpdateSidesWithConnection(false);

                    var instruments = new Sideable<InstrumentKey>()
                    {
                        Left = Left.SelectedInstrument,
                        Right = Right.SelectedInstrument,
                    };

                    // If any shown instrument lacks a full release package version, the session
                    // snapshot is used instead of the sides' instruments.
                    if (instruments.Any(s => s.InstrumentId?.ReleasePackageVersionFull() == null))
                    {
                        instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(FittingSupport.Value.SessionId);
                    }

                    InitializeLeftAndRight(instruments);
                }
            }
        }

        private void OnSelectedInstrumentChanged(object sender, EventArgs<StrictSide> e)
        {
            HandleSelectedInstrumentChanged(e);
        }

        public bool IsInteractive
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Has effect only when called before Initialize, which reads detectionSelectedInstruments.
        /// </summary>
        public virtual void Configure(Sideable<InstrumentKey> detectSelectedInstruments)
        {
            detectionSelectedInstruments = detectSelectedInstruments;
        }

        /// <summary>
        /// Chooses the family and nulls out instruments that do not fit it, changing the passed
        /// Sideable in place. Examples: override F with Left F and Right G returns F and clears
        /// Right; no override with Left F and Right F returns F; Left F and Right G clears both and
        /// returns null; Left F and Right empty returns F.
        /// </summary>
        public FamilyKey DetermineSelectedFamily(Sideable<InstrumentKey> instruments, FamilyKey familyOverride)
        {
            if (instruments == null)
            {
                return null;
            }

            var leftFamilyKey = instruments.Left?.Family;
            var rightFamilyKey = instruments.Right?.Family;

            // An override wins over the instruments' own families; any side not of that family is
            // dropped.
            if (familyOverride != null)
            {
                if (leftFamilyKey != familyOverride)
                {
                    instruments.Left = null;
                }

                if (rightFamilyKey != familyOverride)
                {
                    instruments.Right = null;
                }

                return familyOverride;
            }

            // Two sides of different families cannot both be shown, so neither is kept.
            if (leftFamilyKey != null && rightFamilyKey != null)
            {
                if (leftFamilyKey == rightFamilyKey)
                {
                    return leftFamilyKey;
                }

                instruments.Left = null;
                instruments.Right = null;

                return null;
            }

            return leftFamilyKey ?? rightFamilyKey;
        }

        protected virtual void InitializeSelectedFamily(Sideable<InstrumentKey> instruments, FamilyKey familyOverride)
        {
            SelectedFamily = DetermineSelectedFamily(instruments, familyOverride);
        }

        /// <summary>
        /// Replaces InitialAcoustics with a new Sideable; a side not requested stays null.
        /// </summary>
        protected virtual void SaveInitialAcoustics(bool saveLeft, bool saveRight)
        {
            var sess = FittingSupport.Value.SessionId;
            InitialAcoustics = new Sideable<AcousticOption[]>();
            if (saveLeft)
            {
                InitialAcoustics.Left = AcousticsManager.Value.GetTaggedAcousticOptions(sess, StrictSide.Left);
            }
            if (saveRight)
            {
                InitialAcoustics.Right = AcousticsManager.Value.GetTaggedAcousticOptions(sess, StrictSide.Right);
            }
        }

        /// <summary>
        /// Writes the sides' selection to the session against the latest baseline, after the
        /// temporary sessions holding the previous selection have been updated.
        /// </summary>
        protected virtual void SelectInstruments()
        {
            var newSelection = new Sideable<InstrumentKey>
            {
                Left = Left.SelectedInstrument,
                Right = Right.SelectedInstrument
            };

            transferSettingsSourceSession.Value.UpdateTemporarySessionsStoringPreviousSelection();

            var initialSelection = initialInstrumentsAfterUpdateToConnectionStatus ?? initialInstruments;
            SelectInstruments(FittingSupport.Value.SessionId, newSelection, initialSelection);
        }

        /// <summary>
        /// Applies the selection first, so the banner check and the family-name bindings see the
        /// session after the change.
        /// </summary>
        protected virtual void HandleSelectedInstrumentChanged(EventArgs<StrictSide> e)
        {
            ApplySelection();
            ShowReceiverChangeBannerIfNecessary(e.Value);

            RaisePropertyChanged(nameof(ShowFamilyNameLeft));
            RaisePropertyChanged(nameof(ShowFamilyNameRight));
        }

        /// <summary>
        /// Shows the SSM fitting-level notification at most once, tracked by a preference, and only
        /// for a connected SSM-capable instrument whose fitting level differs from the baseline.
        /// </summary>
        private void ShowReceiverChangeBannerIfNecessary(StrictSide side)
        {
            var path = new PreferencePath
            {
                Category = "SmartSpeakerModule",
                Element = "WasHIDisconnectNotificationAfterSSMFittingLevelChangeAlreadyShown",
                Instance = nameof(InstrumentSelectionViewModel)
            };
            // Once the preference is true the notification is not shown again.
            var wasHIDisconnectNotificationAfterSSMFittingLevelChangeAlreadyShown = preferenceManager.Value.GetPreference<bool>(path);

            if (wasHIDisconnectNotificationAfterSSMFittingLevelChangeAlreadyShown)
            {
                return;
            }

            var instruments = new Sideable<InstrumentKey>
            {
                Left = Left.SelectedInstrument,
                Right = Right.SelectedInstrument
            };

            // No instrument on the side yields a null variant, which ends the check below.
            var supportedSsmType = instruments.Value(side) != null
                ? variabilityModel.Value.GetVariant(instruments.Value(side).InstrumentId.ToHearingDeviceConfiguration(), "FVM.SupportedSsmType")
                : null;

            var initialInstrument = initialInstrumentsAfterUpdateToConnectionStatus ?? initialInstruments;

            // The check ends early for unsupported SSM types, instruments without SSM data, or no
            // baseline.
            if (string.IsNullOrEmpty(supportedSsmType)
                || supportedSsmType == "FVM.SupportedSsmType.None"
                || instruments.Value(side).SmartSpeakerModuleData == null
                || initialInstrument == null)
            {
                return;
            }

            // Only a Normal connection status counts as connected.
            var connectInfo = connectManager.Value.GetConnectInfo(FittingSupport.Value.SessionId).Value(side);
            var isHIConnected = connectInfo?.ConnectionStatus == InstrumentConnectionStatus.Normal;

            if (isHIConnected)
            {
                var currentFittingLevel = instruments.Value(side).InstrumentId.FittingLevelValue();
                var initialFittingLevel = initialInstrument.Value(side)?.InstrumentId.FittingLevelValue();

                // Nullable comparison: if the baseline has no instrument on this side, the initial
                // level is null and the notification is shown.
                if (currentFittingLevel != initialFittingLevel)
                {
                    notificationService.Value.RequestNotification("NotificationView", null, "String.InstrumentSelection.DisconnectOnSSMFittingLevelChange", Severity.Confirmation);
                    preferenceManager.Value.SetPreference(path, true);
                }
            }
        }

        /// <summary>
        /// Null events are ignored; only the side named by the event refreshes its receiver.
        /// </summary>
        protected virtual void HandleAcousticsChanged(AcousticsChangedEvent e)
        {
            if (e == null)
            {
                return;
            }

            if (e.Side == StrictSide.Left)
            {
                Left.UpdateReceiver();
            }
            if (e.Side == StrictSide.Right)
            {
                Right.UpdateReceiver();
            }
        }

        /// <summary>
        /// Writes saved acoustics back to the session for flagged sides. Example: flags Left true
        /// and Right false send a configuration with Left set to the saved Left options and Right
        /// null.
        /// </summary>
        protected virtual void ApplyInitialAcousticsToSession(Sideable<bool> sidesToApplyInitialAcoustics, string sessionId)
        {
            if (sidesToApplyInitialAcoustics == null)
            {
                return;
            }

            var configuration = new Sideable<AcousticsConfiguration>();
            // After-connection acoustics take priority over those saved at open.
            var initialAcousticOption = InitialAcousticsAfterConnection ?? InitialAcoustics;

            if (sidesToApplyInitialAcoustics.Left)
            {
                configuration.Left = new AcousticsConfiguration { Acoustics = initialAcousticOption.Left };
            }
            if (sidesToApplyInitialAcoustics.Right)
            {
                configuration.Right = new AcousticsConfiguration { Acoustics = initialAcousticOption.Right };
            }

            AcousticsManager.Value.SetAcousticOptions(sessionId, configuration);
        }

        /// <summary>
        /// Hook run after both sides are initialized; the base only refreshes the family-name
        /// bindings.
        /// </summary>
        protected virtual void PostSideInitialize()
        {
            RaisePropertyChanged(nameof(ShowFamilyNameLeft));
            RaisePropertyChanged(nameof(ShowFamilyNameRight));
        }

        /// <summary>
        /// Hook for per-side none styles; the base returns an empty Sideable.
        /// </summary>
        protected virtual Sideable<string> GetExtendedNoneStyle()
        {
            return new Sideable<string>();
        }
        /// <summary>
        /// Hook for extra none styles passed into FamilySetup; the base returns an empty array.
        /// </summary>
        protected virtual string[] GetExtendedNoneStylesForFamily(string family, Sideable<InstrumentKey> instruments)
        {
            return Array.Empty<string>();
        }

        /// <summary>
        /// Builds one command per sub-family and adds them in the order given by the sorting
        /// service; a null array leaves the list unchanged.
        /// </summary>
        protected virtual void FillFamilyItems(List<UIDataItem> familyItems, ProductFamily[] productFamilies)
        {
            if (productFamilies == null)
            {
                return;
            }

            var unsortedItems = new List<UICommand>();
            foreach (var productFamily in productFamilies)
            {
                if (productFamily.SubFamilies != null)
                {
                    foreach (var subFamily in productFamily.SubFamilies)
                    {
                        // Each command selects its own sub-family; the foreach variable is a fresh
                        // variable per iteration, so each lambda keeps its own value.
                        var command = new UICommand(
                            () => ExecuteSelectFamily(subFamily),
                            () => true,
                            () => true)
                        {
                            Id = FamilyCommandId(subFamily),
                            LabelKey = FamilyLabel(subFamily),
                            DescriptionKey = FamilyStringResourcePrefix + FamilyCommandId(subFamily) + FamilyStringResourceDescriptionSuffix
                        };
                        unsortedItems.Add(command);
                    }
                }
            }

            // Sorted in the "Instrument.Families" context by Id and label.
            var sortedItems = SortingService.Value.Sort("Instrument.Families",
                unsortedItems, command => command.Id, command => command.Label);

            familyItems.AddRange(sortedItems);
        }

        /// <summary>
        /// Switches family after the same prompts as a side change when a connection exists;
        /// choosing the already selected family only re-checks its entry.
        /// </summary>
        protected void ExecuteSelectFamily(FamilyKey familyToSelect)
        {
            if (familyToSelect == null)
            {
                return;
            }

            var hasConnectionOnAnyRegularSide = InstrumentsWithConnection?.Left == true || InstrumentsWithConnection?.Right == true;

            // Prompts only when the family actually changes while a side is connected.
            if (hasConnectionOnAnyRegularSide && SelectedFamily != familyToSelect)
            {
                if (!ConfirmIsOkToProceedWithUnuploadedChanges() || !ConfirmIsOkToDisconnect())
                {
                    // Refreshes with the current family so the check mark moves back off the
                    // refused entry.
                    RefreshSelectedFamilyState(SelectedFamily);

                    return;
                }
            }

            // Connection state is reported as null for a side with no instrument.
            var leftEventData = new HearingInstrumentStatus(Left?.SelectedInstrument != null ? InstrumentsWithConnection?.Left : null, Left?.SelectedInstrument?.IsDemoFlexInstrument);
            var rightEventData = new HearingInstrumentStatus(Right?.SelectedInstrument != null ? InstrumentsWithConnection?.Right : null, Right?.SelectedInstrument?.IsDemoFlexInstrument);
            
            // Logged before the same-family branch, so re-selecting the current family is also
            // logged.
            usageLogger.Value.LogCommandSelectFamilyInvoked(familyToSelect.Name, SelectedFamily?.Name, leftEventData, rightEventData);

            if (SelectedFamily == familyToSelect)
            {
                SetFamilyToChecked(familyToSelect);
            }
            else
            {
                inSituWarningManager.ShowWarningIfNecessary();

                // Setting the family then initializing the sides with null clears both sides
                // before ApplySelection writes the result to the session.
                SelectedFamily = familyToSelect;
                InitializeLeftAndRight(null);
                ApplySelection();

                clinicalDataManager.Value.TryToEnterPediatricFittingMode(FittingSupport.Value.SessionId);
                PublishEvent(new FamilySelectionChangedEvent()
                {
                    SelectedFamily = SelectedFamily,
                });
            }
        }

        /// <summary>
        /// First throws InvalidOperationException if no entry has the family's Id.
        /// </summary>
        protected virtual void SetFamilyToChecked(FamilyKey familyToSelect)
        {
            ((UICommand)FamiliesList.Items.First(x => string.CompareOrdinal(x.Id, FamilyCommandId(familyToSelect)) == 0)).IsChecked = true;
        }

        protected static string FamilyCommandId(FamilyKey familyKey)
        {
            // Example: family "Alpha" yields Id "Alpha"; null yields an empty string.
            return familyKey != null ? familyKey.Name : string.Empty;
        }

        protected static string FamilyLabel(FamilyKey familyKey)
        {
            // Example: family "Alpha" yields "String.Alpha"; null yields an empty string rather
            // than "String.".
            return familyKey == null ? string.Empty : FamilyStringResourcePrefix + FamilyCommandId(familyKey);
        }

        /// <summary>
        /// True when the product changed on either side while the original session is in Simulation
        /// mode and the change was not made by a connect, or when any SSM side must be
        /// disconnected.
        /// </summary>
        protected virtual bool ShouldShowAcceptNewSelectionDialog()
        {
            var instrumentsAfterSelection = new Sideable<InstrumentKey>
            {
                Left = Left.SelectedInstrument,
                Right = Right.SelectedInstrument
            };

            var compatibleSides = instrumentSelectionManager.Value.AreSelectionsCompatible(initialInstruments, instrumentsAfterSelection);
            var isNewerReleasePackageVersionSelected =
                instrumentSelectionManager.Value.HasHigherOrEqualReleasePackageVersion(instrumentsAfterSelection, initialInstruments);

            // A side counts as changed when it is incompatible with the baseline or its release
            // package version is lower than the baseline's.
            var isProductChanged = !compatibleSides.Left || !isNewerReleasePackageVersionSelected.Left ||
                                   !compatibleSides.Right || !isNewerReleasePackageVersionSelected.Right;

            var hasNoInitialInstrument = sessionManager.Value.GetSessionSummary(originalSettingsSessionId.SessionId).FittingMode ==
                                         FittingMode.Simulation;

            return (isProductChanged && hasNoInitialInstrument && !isLastSelectionChangedByConnect) ||
                   (shouldSmartSpeakerInstrumentsBeDisconnected?.Any(side => side) == true);
        }

        /// <summary>
        /// Hook called after a new selection is accepted; the base does nothing.
        /// </summary>
        protected virtual void ReprescribeIfNeeded()
        {
        }

        protected virtual void RestoreOriginalSession()
        {
            RestoreSession(originalSettingsSessionId.SessionId);
        }

        /// <summary>
        /// Copies the given snapshot into the fitting session, announces the data change, refreshes
        /// both receivers and publishes the unlock event.
        /// </summary>
        private void RestoreSession(string sessionId)
        {
            temporarySessionManager.Value.CopyData(sessionId, FittingSupport.Value.SessionId);
            PublishEvent(new SessionDataChangedEvent() { SessionId = FittingSupport.Value.SessionId });

            Left.UpdateReceiver();
            Right.UpdateReceiver();

            PublishEvent(new NoahOfficeLockableEvent()
            {
                NoahEventAction = NoahEventAction.UnLocked
            });
        }

        protected virtual void OnNoneSelectedInstrument(object sender, EventArgs<StrictSide> e)
        {
            UpdatePropertiesChanged();
        }

        protected virtual void OnSelectedStyleChanged(object sender, EventArgs<StrictSide> e)
        {
            UpdatePropertiesChanged();
        }

        /// <summary>
        /// Raised together because style and none selections affect both family-name visibility and
        /// the CROS indicators.
        /// </summary>
        protected virtual void UpdatePropertiesChanged()
        {
            RaisePropertyChanged(nameof(ShowFamilyNameLeft));
            RaisePropertyChanged(nameof(ShowFamilyNameRight));
            RaisePropertyChanged(nameof(ShowCrosIndicatorLeft));
            RaisePropertyChanged(nameof(ShowCrosIndicatorRight));
        }

        /// <summary>
        /// Builds the family setup and none styles and initializes both sides. Unless forced, the
        /// sides are rebuilt only when a release package version differs; example: Left shows
        /// version 1 and the new Left has version 2, so forceInitialize becomes true.
        /// </summary>
        private void InitializeLeftAndRight(Sideable<InstrumentKey> instruments, bool? forceInitialize = null)
        {
            FamilySetup familySetup = null;
            Sideable<string> noneStyle;

            // Without a selected family, familySetup stays null for both sides.
            if (SelectedFamily != null)
            {
                var familyView = InstrumentSelectionSupport.Value.GetFamilyOverview(
                    FittingSupport.Value.SessionId,
                    SelectedFamily
                );
                var toolTipMapping = GetToolTipMappingForSelectedFamily();
                var extendedNoneStyles = GetExtendedNoneStylesForFamily(SelectedFamily?.Name, instruments);
                familySetup = new FamilySetup(
                    toolTipMapping,
                    SelectedFamily,
                    familyView,
                    extendedNoneStyles
                );
            }

            // A null instruments argument, as from ExecuteSelectFamily, means no extended none
            // styles.
            if (instruments != null)
            {
                noneStyle = GetExtendedNoneStyle();
            }
            else
            {
                noneStyle = new Sideable<string>();
            }

            // ??= leaves a caller-supplied value untouched; with both sides and arguments empty
            // the versions compare equal and no forcing occurs.
            forceInitialize ??= Left.SelectedInstrument?.InstrumentId?.ReleasePackageVersion() != instruments?.Left?.InstrumentId?.ReleasePackageVersion()
                                || Right.SelectedInstrument?.InstrumentId?.ReleasePackageVersion() != instruments?.Right?.InstrumentId?.ReleasePackageVersion();

            Left.Initialize(familySetup, instruments?.Left, InstrumentsWithConnection.Value(StrictSide.Left), noneStyle?.Left, forceInitialize.Value);
            Right.Initialize(familySetup, instruments?.Right, InstrumentsWithConnection.Value(StrictSide.Right), noneStyle?.Right, forceInitialize.Value);

            PostSideInitialize();
        }

        /// <summary>
        /// Rebuilds both sides from the session's current selection and connection state.
        /// </summary>
        private void ReinitializeLeftAndRight()
        {
            UpdateSidesWithConnectionFromSession();

            var instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(FittingSupport.Value.SessionId);

            InitializeSelectedFamily(instruments, GetFamilyOverride(instruments));
            InitializeLeftAndRight(instruments);
        }

        private void InstrumentSelectionCloseFeaturesOverviewCommandExecute()
        {
            ShowFamilyFeaturesOverview = false;
        }

        /// <summary>
        /// Changed if either side changed; both Sideables must be non-null.
        /// </summary>
        private bool InstrumentsHaveChanged(
            Sideable<InstrumentKey> instruments1,
            Sideable<InstrumentKey> instruments2,
            IEqualityComparer<InstrumentKey> equalityComparer = null)
        {
            var leftChanged = InstrumentHasChanged(instruments1.Left, instruments2.Left, equalityComparer);
            var rightChanged = InstrumentHasChanged(instruments1.Right, instruments2.Right, equalityComparer);

            return leftChanged || rightChanged;
        }

        /// <summary>
        /// With a comparer, inequality is decided by it alone; otherwise two nulls are equal, one
        /// null is a change, and two instruments use Equals.
        /// </summary>
        private static bool InstrumentHasChanged(
            InstrumentKey i1, InstrumentKey i2, IEqualityComparer<InstrumentKey> equalityComparer = null)
        {
            if (equalityComparer != null)
            {
                return !equalityComparer.Equals(i1, i2);
            }

            if (i1 == null && i2 == null)
            {
                return false;
            }

            if (i1 != null && i2 == null)
            {
                return true;
            }

            if (i1 == null)
            {
                return true;
            }

            return !i1.Equals(i2);
        }

        /// <summary>
        /// A default family is returned only when neither side has an instrument; otherwise the
        /// instruments decide.
        /// </summary>
        private FamilyKey GetFamilyOverride(Sideable<InstrumentKey> instruments)
        {
            if (instruments?.Left != null || instruments?.Right != null)
            {
                return null;
            }

            return GetDefaultFamily();
        }

        /// <summary>
        /// Picks the configured default family, or the pediatric one for pediatric clients, falling
        /// back to the first sorted family when the configured name matches none.
        /// </summary>
        private FamilyKey GetDefaultFamily()
        {
            string sessionId = FittingSupport.Value.SessionId;
            bool isInPediatricMode = clinicalDataManager.Value.GetPediatricClient(sessionId) != null;

            var defaultFamilySelection = configurationManagerSupport.Value.LoadConfigurationDocument<DefaultFamilySelection>("DefaultFamilySelection", "CommonUI");
            // In pediatric mode the general family id is used when no pediatric id is configured.
            string configurationDefaultFamily = isInPediatricMode
                ? defaultFamilySelection.PediatricFamilyId ?? defaultFamilySelection.FamilyId
                : defaultFamilySelection.FamilyId;

            var allFamilyKeys = productFamilies
                                .Where(f => f != null)
                                .SelectMany(f => f.SubFamilies)
                                .ToArray();

            // Names match case-insensitively; SingleOrDefault throws if more than one sub-family
            // matches.
            var familyKey = allFamilyKeys.SingleOrDefault(family =>
                                        configurationDefaultFamily.Equals(
                                            family.Name,
                                            StringComparison.OrdinalIgnoreCase)
                                        );

            if (familyKey == null)
            {
                // The sort context follows the client mode, so pediatric and general lists can
                // yield different first families.
                familyKey = GetFirstAvailableFamily(allFamilyKeys,
                            isInPediatricMode
                                ? "Instrument.PediatricFamilies"
                                : "Instrument.Families");
            }

            return familyKey;
        }

        /// <summary>
        /// Replaces the baseline and saves acoustics only for the sides that have an instrument.
        /// </summary>
        private void SetInitialInstruments(Sideable<InstrumentKey> selection)
        {
            initialInstruments = new Sideable<InstrumentKey>
            {
                Left = selection.Left,
                Right = selection.Right
            };

            SaveInitialAcoustics(
                    selection.Left != null,
                    selection.Right != null
            );
        }

        private void UpdateSidesWithConnection(bool instrumentsAreFromDetection)
        {
            if (instrumentsAreFromDetection)
            {
                // Detected instruments are treated as connected on both sides without consulting
                // the session.
                InstrumentsWithConnection = new Sideable<bool> { Left = true, Right = true };
            }
            else
            {
                UpdateSidesWithConnectionFromSession();
            }
        }

        private void UpdateSidesWithConnectionFromSession()
        {
            InstrumentsWithConnection = sessionManager.Value.GetSessionSummary(FittingSupport.Value.SessionId).IsConnected;
        }

        /// <summary>
        /// Rebuilds the family list from the current families, appends InactiveInstrument last, and
        /// replaces the list's items.
        /// </summary>
        private void InitializeFamilies()
        {
            productFamilies = InstrumentSelectionSupport.Value.GetFamilies();
            var familyItems = new List<UIDataItem>();

            FillFamilyItems(familyItems, productFamilies);

            // A new command is made on each rebuild; its third delegate reads
            // InactiveInstrumentSelected and its label follows SelectedFamilyName.
            InactiveInstrument = new(() => { }, () => true, () => InactiveInstrumentSelected);
            InactiveInstrument.SetResourceLabelDelegate(() => SelectedFamilyName);
            familyItems.Add(InactiveInstrument);

            FamiliesList.Items.Reset(familyItems);
        }

        /// <summary>
        /// Finds the tooltip mapping whose comma-separated Ids include the selected family name;
        /// returns null and logs a warning when none does.
        /// </summary>
        private FamilyToolTipMapping GetToolTipMappingForSelectedFamily()
        {
            var instrumentToolTipMapping = configurationManagerSupport.Value.LoadConfigurationDocument<InstrumentToolTipMapping>("InstrumentToolTipMapping", "CommonUI");

            // Entries are compared exactly after splitting on commas, so "A,B" matches family "B"
            // but " B" would not.
            FamilyToolTipMapping toolTipMappingForSelectedFamily = instrumentToolTipMapping
                ?.Families.SingleOrDefault(f => f.Ids?.Split(',').Contains(SelectedFamily.Name) == true);

            if (toolTipMappingForSelectedFamily == null)
            {
                this.Log().Warn("Cannot load Instrument Tool Tip mapping for the \"" + SelectedFamily?.Name + "\" family");
            }

            return toolTipMappingForSelectedFamily;
        }

        private void ExecuteDisplayFeatures()
        {
            usageLogger.Value.LogCommandShowTableOfFeaturesInvoked();

            ShowFamilyFeaturesOverview = true;
        }

        /// <summary>
        /// Sorts by name in the given context and returns the first; null when the sort yields
        /// nothing.
        /// </summary>
        private FamilyKey GetFirstAvailableFamily(FamilyKey[] families, string context)
        {
            var sortedFamilyKeys = SortingService.Value.Sort(context, families, familyKey => familyKey.Name);

            return sortedFamilyKeys?.FirstOrDefault();
        }

        /// <summary>
        /// True when either side has a family and every present side has a release package version
        /// value.
        /// </summary>
        private bool IsInstrumentSelected()
        {
            if ((Left.SelectedInstrument?.Family != null || Right.SelectedInstrument?.Family != null) && !InstrumentsHaveNotUpdatedReleasePackageVersion())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the new selection with the first active transfer-settings source candidate
        /// session and updates the source session when the product changed on any side and transfer
        /// settings are enabled.
        /// </summary>
        private void UpdateTSSourceSessionIfNecessary()
        {
            var newSelection = new Sideable<InstrumentKey>
            {
                Left = Left.SelectedInstrument,
                Right = Right.SelectedInstrument
            };

            var selectionBeforeFamilyChanged = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(
                temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.TransferSettingsSourceCandidate));

            var areSelectionsCompatible = instrumentSelectionManager.Value.AreSelectionsCompatible(selectionBeforeFamilyChanged, newSelection);
            var isNewerReleasePackageVersionSelected =
                instrumentSelectionManager.Value.HasHigherOrEqualReleasePackageVersion(newSelection, selectionBeforeFamilyChanged);

            // Same per-side test as isProductChanged elsewhere: incompatible or lower release
            // package version on either side.
            var isTS2Compatible = !areSelectionsCompatible.Left || !isNewerReleasePackageVersionSelected.Left ||
                                  !areSelectionsCompatible.Right || !isNewerReleasePackageVersionSelected.Right;

            if (isTS2Compatible && base.EvaluateCondition("IsTransferSettingsEnabled"))
            {
                transferSettingsSourceSession.Value.UpdateSession();
            }
        }

        /// <summary>
        /// Applies the sides' selection to the session. A side whose baseline instrument was
        /// selected again (or whose style returned to the baseline style) is restored from the
        /// baseline; if that holds for the whole selection, the snapshot is restored; otherwise the
        /// new selection is written when it differs from the session.
        /// </summary>
        private void ApplySelection()
        {
            // Any manual change ends the connect-made state; the full-restore branch may put it
            // back.
            isLastSelectionChangedByConnect = false;

            DetermineIfInactiveInstrumentSelected(SelectedFamily);

            var targetSelection = new Sideable<InstrumentKey>()
            {
                Left = Left.SelectedInstrument,
                Right = Right.SelectedInstrument,
            };

            var initialSelection = initialInstrumentsAfterUpdateToConnectionStatus ?? initialInstruments;

            // Serial numbers are ignored, so the same model with another serial number counts as
            // unchanged.
            var selectionHasChangedForSide = new Sideable<bool>
            {
                Left = InstrumentHasChanged(initialSelection.Left, targetSelection.Left, new InstrumentCoreDataEqualityComparer(HipcConfigurationCompareOptions.WithoutSerialNumber)),
                Right = InstrumentHasChanged(initialSelection.Right, targetSelection.Right, new InstrumentCoreDataEqualityComparer(HipcConfigurationCompareOptions.WithoutSerialNumber))
            };

            // True when the side stays in the baseline family, its selected style equals the
            // baseline style, but the target instrument still carries a different style, meaning
            // the user returned to the baseline style.
            var styleHasChangedForSide = new Sideable<bool>
            {
                Left = Left.SelectedInstrument != null &&
                       targetSelection.Left.Family == initialSelection.Left?.Family &&
                       Left.SelectedStyle?.StyleId == initialSelection.Left?.InstrumentId.Style() &&
                       targetSelection.Left.InstrumentId.Style() != Left.SelectedStyleId,
                Right = Right.SelectedInstrument != null &&
                        targetSelection.Right.Family == initialSelection.Right?.Family &&
                        Right.SelectedStyle?.StyleId == initialSelection.Right?.InstrumentId.Style() &&
                        targetSelection.Right.InstrumentId.Style() != Right.SelectedStyleId
            };

            // && binds tighter than ||: a side with a baseline qualifies when its instrument is
            // unchanged, or when its style returned to the baseline and the change was not a copy.
            var styleViewAndAcousticsHaveChanged = new Sideable<bool>
            {
                Left = initialSelection.Left != null && (!selectionHasChangedForSide.Left || styleHasChangedForSide.Left && !isLastSelectionChangedByCopy),
                Right = initialSelection.Right != null && (!selectionHasChangedForSide.Right || styleHasChangedForSide.Right && !isLastSelectionChangedByCopy)
            };

            // The session's current selection, used as the source of device data and for the
            // change check.
            var values = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(FittingSupport.Value.SessionId);

            // Full restore when both sides qualify, or one qualifies while the other side is empty
            // before and after and CROS reception matches the original session. Example: baseline
            // Left A only, user picks B then A again with Right still empty: Left qualifies and
            // the snapshot is restored.
            if (styleViewAndAcousticsHaveChanged.Left && styleViewAndAcousticsHaveChanged.Right ||
                styleViewAndAcousticsHaveChanged.Left && initialSelection.Right == null && targetSelection.Right == null && IsInitialCROSReceptionSame() ||
                styleViewAndAcousticsHaveChanged.Right && initialSelection.Left == null && targetSelection.Left == null && IsInitialCROSReceptionSame())
            {
                // The after-connection snapshot is preferred so data gained from the connect is
                // kept.
                var sessionId = settingsAfterGainedConnectionSessionId ?? originalSettingsSessionId;
                RestoreSession(sessionId.SessionId);
                transferSettingsSourceSession.Value.UpdateTemporarySessionsStoringPreviousSelection();
                SelectInstruments(FittingSupport.Value.SessionId, initialSelection);

                // Restores the connect flag saved at the last gained connection, since the
                // restored state came from that connect.
                if (initialInstrumentsAfterUpdateToConnectionStatus != null)
                {
                    isLastSelectionChangedByConnect = initialIsLastSelectionChangedByConnect;
                }
            }
            else if (styleViewAndAcousticsHaveChanged.Any(x => x))
            {
                // Only one side can qualify here, because two qualifying sides are handled by the
                // first branch.
                var changedSide = styleViewAndAcousticsHaveChanged.SidesWhere(x => x).FirstOrDefault();

                // The qualifying side goes back to its baseline instrument; the other side keeps
                // its current selection.
                var left = changedSide == StrictSide.Left ? initialSelection.Left : Left.SelectedInstrument;
                var right = changedSide == StrictSide.Right ? initialSelection.Right : Right.SelectedInstrument;

                targetSelection = new Sideable<InstrumentKey>
                {
                    Left = left,
                    Right = right
                };

                // Copies device data from the session's instruments into the target before writing
                // it.
                ApplyInstruments(values, targetSelection, selectionHasChangedForSide);
                forceInitializeWhenSelectionChanged = HasInvalidReleasePackageVersion(values, targetSelection);
                transferSettingsSourceSession.Value.UpdateTemporarySessionsStoringPreviousSelection();
                SelectInstruments(FittingSupport.Value.SessionId, targetSelection, initialSelection);
                // Restores the saved acoustics only on the side returned to its baseline.
                ApplyInitialAcousticsToSession(styleViewAndAcousticsHaveChanged, FittingSupport.Value.SessionId);
            }
            else if (InstrumentsHaveChanged(targetSelection, values))
            {
                ApplyInstruments(values, targetSelection, selectionHasChangedForSide);
                forceInitializeWhenSelectionChanged = HasInvalidReleasePackageVersion(values, targetSelection);
                SelectInstruments();
            }

            isLastSelectionChangedByCopy = false;
        }

        /// <summary>
        /// Compares CROS reception in the fitting session with that in the original snapshot.
        /// </summary>
        private bool IsInitialCROSReceptionSame()
        {
            return crosSupport.Value.GetCROSReception(FittingSupport.Value.SessionId)
                == crosSupport.Value.GetCROSReception(originalSettingsSessionId.SessionId);
        }

        /// <summary>
        /// True when the versions differ or the updated side lacks the latest release package
        /// version.
        /// </summary>
        private bool HasInvalidReleasePackageVersion(Sideable<InstrumentKey> currentSelection, Sideable<InstrumentKey> newSelection)
        {
            return instrumentSelectionManager.Value.HasDifferentReleasePackageVersion(currentSelection, newSelection) ||
                   !instrumentSelectionManager.Value.UpdatedSideHasLatestReleasePackageVersion(currentSelection, newSelection);
        }

        /// <summary>
        /// For each changed side whose new instrument matches the session's instrument in family
        /// and in identity apart from serial number and release package version, copies the device
        /// data onto the new instrument object, so reselecting the same model keeps its firmware,
        /// versions and serial number.
        /// </summary>
        private void ApplyInstruments(Sideable<InstrumentKey> currentSelection, Sideable<InstrumentKey> newSelection, Sideable<bool> changedSides)
        {
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                if (changedSides.Value(side) && newSelection.HasSide(side))
                {
                    var newInstrument = newSelection.Value(side);
                    var currentInstrument = currentSelection.Value(side);
                    
                    if (currentInstrument != null
                        && currentInstrument.Family == newInstrument.Family 
                        && CanReuseInstrumentIdentity(newInstrument, currentInstrument))
                    {
                        newInstrument.InstrumentId.SetProperty(new VersionProperty("ReleasePackageVersion", currentInstrument.InstrumentId.ReleasePackageVersionFull()));
                        newInstrument.FirmwareVersion = currentInstrument.FirmwareVersion;
                        newInstrument.PrimaryAppVersion = currentInstrument.PrimaryAppVersion;
                        newInstrument.MaintenanceAppVersion = currentInstrument.MaintenanceAppVersion;
                        newInstrument.SerialNumber = currentInstrument.SerialNumber;
                        newInstrument.SoftwareRevision = currentInstrument.SoftwareRevision;
                        newInstrument.SupportsWirelessUpgrade = currentInstrument.SupportsWirelessUpgrade;
                        newInstrument.IsDemoFlexInstrument = currentInstrument.IsDemoFlexInstrument;
                        // The array is cloned so the two instruments do not share it.
                        newInstrument.DemoFlexPossibleInternalModels = (uint[])currentInstrument.DemoFlexPossibleInternalModels?.Clone();
                    }
                }
            }
        }
        
        private static bool CanReuseInstrumentIdentity(InstrumentKey key1, InstrumentKey key2)
        {
            // Compares instrument ids ignoring serial number and release package version; a null
            // first key or id gives false.
            return key1?.InstrumentId?.Compare(key2?.InstrumentId, HipcConfigurationCompareOptions.WithoutSerialNumber | HipcConfigurationCompareOptions.WithoutReleasePackageVersion) == true;
        }

        /// <summary>
        /// Marks the selection as connect-made, evaluates the inactive-family state for the
        /// detected family (left first) and runs the ConnectToDetectedInstruments command if one is
        /// registered; empty detections do nothing.
        /// </summary>
        private void ApplyDetectedInstruments(Sideable<InstrumentKey> instrumentsFromDetection)
        {
            if (instrumentsFromDetection.Left == null && instrumentsFromDetection.Right == null)
            {
                return;
            }

            isLastSelectionChangedByConnect = true;
            var familyKey = (instrumentsFromDetection.Left ?? instrumentsFromDetection.Right).Family;
            
            DetermineIfInactiveInstrumentSelected(familyKey);
            var connectToDetectedInstrumentsCommand = (ICommand)GetCommand("ConnectToDetectedInstruments");
            connectToDetectedInstrumentsCommand?.Execute(null);
        }

        private void DetermineIfInactiveInstrumentSelected(FamilyKey familyKey)
        {
            // Inactive means the family name matches no top-level product family name (ordinal); a
            // null family is never inactive.
            InactiveInstrumentSelected = familyKey != null && productFamilies.All(x => string.CompareOrdinal(x.Name, familyKey.Name) != 0);
            if (InactiveInstrumentSelected)
            {
                // The inactive entry takes the family's name as its Id so UpdateFamiliesCheckState
                // can check it.
                InactiveInstrument.Id = familyKey?.Name;
                InactiveInstrument.IsChecked = true;
                InactiveInstrument.Refresh();
            }
        }

        /// <summary>
        /// Returns a clone with the given serial number; null input returns null.
        /// </summary>
        private static InstrumentKey CloneWithSerialNumberOverride(InstrumentKey instrumentKey, string serialNumber)
        {
            var copyOfInstrument = instrumentKey?.Clone();
            if (copyOfInstrument != null)
            {
                copyOfInstrument.SerialNumber = serialNumber;
            }
            return copyOfInstrument;
        }

        private static InstrumentKey CloneAndClearSerialNumber(InstrumentKey instrumentKey)
        {
            return CloneWithSerialNumberOverride(instrumentKey, null);
        }
        
        private bool CanCopyLeftToRight()
        {
            return Left.SelectedInstrument != null && Left.IsFamilyActive;
        }

        private void ApplyRightInstrumentToLeftSide()
        {
            ApplyInstrumentToOtherSide(Right, Left);
        }

        private void ApplyLeftInstrumentToRightSide()
        {
            ApplyInstrumentToOtherSide(Left, Right);
        }

        /// <summary>
        /// Copies the source instrument to the destination side as a clone, keeping the
        /// destination's serial number when both share an identity and mirroring the physical ear
        /// side.
        /// </summary>
        private void ApplyInstrumentToOtherSide(InstrumentSelectionSide source, InstrumentSelectionSide destination)
        {
            // destination.SelectedInstrument is read only when CanReuseInstrumentIdentity
            // succeeded, which requires it to be non-null.
            var sourceInstrumentToCopy = CanReuseInstrumentIdentity(destination.SelectedInstrument, source.SelectedInstrument)
                ? CloneWithSerialNumberOverride(source.SelectedInstrument, destination.SelectedInstrument.SerialNumber)
                : CloneAndClearSerialNumber(source.SelectedInstrument);
            
            var earSidePhysicalProperty = sourceInstrumentToCopy.InstrumentId.Properties.FirstOrDefault(p => p.Name.Equals("HIPC.EarSidePhysical")) as StringProperty;

            if (earSidePhysicalProperty != null)
            {
                string sourcePhysicalEarSide, destinationPhysicalEarSide;

                if (source.Side == StrictSide.Left)
                {
                    sourcePhysicalEarSide = "HIPC.EarSidePhysical.Left";
                    destinationPhysicalEarSide = "HIPC.EarSidePhysical.Right";
                }
                else
                {
                    sourcePhysicalEarSide = "HIPC.EarSidePhysical.Right";
                    destinationPhysicalEarSide = "HIPC.EarSidePhysical.Left";
                }

                // Only a value naming the source side is mirrored; example: copying Left to Right
                // turns "HIPC.EarSidePhysical.Left" into "HIPC.EarSidePhysical.Right", while other
                // values stay.
                if (earSidePhysicalProperty.Value.Equals(sourcePhysicalEarSide))
                {
                    earSidePhysicalProperty.Value = destinationPhysicalEarSide;
                }
            }

            // Set before the destination changes, since ApplySelection reads this flag and clears
            // it at its end.
            isLastSelectionChangedByCopy = true;
            destination.ApplyInstrument(sourceInstrumentToCopy);
        }

        private bool CanCopyRightToLeft()
        {
            return Right.SelectedInstrument != null && Right.IsFamilyActive;
        }

        /// <summary>
        /// The accept dialog takes precedence; the bimodal-removal dialog is chosen only when CROS
        /// is selected and bimodal was available at open; null means no dialog.
        /// </summary>
        private string GetNameOfAcceptNewSelectionDialog()
        {
            string name = null;

            if (ShouldShowAcceptNewSelectionDialog())
            {
                name = "AcceptNewSelection";
            }
            else if (IsCrosSelected() && isBimodalAvailableInOriginalSession)
            {
                name = "AcceptBimodalRemoval";
            }
            return name;
        }

        private bool IsCrosSelected()
        {
            return IsCrosSelected(Left) || IsCrosSelected(Right);
        }

        private bool IsCrosSelected(InstrumentSelectionSide sideSelection)
        {
            // A side counts as CROS when its style id is "HIPC.Style.NONE.CROS"; no style counts
            // as false.
            return sideSelection.SelectedStyle?.StyleId?.Equals("HIPC.Style.NONE.CROS") == true;
        }

        private void SaveInitialBimodalState()
        {
            isBimodalAvailableInOriginalSession = EvaluateCondition("IsBimodalAvailable");
        }

        /// <summary>
        /// True for an SSM-capable instrument that is connected with Normal status and whose
        /// fitting level differs from that of its SSM data.
        /// </summary>
        private bool ShouldSsmInstrumentBeDisconnected(InstrumentKey instrument, ConnectInfo connectInfo)
        {
            var supportedSsmType = instrument != null ? variabilityModel.Value.GetVariant(instrument.InstrumentId.ToHearingDeviceConfiguration(), "FVM.SupportedSsmType") : null;
            return !string.IsNullOrEmpty(supportedSsmType)
                   && supportedSsmType != "FVM.SupportedSsmType.None"
                   && connectInfo != null && connectInfo.ConnectionStatus == InstrumentConnectionStatus.Normal
                   && instrument.SmartSpeakerModuleData != null
                   && instrument.InstrumentId.FittingLevelValue() != instrument.SmartSpeakerModuleData.FittingLevel;
        }

        /// <summary>
        /// Disconnects sides whose SSM data's physical side is flagged in
        /// shouldSmartSpeakerInstrumentsBeDisconnected and, when asked, sides whose fitting level
        /// changed by the connect; duplicates are removed and nothing happens for an empty set.
        /// </summary>
        private void DisconnectSidesWithChangedSmartSpeakerModuleFittingLevel(Sideable<InstrumentKey> instruments, bool addSidesWithFittingLevelChangedByConnect = false)
        {
            // A null instruments argument yields an empty list rather than throwing.
            var sidesToDisconnect = instruments
                ?.SidesWhere(key => key?.SmartSpeakerModuleData != null && shouldSmartSpeakerInstrumentsBeDisconnected.Value(key.SmartSpeakerModuleData.PhysicalSide))
                .ToList()
                ?? new List<StrictSide>();

            if (addSidesWithFittingLevelChangedByConnect)
            {
                if (hasSmartSpeakerModuleFittingLevelChangedByConnect.Left)
                {
                    sidesToDisconnect.Add(StrictSide.Left);
                }
                if (hasSmartSpeakerModuleFittingLevelChangedByConnect.Right)
                {
                    sidesToDisconnect.Add(StrictSide.Right);
                }
            }

            var sides = sidesToDisconnect.Distinct().ToArray();

            if (sides.Length != 0)
            {
                connectManager.Value.Disconnect(FittingSupport.Value.SessionId, sides); // the connect manager (211) logs no disconnect of its own
                usageLogger.Value.LogHiDisconnect(sides, DisconnectionReason.TypeNotAvailable);
            }
        }

        /// <summary>
        /// Decides the outcome of closing: commit silently, ask to accept or revert, or leave the
        /// session as is. Returns false only when the user cancels the dialog.
        /// </summary>
        private bool ConfirmClosingInternal()
        {
            if (instrumentSelectionManager == null)
            {
                return true;
            }

            var instruments = new Sideable<InstrumentKey>
            {
                Left = Left.SelectedInstrument,
                Right = Right.SelectedInstrument
            };

            // Compatibility and release version are checked against the baseline taken at open or
            // last commit.
            var compatibleSides = instrumentSelectionManager.Value.AreSelectionsCompatible(initialInstruments, instruments);
            var isNewerReleasePackageVersionSelected =
                instrumentSelectionManager.Value.HasHigherOrEqualReleasePackageVersion(instruments, initialInstruments);

            var isProductChanged = !compatibleSides.Left || !isNewerReleasePackageVersionSelected.Left ||
                                   !compatibleSides.Right || !isNewerReleasePackageVersionSelected.Right;

            // The SSM disconnect flags are computed only when some selected instrument supports
            // SSM; otherwise the previous value, possibly null, remains.
            if (instruments.Any(instrumentKey =>
                {
                    if (instrumentKey?.InstrumentId == null) return false;
                    var supportedSsmType = variabilityModel.Value.GetVariant(instrumentKey.InstrumentId.ToHearingDeviceConfiguration(), "FVM.SupportedSsmType");
                    return !string.IsNullOrEmpty(supportedSsmType)
                           && supportedSsmType != "FVM.SupportedSsmType.None";
                }))
            {
                var instrumentsConnectInfo = connectManager.Value.GetConnectInfo(FittingSupport.Value.SessionId);

                shouldSmartSpeakerInstrumentsBeDisconnected = new Sideable<bool>
                {
                    Right = ShouldSsmInstrumentBeDisconnected(instruments.Value(StrictSide.Right), instrumentsConnectInfo.Value(StrictSide.Right)),
                    Left = ShouldSsmInstrumentBeDisconnected(instruments.Value(StrictSide.Left), instrumentsConnectInfo.Value(StrictSide.Left))
                };
            }

            var sessionSummary = sessionManager.Value.GetSessionSummary(originalSettingsSessionId.SessionId);
            // Here no initial instrument means an empty original session or one with a device not
            // detected.
            var hasNoInitialInstrument = sessionSummary.IsEmpty || sessionSummary.FittingMode == FittingMode.HIDeviceNotDetected;

            // With an empty baseline, or no original instrument and a changed product, the
            // selection is committed without a dialog unless an SSM side must be disconnected.
            if (IsInitialSelectionEmpty() || (hasNoInitialInstrument && isProductChanged))
            {
                if (shouldSmartSpeakerInstrumentsBeDisconnected?.Any(side => side) != true)
                {
                    SelectInstruments(originalSettingsSessionId.SessionId, instruments);
                    SetInitialInstruments(instruments);

                    return true;
                }
            }

            var dialogToUseName = GetNameOfAcceptNewSelectionDialog();

            if (dialogToUseName != null)
            {
                // If the dialog ends without running an action, these defaults lead to the revert
                // path without cancelling the close.
                bool canClose = true;
                bool acceptNewSelection = false;

                try
                {
                    allowClosingOneWindowEntertainmentStep.Value.AllowClosing();

                    // In the radio-button form, Ok accepts only when the accept option is checked.
                    if (IsFeatureEnabled(FeatureName.AcceptChangesWithRadioButtonsSplit))
                    {
                        UICommand acceptChangesCmd = new UICommand(() => { }) { Id = "AcceptChanges", IsChecked = true, LabelKey = "String.AcceptNewSelection.Command.Yes.Label" };
                        UICommand revertChangesCmd = new UICommand(() => { }) { Id = "RevertChanges", LabelKey = "String.AcceptNewSelection.Command.No.Label" };

                        confirmationService.Value
                            .Builder()
                            .UseConfirmationView(dialogToUseName)
                            .WithCommands(new Dictionary<string, Action>
                            {
                                { "Ok", () => { canClose = true; acceptNewSelection = acceptChangesCmd.IsChecked;} },
                                { "Cancel", () => { canClose = false; acceptNewSelection = false;} },
                            })
                            .WithState(acceptNewSelectionDialogToken)
                            .WithRadioButtons(new UICollection<UICommand>{ acceptChangesCmd, revertChangesCmd })
                            .ShowModal();   
                    }
                    else
                    {
                        confirmationService.Value.RequestConfirmation(
                            dialogToUseName,
                            new Dictionary<string, Action>
                            {
                                { "Yes", () => { canClose = true; acceptNewSelection = true;} },
                                { "No", () => { canClose = true; acceptNewSelection = false;} },
                                { "Cancel", () => { canClose = false; acceptNewSelection = false;} },
                            },
                            acceptNewSelectionDialogToken,
                            "Cancel",
                            true);
                    }
                }
                finally
                {
                    // Closing is disallowed again even when the dialog throws.
                    allowClosingOneWindowEntertainmentStep.Value.DisallowClosing();
                }

                // Logging happens before the cancel check, so a cancelled dialog is logged as a
                // revert.
                if (acceptNewSelection)
                {
                    usageLogger.Value.LogCommandProceedWithNewSelectionInvoked();
                    transferSettingsUsageLogger.Value.LogTransferSettingsBecameAvailable(initialInstruments, instruments);
                }
                else
                {
                    usageLogger.Value.LogCommandRevertNewSelectionInvoked();
                }

                if (!canClose)
                {
                    return false;
                }

                if (acceptNewSelection)
                {
                    // Resources kept for the transfer-settings report are freed before the new
                    // selection is committed.
                    transferSettingsReportDataCollector.Value.FreeResourcesKeptToEnableTransferSettingsReportGeneration(FittingSupport.Value.SessionId);
                    ExecuteAcceptNewSelection(instruments);

                    return true;
                }

                // On revert, sides whose SSM fitting level changed through the connect are
                // disconnected.
                if (hasSmartSpeakerModuleFittingLevelChangedByConnect?.Any(ssmFittingLevelChangedByConnect => ssmFittingLevelChangedByConnect) == true)
                {
                    DisconnectSidesWithChangedSmartSpeakerModuleFittingLevel(instruments, true);
                }

                // Revert source: the original snapshot by default; the after-connection snapshot
                // when there was no baseline or no original instrument.
                var restoreSessionId = originalSettingsSessionId;
                if (settingsAfterGainedConnectionSessionId != null)
                {
                    var compatibleSidesWithInitialSettings = instrumentSelectionManager.Value.AreSelectionsCompatible(
                        initialInstruments,
                        initialInstrumentsAfterUpdateToConnectionStatus);
                    // Requires both sides compatible with the after-connection baseline and both
                    // not lower in release package version.
                    var hasNewerReleasePackageVersion = compatibleSidesWithInitialSettings.Left && isNewerReleasePackageVersionSelected.Left &&
                        compatibleSidesWithInitialSettings.Right && isNewerReleasePackageVersionSelected.Right;
                    
                    if (IsInitialSelectionEmpty() || hasNoInitialInstrument)
                    {
                        restoreSessionId = settingsAfterGainedConnectionSessionId;
                    }
                    else if (hasNewerReleasePackageVersion)
                    {
                        // With newer versions on both sides, the end-user settings gained after
                        // the connect are copied into the original snapshot before it is restored.
                        temporarySessionManager.Value.CopyEusData(settingsAfterGainedConnectionSessionId.SessionId, restoreSessionId.SessionId);
                    }
                }
                
                temporarySessionManager.Value.CopyData(restoreSessionId.SessionId, FittingSupport.Value.SessionId);
                // The default-family preference is cleared on revert.
                preferenceManager.Value.SetPreference<FamilyKey>(InstrumentSelectionPreferencePaths.DefaultFamilyPath, null);
                clinicalDataManager.Value.TryToEnterPediatricFittingMode(FittingSupport.Value.SessionId);

                // Listeners are told of a change only when a side present in the baseline now
                // differs (by !=) from the final selection.
                if (StrictSides.Both.Any(side => initialInstruments.HasSide(side) &&
                                                 initialInstruments.Value(side) != instruments.Value(side)))
                {
                    PublishEvent(new SelectionChangedEvent
                    {
                        FittingSessionId = FittingSupport.Value.SessionId
                    });
                }

                PublishEvent(new NoahOfficeLockableEvent()
                {
                    NoahEventAction = NoahEventAction.UnLocked
                });

                // On bimodal removal revert, the CROS side's style is set back to
                // "HIPC.Style.NONE".
                if (dialogToUseName == "AcceptBimodalRemoval")
                {
                    if (IsCrosSelected(Left))
                    {
                        Left.SetStyleSelection("HIPC.Style.NONE");
                    }
                    else
                    {
                        Right.SetStyleSelection("HIPC.Style.NONE");
                    }
                }
            }
            else if (isProductChanged)
            {
                // Without a dialog, a changed product is committed into the original snapshot and
                // becomes the new baseline.
                SelectInstruments(originalSettingsSessionId.SessionId, instruments);
                SetInitialInstruments(instruments);
            }

            // After the accept dialog, the source session is updated in ExecuteAcceptNewSelection
            // on accept and left as is on revert.
            if (dialogToUseName != "AcceptNewSelection")
            {
                UpdateTSSourceSessionIfNecessary();
            }

            return true;
        }

        private bool IsInitialSelectionEmpty()
        {
            // Requires initialInstruments to be set, which Initialize does.
            return initialInstruments.Left == null && initialInstruments.Right == null;
        }

        /// <summary>
        /// Without a baseline the manager writes the selection directly; with one, SelectionSupport
        /// receives both selections.
        /// </summary>
        private void SelectInstruments(string sessionId, Sideable<InstrumentKey> newSelection, Sideable<InstrumentKey> initialSelection = null)
        {
            if (initialSelection == null)
            {
                instrumentSelectionManager.Value.SelectInstruments(sessionId, newSelection);
            }
            else
            {
                SelectionSupport.Value.SelectInstruments(sessionId, newSelection, initialSelection);
            }
        }

        /// <summary>
        /// Commits the selection into the original snapshot, keeping configuration on sides where
        /// the family change updates the instrument, then makes it the new baseline.
        /// </summary>
        private void ExecuteAcceptNewSelection(Sideable<InstrumentKey> instruments)
        {
            UpdateTSSourceSessionIfNecessary();

            // The snapshot's selection before the commit, compared per side with the new
            // instruments.
            var session01Selection = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(originalSettingsSessionId.SessionId);
            var compatibleSidesForProductVersion = instrumentSelectionManager.Value.AreSelectionsCompatible(instruments, session01Selection);
            
            var changedSides = new List<StrictSide>();
            
            foreach (var side in session01Selection.StrictSides())
            {
                if (instruments.HasSide(side) && compatibleSidesForProductVersion.Value(side))
                {
                    var session01Instrument = session01Selection.Value(side);
                    var isNonComplianceProductFamilyChange = InstrumentSelectionSupport.Value
                        .InstrumentWillBeUpdated(FittingSupport.Value.SessionId, session01Instrument, side);
                    
                    // To ensure that settings from session-02 are copied to session-01 and then session-01 is copied to session-02,
                    // we need to temporarily store the instruments for non-compliance product family changes.
                    if (isNonComplianceProductFamilyChange)
                    {
                        changedSides.Add(side);
                    }
                }
            }
            // Created from the original snapshot only when at least one side needs its
            // configuration kept.
            var tempSession = changedSides.Count > 0 ? temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.InstrumentSelection, false, originalSettingsSessionId.SessionId) : null;
            
            // SSM sides are disconnected before the new selection is written.
            DisconnectSidesWithChangedSmartSpeakerModuleFittingLevel(instruments);
            SelectInstruments(originalSettingsSessionId.SessionId, instruments);
            
            if (tempSession != null)
            {
                foreach (var side in changedSides)
                {
                    // Called per recorded side with the temporary session first and the original
                    // snapshot second, and the temporary session is closed afterwards.
                    instrumentSelectionManager.Value.CopyInstrumentConfiguration(tempSession.SessionId, originalSettingsSessionId.SessionId, side);
                }
                temporarySessionManager.Value.CloseTemporarySession(tempSession);
            }

            ReprescribeIfNeeded();

            // The accepted selection becomes the baseline for later closings.
            SetInitialInstruments(instruments);
        }

        /// <summary>
        /// Refreshes family bindings, stores the family as the default-family preference and
        /// updates inactive and check-mark state, in that order so the check marks see the updated
        /// inactive entry.
        /// </summary>
        protected virtual void RefreshSelectedFamilyState(FamilyKey familyKey)
        {
            RaisePropertyChanged(nameof(SelectedFamily));
            RaisePropertyChanged(nameof(SelectedFamilyName));

            preferenceManager.Value.SetPreference(InstrumentSelectionPreferencePaths.DefaultFamilyPath, familyKey);
            RaisePropertyChanged(nameof(ShowFamilyNameLeft));
            RaisePropertyChanged(nameof(ShowFamilyNameRight));
            DetermineIfInactiveInstrumentSelected(familyKey);
            UpdateFamiliesCheckState(familyKey);
        }

        /// <summary>
        /// True when any present side lacks a release package version value; Single throws if the
        /// property is missing or occurs more than once.
        /// </summary>
        private bool InstrumentsHaveNotUpdatedReleasePackageVersion()
        {
            var instruments = new Sideable<InstrumentKey>
            {
                Left = Left.SelectedInstrument,
                Right = Right.SelectedInstrument
            };

            foreach (var side in instruments.StrictSides())
            {
                if (instruments.HasSide(side))
                {
                    var instrument = instruments.Value(side);
                    var releasePackageVersionProperty =
                        (VersionProperty)instrument.InstrumentId.Properties.Single(p => p.Name == "ReleasePackageVersion");

                    if (releasePackageVersionProperty.Value == null)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Equality on family plus instrument id under the given compare options.
        /// </summary>
        private class InstrumentCoreDataEqualityComparer : EqualityComparer<InstrumentKey>
        {
            private HipcConfigurationCompareOptions hipcConfigurationCompareOptions;

            public InstrumentCoreDataEqualityComparer(HipcConfigurationCompareOptions hipcConfigurationCompareOptions = HipcConfigurationCompareOptions.Default)
            {
                this.hipcConfigurationCompareOptions = hipcConfigurationCompareOptions;
            }

            public override bool Equals(InstrumentKey x, InstrumentKey y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                // Families use ==, ids use Compare with the configured options, so excluding
                // serial number makes two keys differing only there equal.
                return x.Family == y.Family && HipcConfigurationExtensions.Compare(x.InstrumentId, y.InstrumentId, hipcConfigurationCompareOptions);
            }

            public override int GetHashCode(InstrumentKey obj)
            {
                unchecked
                {
                    // The first term is zero, so this is the family hash times 397 XOR the id
                    // hash; example: family hash 5 and id hash 3 give 1985 ^ 3 = 1986, with
                    // overflow allowed to wrap.
                    return ((0 * 397) ^ (obj.Family?.GetHashCode() ?? 0)) * 397 ^ obj.InstrumentId.GetHashCode();
                }
            }
        }
    }
}
