/*
 * Runs a real-ear-measurement settings tool. Initialize builds seven trimmer-backed UI elements,
 * records queries for their trimmers, activates the REM manager on the first program when
 * instruments are connected, and starts a temporary session whose token is kept for closing. Two
 * string snapshots of trimmer values, initial and current, are compared to decide whether the
 * reset command is enabled. Gain and MPO matrix values are captured separately, so that on closing
 * the user can choose to keep or discard gain changes, which leads to restoring the session data
 * or to deactivating REM. The UI elements and query arrays exist only after Initialize, and the
 * subscription, snapshot and data methods all dereference them.
 */
namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using JetBrains.Annotations;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// REM Settings view model
    /// </summary>
    [Export(typeof(RemSettingsViewModel))]
    public class RemSettingsViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Preset used each time REM is activated: in Initialize, after a connection is gained, and
        /// when session closing is postponed. The reset commands can apply either preset
        /// independently of this one.
        /// </summary>
        private const RealEarMeasurementDefaultSetting DefaultPreset = RealEarMeasurementDefaultSetting.SpeechInQuiet;

        /// <summary>
        /// Services are held as Lazy, so each is created only when its Value is first read. The
        /// shown code first reads most of them during Initialize or later event handling.
        /// </summary>
        private readonly Lazy<IBatteryManager> batteryManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IRealEarMeasurementManager> remManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly IRemSessionSupport remSessionSupport;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory;
        private readonly AntiFeedbackSystemToggle.Factory antiFeedbackSystemToggleFactory;
        private readonly AdaptationManager.Factory adaptationManagerFactory;
        private readonly FrequencyLoweringToggle.Factory frequencyLoweringToggleFactory;
        /// <summary>
        /// Maps each concrete trimmer path to its value string, captured only on a
        /// RemSettingsRestoredEvent. It is the baseline that AreSettingsChanged compares against,
        /// and its keys decide which trimmer changes refresh the current snapshot.
        /// </summary>
        private readonly IDictionary<string, string> initialSettings = new Dictionary<string, string>();
        /// <summary>
        /// Same shape as initialSettings, but rewritten on every relevant trimmer change, on
        /// settings requery and whenever the initial snapshot is taken.
        /// </summary>
        private readonly IDictionary<string, string> currentSettings = new Dictionary<string, string>();

        /// <summary>
        /// Static, so every instance shares this token. It tags the connect-instruments banner or
        /// dialog so that both can later be closed by the token alone.
        /// </summary>
        private static Guid ConnectInstrumentsToken = Guid.NewGuid();
        /// <summary>
        /// Started in Initialize and replaced whenever a connection is gained. Its SessionId is the
        /// source passed to RestoreSessionData when gain is discarded. It is null only briefly
        /// inside OnConnectedSidesChanged.
        /// </summary>
        private TemporarySessionId temporarySessionToken;

        /// <summary>
        /// Written only by the closing dialog callbacks. True makes ConfirmClosing restore session
        /// data; the default false makes it deactivate REM instead.
        /// </summary>
        private bool restoreGain;

        /// <summary>
        /// Seven queries, one per UI element. Each has the first three path parts left null and
        /// only the group and trimmer name copied from the element's Path, and each is expanded
        /// into concrete paths by QueryTrimmerPaths.
        /// </summary>
        private string[] settingsTrimmerQueries;
        /// <summary>
        /// Locator name of the active program. AreSettingsChanged compares the program part of each
        /// snapshot key against it.
        /// </summary>
        private string activeProgram;
        /// <summary>
        /// Queries for the Gain/MPO and Gain/Gain matrix trimmers under SystemPart.Program. Their
        /// values are what the leave-tool gain prompt compares.
        /// </summary>
        private string[] monitoredMatrixTrimmersQueries;
        /// <summary>
        /// Stays null until a connection is gained or the first RemSettingsRestoredEvent arrives.
        /// While it is null, AreRelatedMatrixTrimmersChanged reports no change, so no gain prompt
        /// appears.
        /// </summary>
        private IReadOnlyDictionary<string, MatrixTrimmerValue> initialMatrixTrimmerValues;

        /// <summary>
        /// Initializes a new instance of the RemSettingsViewModel class.
        /// </summary>
        /// <param name="batteryManager">The BatteryManager</param>
        /// <param name="trimmerManager">The trimmer manager.</param>
        /// <param name="programManager">The program manager.</param>
        /// <param name="remManager">The REM manager</param>
        /// <param name="connectedSidesInfo">The connected sides info</param>
        /// <param name="confirmationService">The application confirmation service.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="temporarySessionManager">The temporary session manager</param>
        /// <param name="tinnitusSupport">The tinnitus support</param>
        /// <param name="viewModelSupport">The View Model Support</param>
        /// <param name="selectionSupport">The selection support.</param>
        /// <param name="fittingSupport">The fitting support.</param>
        /// <param name="remSessionSupport">The REM session support</param>
        /// <param name="undoRedoManager">The undo/redo manager.</param>
        /// <param name="noiseSuppressionTrimmerFactory">The factory for the NoiseSuppressionTrimmer</param>
        /// <param name="antiFeedbackSystemToggleFactory">The factory for the AntiFeedbackSystemToggle</param>
        /// <param name="adaptationManagerFactory">The factory for the AdaptationManager</param>
        /// <param name="frequencyLoweringToggleFactory">The factory for the FrequencyLoweringToggle</param>
        [ImportingConstructor]
        [UsedImplicitly]
        public RemSettingsViewModel(
            Lazy<IBatteryManager> batteryManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IProgramManager> programManager,
            Lazy<IRealEarMeasurementManager> remManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IConfirmationService> confirmationService,
            Lazy<INotificationService> notificationService,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            IRemSessionSupport remSessionSupport,
            Lazy<IUndoRedoManager> undoRedoManager,
            NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory,
            AntiFeedbackSystemToggle.Factory antiFeedbackSystemToggleFactory,
            AdaptationManager.Factory adaptationManagerFactory,
            FrequencyLoweringToggle.Factory frequencyLoweringToggleFactory)
            : base(viewModelSupport)
        {
            // The constructor only stores dependencies. None of the UI element properties exist
            // until Initialize runs.
            this.batteryManager = batteryManager;
            this.trimmerManager = trimmerManager;
            this.programManager = programManager;
            this.remManager = remManager;
            this.connectedSidesInfo = connectedSidesInfo;
            this.confirmationService = confirmationService;
            this.notificationService = notificationService;
            this.temporarySessionManager = temporarySessionManager;
            this.tinnitusSupport = tinnitusSupport;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.remSessionSupport = remSessionSupport;
            this.undoRedoManager = undoRedoManager;
            this.noiseSuppressionTrimmerFactory = noiseSuppressionTrimmerFactory;
            this.antiFeedbackSystemToggleFactory = antiFeedbackSystemToggleFactory;
            this.adaptationManagerFactory = adaptationManagerFactory;
            this.frequencyLoweringToggleFactory = frequencyLoweringToggleFactory;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the adaptation manager is available.
        /// </summary>
        public bool ShowAdaptationManager { get; set; } = true;

        /// <summary>
        /// Gets the default REM settings commands
        /// </summary>
        public UICommandCollection DefaultPresets { get; } = new UICommandCollection();

        /// <summary>
        /// Gets or sets the noise manangement UI element
        /// </summary>
        public TrimmerBasedHierarchicalUIData NoiseManagement { get; private set; }

        /// <summary>
        /// Gets or sets the noise reduction (simple) UI element
        /// </summary>
        public TrimmerBasedHierarchicalUIData NoiseReductionSimple { get; private set; }

        /// <summary>
        /// Gets or sets the noise reduction (complex) UI element
        /// </summary>
        public TrimmerBasedHierarchicalUIData NoiseReductionComplex { get; private set; }

        /// <summary>
        /// Gets or sets the beamformer pattern UI element
        /// </summary>
        public TrimmerBasedHierarchicalUIData BeamFormerPattern { get; private set; }

        /// <summary>
        /// Gets or sets the anti-feedback system UI element.
        /// </summary>
        public TrimmerBasedToggleCommand AntiFeedbackSystemToggle { get; private set; }

        /// <summary>
        /// Gets or sets the adaptation manager UI element.
        /// </summary>
        public TrimmerBasedHierarchicalUIData AdaptationManager { get; private set; }

        /// <summary>
        /// Gets or sets the frequency lowering system toggle command.
        /// </summary>
        public TrimmerBasedToggleCommand FrequencyLoweringToggle { get; private set; }

        /// <summary>
        /// The currently selected default preset
        /// </summary>
        public UICommand SelectedDefaultPreset
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets a value indicating whether the active side has connected instruments
        /// </summary>
        public bool HasConnectedInstruments
        {
            // Set from the connected sides in Initialize and on every ConnectedSidesChangedEvent.
            // The can-execute checks of the reset command and of both preset commands read it.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The command for resetting to the selected preset
        /// </summary>
        public UICommand DefaultCommand { get; set; }

        /// <summary>
        /// The command for showing related documentation
        /// </summary>
        public UICommand HelpCommand { get; set; }

        /// <summary>
        /// Gets the help ID for the tool view
        /// </summary>
        public override string HelpId => "Help.23_Fitting_REM";

        /// <summary>
        /// Gets a value indicating whether this tool should be displayed to the user in tool bar or not.
        /// </summary>
        public bool ShowRemLauncherView { get; set; }

        /// <summary>
        /// Gets a value indicating whether notification banners are used for User Notifications.
        /// </summary>
        public bool UseNotificationBanners { get; set; }

        /// <summary>
        /// Gets a value whether this tool is enabled or not
        /// </summary>
        public bool ToolEnabled
        {
            // False only when the fitting-in-charger condition holds and at least one side reports
            // charging.
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Refreshes only the current snapshot and leaves the initial one alone. After a requery,
        /// the reset command therefore compares the re-read values against the unchanged baseline.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            UpdateToolEnabledBasedOnBatteryChargingState();

            InitializeData();
            CreateCurrentSettingsSnapshot();
        }

        /// <summary>
        /// Also subscribes each UI element, so all seven must already have been created by
        /// Initialize. UnsubscribeFromEvents mirrors this list entry for entry; keep the two lists
        /// in step.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);

            NoiseManagement.SubscribeToEvents();
            NoiseReductionSimple.SubscribeToEvents();
            NoiseReductionComplex.SubscribeToEvents();
            BeamFormerPattern.SubscribeToEvents();
            AntiFeedbackSystemToggle.SubscribeToEvents();
            AdaptationManager.SubscribeToEvents();
            FrequencyLoweringToggle.SubscribeToEvents();

            SubscribeToEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinished);
            SubscribeToEvent<RemSettingsRestoredEvent>(OnRemSettingsRestored);
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);

            SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);

            base.SubscribeToEvents();
        }

        /// <summary>
        /// Mirror of SubscribeToEvents, covering the same events and elements.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);

            NoiseManagement.UnsubscribeFromEvents();
            NoiseReductionSimple.UnsubscribeFromEvents();
            NoiseReductionComplex.UnsubscribeFromEvents();
            BeamFormerPattern.UnsubscribeFromEvents();
            AntiFeedbackSystemToggle.UnsubscribeFromEvents();
            AdaptationManager.UnsubscribeFromEvents();
            FrequencyLoweringToggle.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinished);
            UnsubscribeFromEvent<RemSettingsRestoredEvent>(OnRemSettingsRestored);
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);

            UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);

            base.UnsubscribeFromEvents();
        }

        /// <summary>
        /// On initialize, initialize data and create settings snapshots
        /// </summary>
        public override void Initialize()
        {
            // The Lock is published before anything else is set up. The matching Unlock is
            // published in CleanupAfterClosing.
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Lock });

            // Three noise elements and the beamformer element come from one factory, each keyed by
            // its own name. Every element exposes a Path, which the queries below are built from.
            NoiseManagement = noiseSuppressionTrimmerFactory("RemNoiseManagement");
            NoiseReductionSimple = noiseSuppressionTrimmerFactory("RemNoiseReductionAttenuationInSimple");
            NoiseReductionComplex = noiseSuppressionTrimmerFactory("RemNoiseReductionAttenuationInComplex");
            BeamFormerPattern = noiseSuppressionTrimmerFactory("RemBeamFormerPattern");
            AntiFeedbackSystemToggle = antiFeedbackSystemToggleFactory();
            AdaptationManager = adaptationManagerFactory();
            // Availability is copied once, at creation time. Changing ShowAdaptationManager
            // afterwards does not reach the element.
            AdaptationManager.IsAvailable = ShowAdaptationManager;
            FrequencyLoweringToggle = frequencyLoweringToggleFactory();

            // Example: if NoiseManagement.Path has group G and trimmer T, its query is
            // Create(null, null, null, G, T). CreateSettingsSnapshot later expands that query into
            // every concrete path the trimmer manager returns for it.
            this.settingsTrimmerQueries = new[] {
                TrimmerPath.Create(
                    null,
                    null,
                    null,
                    TrimmerPath.GetPart(NoiseManagement.Path, TrimmerPathKey.TrimmerGroup),
                    TrimmerPath.GetPart(NoiseManagement.Path, TrimmerPathKey.Trimmer)),
                TrimmerPath.Create(
                    null,
                    null,
                    null,
                    TrimmerPath.GetPart(NoiseReductionSimple.Path, TrimmerPathKey.TrimmerGroup),
                    TrimmerPath.GetPart(NoiseReductionSimple.Path, TrimmerPathKey.Trimmer)),
                TrimmerPath.Create(
                    null,
                    null,
                    null,
                    TrimmerPath.GetPart(NoiseReductionComplex.Path, TrimmerPathKey.TrimmerGroup),
                    TrimmerPath.GetPart(NoiseReductionComplex.Path, TrimmerPathKey.Trimmer)),
                TrimmerPath.Create(
                    null,
                    null,
                    null,
                    TrimmerPath.GetPart(BeamFormerPattern.Path, TrimmerPathKey.TrimmerGroup),
                    TrimmerPath.GetPart(BeamFormerPattern.Path, TrimmerPathKey.Trimmer)),
                TrimmerPath.Create(
                    null,
                    null,
                    null,
                    TrimmerPath.GetPart(AntiFeedbackSystemToggle.Path, TrimmerPathKey.TrimmerGroup),
                    TrimmerPath.GetPart(AntiFeedbackSystemToggle.Path, TrimmerPathKey.Trimmer)),
                TrimmerPath.Create(
                    null,
                    null,
                    null,
                    TrimmerPath.GetPart(AdaptationManager.Path, TrimmerPathKey.TrimmerGroup),
                    TrimmerPath.GetPart(AdaptationManager.Path, TrimmerPathKey.Trimmer)),
                TrimmerPath.Create(
                    null,
                    null,
                    null,
                    TrimmerPath.GetPart(FrequencyLoweringToggle.Path, TrimmerPathKey.TrimmerGroup),
                    TrimmerPath.GetPart(FrequencyLoweringToggle.Path, TrimmerPathKey.Trimmer))
            };

            // Results from both queries are merged into one dictionary keyed by path. A path
            // returned by both queries would make ToDictionary throw.
            this.monitoredMatrixTrimmersQueries = new[] {
                TrimmerPath.Create(SystemPart.Program, null, null, "Gain", "MPO"),
                TrimmerPath.Create(SystemPart.Program, null, null, "Gain", "Gain")
            };

            // The session id is read once here and reused for activation and for the mute check
            // below.
            string activeFittingSessionId = this.fittingSupport.Value.SessionId;

            // The active program is set before the elements are initialized, so the reset
            // command's program filter has a value before any comparison runs.
            UpdateActiveProgram();
            InitializeData();

            StrictSide[] connectedSides = this.connectedSidesInfo.Value.ConnectedSides;
            // An empty array gives false, which leaves all preset commands disabled.
            HasConnectedInstruments = connectedSides.Any();

            // base.Initialize runs only after the elements and queries exist. The REM tool is then
            // entered and the temporary session is started.
            base.Initialize();
            this.remSessionSupport.EnteredRemTool();
            this.temporarySessionToken = this.temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.RemSettings);

            if (HasConnectedInstruments)
            {
                // REM is activated here only when instruments are connected, always on Program1
                // with DefaultPreset. Without instruments, activation happens in
                // OnConnectedSidesChanged once a connection is gained.
                this.remManager.Value.Activate(activeFittingSessionId, ProgramSlot.Program1, DefaultPreset);
            }

            // A muted microphone on the first program suppresses the connect prompt below.
            bool isMicrophoneMuted = IsMicrophoneMutedOnFirstProgram(activeFittingSessionId);

            // The prompt appears only when no instrument is connected and the first program's
            // microphone is not muted. Example: no sides and tinnitus not supported gives false
            // from the mute check, so the prompt is shown.
            if (!HasConnectedInstruments && !isMicrophoneMuted)
            {
                // With banners, the user gets a notification whose Connect action runs the menu
                // connect command. Otherwise a modal dialog with a single no-op Ok is queued
                // through BeginInvoke instead of being shown inside Initialize.
                if (this.UseNotificationBanners)
                {
                    this.notificationService.Value.RequestNotification(
                        new Dictionary<string, Action>
                        {
                            { "Connect", () => TryExecuteCommand("MenuAndToolBar.Connect") }
                        },
                        "String.Common.Notification.ConnectInstruments.Message",
                        Severity.Information,
                        ConnectInstrumentsToken);
                }
                else
                {
                    // Tagged with ConnectInstrumentsToken, so OnConnectedSidesChanged can close it
                    // once instruments appear.
                    BeginInvoke(
                        () => this.confirmationService.Value.Builder()
                        .WithCommands(new Dictionary<string, Action>
                        {
                                            { "Ok", () => { } },
                        })
                        .WithTitleAndContentKeys("String.RemSettings.Confirmation.ConnectInstruments.Title", "String.RemSettings.Confirmation.ConnectInstruments.Message")
                        .WithSeverity(Severity.Information)
                        .WithToken(ConnectInstrumentsToken)
                        .ShowModal());
                }
            }

            // The enable state is computed last, after all other setup.
            UpdateToolEnabledBasedOnBatteryChargingState();
        }

        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            // IsRemToolActive simply mirrors the HI_Connected condition.
            RegisterCondition("IsRemToolActive", _ => EvaluateCondition("HI_Connected"));
        }

        /// <summary>
        /// Both checks use Program1 only. The &amp;&amp; short-circuits, so IsMicrophoneMuted is
        /// asked only when tinnitus is supported for the session.
        /// </summary>
        private bool IsMicrophoneMutedOnFirstProgram(string sessionId)
        {
            return this.tinnitusSupport.Value.IsTinnitusSupported(sessionId)
                   && this.tinnitusSupport.Value.IsMicrophoneMuted(sessionId, ProgramSlot.Program1);
        }

        /// <summary>
        /// On cleanup after closing, close the temporary session and unlock the office
        /// </summary>
        public override void CleanupAfterClosing()
        {
            // Closes whichever temporary session is current, either the one from Initialize or the
            // one from the last gained connection. The Unlock matches the Lock published in
            // Initialize.
            this.temporarySessionManager.Value.CloseTemporarySession(this.temporarySessionToken);
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Unlock });

            // Only the banner form is closed here; a modal connect dialog is not closed by this
            // method.
            if (this.UseNotificationBanners)
            {
                this.notificationService.Value.CloseNotifications(ConnectInstrumentsToken);
            }

            base.CleanupAfterClosing();
        }

        /// <summary>
        /// Confirms and restores settings as necessary
        /// </summary>
        /// <param name="statesToEnter">The states to enter.</param>
        /// <returns>A value indicating whether closing should proceed or not</returns>
        public override bool ConfirmClosing(string[] statesToEnter)
        {
            // The Cancel callbacks set this local to false through their closures. It is read
            // after the dialog call, so choosing Cancel there vetoes closing.
            var canClose = true;

            // The gain prompt is considered only when a side was disconnected during the REM
            // session or the deactivation warning applies. Even then it appears only if the
            // Gain/MPO matrix values differ from the captured ones.
            if (this.remSessionSupport.HasAnySideBeenDisconnected || CanShowDeactivationWarning())
            {
                if (AreRelatedMatrixTrimmersChanged())
                {
                    // Two dialog forms exist behind this feature toggle. In the radio-button form,
                    // Accept starts checked, and Ok stores whether Discard is checked. Example:
                    // the user selects Discard and presses Ok, so restoreGain becomes true and the
                    // session data is restored below.
                    if (IsFeatureEnabled(FeatureName.NH_49783_01_UseRadioButtonsForSaveRemGain))
                    {
                        var acceptChangesCmd = new UICommand(() => { })
                                       {
                                           Id = "AcceptChanges",
                                           IsChecked = true,
                                           LabelKey = "String.LeaveRemTool.SaveGain.Accept"
                                       };

                        var revertChangesCmd = new UICommand(() => { })
                                       {
                                           Id = "RevertChanges",
                                           LabelKey = "String.LeaveRemTool.SaveGain.Discard"
                                       };

                        this.confirmationService.Value.Builder()
                            .WithCommands(new Dictionary<string, Action>
                            {
                                   { "Ok", () => this.restoreGain = revertChangesCmd.IsChecked },
                                   { "Cancel", () => canClose = false }
                            })
                            .WithTitleAndContentKeys("String.LeaveRemTool.SaveGain.Title", "String.LeaveRemTool.SaveGain.Content")
                            .WithSeverity(Severity.Warning)
                            .MakePrimary("Ok")
                            .WithRadioButtons(new UICollection<IPhoenixCommand> { acceptChangesCmd, revertChangesCmd })
                            .ShowModal();
                    }
                    else
                    {
                        // The button form maps Accept to keeping gain, Discard to restoring it,
                        // and Cancel to staying in the tool.
                        this.confirmationService.Value.RequestConfirmation(
                            "LeaveRemToolView",
                            new Dictionary<string, Action>
                            {
                                { "Accept", () => this.restoreGain = false },
                                { "Discard", () => this.restoreGain = true },
                                { "Cancel", () => canClose = false }
                            },
                            Severity.Warning,
                            true);
                    }
                }
            }

            // If closing proceeds, restoreGain picks the path: true restores REM data using the
            // temporary session and the fitting session ids, false deactivates REM for the fitting
            // session.
            if (canClose && base.ConfirmClosing())
            {
                if (this.restoreGain)
                {
                    this.remManager.Value.RestoreSessionData(this.temporarySessionToken.SessionId, this.fittingSupport.Value.SessionId);
                }
                else
                {
                    this.remManager.Value.Deactivate(this.fittingSupport.Value.SessionId);
                }
            }

            return canClose && base.ConfirmClosing();
        }

        /// <summary>
        /// DefaultCommand needs connected instruments and changed settings. Each preset command
        /// needs connected instruments only.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            DefaultCommand = new UICommand(
                ResetToSelectedPreset,
                () => HasConnectedInstruments && AreSettingsChanged())
                             {
                                 Id = "Default",
                                 LabelKey = "String.RemSettings.Command.ResetSettings.Label",
                                 DescriptionKey = "String.RemSettings.Command.ResetSettings.Description",
                             };

            // Wraps the existing OpenHelp command and adds the Help-specific id, graphic and
            // alignment.
            HelpCommand = new UICommand(GetCommand("OpenHelp"))
                              {
                                  Id = "Help",
                                  GraphicKey = "Help",
                                  Alignment = ButtonAlignment.Right
                              };

            // The id and label key are derived from the enum name. Example: SpeechInQuiet gives id
            // RemSettings.Command.Default.SpeechInQuiet and label key
            // String.RemSettings.Command.Default.SpeechInQuiet.Label.
            DefaultPresets.Add(new UICommand(
                () => ResetToPreset(RealEarMeasurementDefaultSetting.SpeechInQuiet),
                () => HasConnectedInstruments)
            {
                Id = GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.SpeechInQuiet),
                LabelKey = GetDefaultRemSettingsCommandLabelKey(RealEarMeasurementDefaultSetting.SpeechInQuiet)
            });

            DefaultPresets.Add(new UICommand(
                () => ResetToPreset(RealEarMeasurementDefaultSetting.SpeechInNoise),
                () => HasConnectedInstruments)
            {
                Id = GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.SpeechInNoise),
                LabelKey = GetDefaultRemSettingsCommandLabelKey(RealEarMeasurementDefaultSetting.SpeechInNoise)
            });

            // Starts on the SpeechInQuiet command, matching DefaultPreset. FirstOrDefault yields
            // null if no command has that id.
            SelectedDefaultPreset = DefaultPresets.FirstOrDefault(
                preset => preset.Id == GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.SpeechInQuiet));
        }

        private static string GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting defaultPreset)
        {
            return "RemSettings.Command.Default." + defaultPreset;
        }

        private static string GetDefaultRemSettingsCommandLabelKey(RealEarMeasurementDefaultSetting defaultPreset)
        {
            return "String.RemSettings.Command.Default." + defaultPreset + ".Label";
        }

        /// <summary>
        /// Maps the selected command's Id back to a preset by comparing it against the generated
        /// ids. An id that matches neither preset stays at SpeechInQuiet.
        /// </summary>
        private void ResetToSelectedPreset()
        {
            var defaultPreset = RealEarMeasurementDefaultSetting.SpeechInQuiet;

            if (SelectedDefaultPreset.Id == GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.SpeechInQuiet))
            {
                defaultPreset = RealEarMeasurementDefaultSetting.SpeechInQuiet;
            }
            else if (SelectedDefaultPreset.Id == GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.SpeechInNoise))
            {
                defaultPreset = RealEarMeasurementDefaultSetting.SpeechInNoise;
            }

            ResetToPreset(defaultPreset);
        }

        /// <summary>
        /// An undo action is created in the fitting session before the preset is applied to
        /// Program1. Its name combines the format key, the available sides and the preset label
        /// key, which equals what GetDefaultRemSettingsCommandLabelKey builds for that preset.
        /// </summary>
        private void ResetToPreset(RealEarMeasurementDefaultSetting preset)
        {
            var actionName = UndoRedoActionHelper.GetUndoRedoActionName(
                null,
                "String.UndoRedo.RemSettings.Default.Format(Value)",
                this.selectionSupport.Value.AvailableSides.ToArray(),
                new[] { $"String.RemSettings.Command.Default.{preset}.Label" });

            this.undoRedoManager.Value.CreateUndoAction(this.fittingSupport.Value.SessionId, actionName);

            this.remManager.Value.SetDefaultRemSettings(this.fittingSupport.Value.SessionId, ProgramSlot.Program1, preset);
        }

        /// <summary>
        /// With no instruments the result is false, and without tinnitus support it is true. With
        /// tinnitus support it is true only if some program on the first available side has an
        /// unmuted microphone. Example: three programs, all muted, gives false.
        /// </summary>
        private bool CanShowDeactivationWarning()
        {
            if (HasConnectedInstruments)
            {
                string sessionId = this.fittingSupport.Value.SessionId;

                if (this.tinnitusSupport.Value.IsTinnitusSupported(sessionId))
                {
                    StrictSide side = this.selectionSupport.Value.AvailableSides.First();
                    InstrumentPrograms currentInstrumentPrograms = this.programManager.Value.GetCurrentConfiguration(sessionId).Value(side);

                    // The zero-based index is turned into a program slot, so the loop covers every
                    // program of the first side's current configuration.
                    for (int index = 0; index < currentInstrumentPrograms.Programs.Length; index++)
                    {
                        if (!this.tinnitusSupport.Value.IsMicrophoneMuted(sessionId, index.ToProgramSlot()))
                        {
                            return true;
                        }
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Re-reads all seven elements. Called from Initialize, settings requery, program changes
        /// and gained connections.
        /// </summary>
        private void InitializeData()
        {
            NoiseManagement.Initialize();
            NoiseReductionSimple.Initialize();
            NoiseReductionComplex.Initialize();
            BeamFormerPattern.Initialize();
            AntiFeedbackSystemToggle.Initialize();
            AdaptationManager.Initialize();
            FrequencyLoweringToggle.Initialize();
        }

        /// <summary>
        /// Events for other sessions are ignored. The reset command is refreshed because the active
        /// program, which its comparison filters on, may have changed.
        /// </summary>
        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                UpdateActiveProgram();
                InitializeData();
                this.DefaultCommand.Refresh();
            }
        }

        /// <summary>
        /// The current snapshot is refreshed only when a changed path shares a group.trimmer name
        /// with an initial-snapshot key. Example: a change to P2/G/T matches key P1/G/T, since
        /// program and side are ignored. While the initial snapshot is empty, no change matches.
        /// </summary>
        protected virtual void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            if (AreSettingsAffectedByTrimmerChanged(e.TrimmerPath))
            {
                CreateCurrentSettingsSnapshot();
            }
        }

        /// <summary>
        /// Only the active session's charging changes update the enable state.
        /// </summary>
        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            if (ActiveFittingSessionId.Equals(e.FittingSessionId))
            {
                UpdateToolEnabledBasedOnBatteryChargingState();
            }
        }

        /// <summary>
        /// Every connection change updates HasConnectedInstruments, closes the connect prompt once
        /// any side is connected, and refreshes all commands whose can-execute depends on it. Only
        /// a gained connection replaces the temporary session and re-activates REM.
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            HasConnectedInstruments = e.IsAnySideConnected();

            if (HasConnectedInstruments)
            {
                if (this.UseNotificationBanners)
                {
                    this.notificationService.Value.CloseNotifications(ConnectInstrumentsToken);
                }
                else
                {
                // Closes the modal form of the connect prompt.
                this.confirmationService.Value.CloseConfirmations(ConnectInstrumentsToken);
                }
            }

            foreach (var command in Commands)
            {
                command.Refresh();
            }

            // Losing a connection stops here, leaving the temporary session and REM activation
            // untouched.
            if (!e.GainedConnection())
            {
                return;
            }

            // Stop and start a new temporary as the instruments have changed
            if (this.temporarySessionToken != null)
            {
                this.temporarySessionManager.Value.CloseTemporarySession(this.temporarySessionToken);
                this.temporarySessionToken = null;
            }

            // The matrix baseline is captured after REM is deactivated and before it is activated
            // again, and the new temporary session is started only after the elements are re-read.
            this.remManager.Value.Deactivate(ActiveFittingSessionId);
            this.initialMatrixTrimmerValues = GetMonitoredMatrixBasedTrimmerValues();

            InitializeData();

            this.temporarySessionToken = this.temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.RemSettings);
            this.remManager.Value.Activate(ActiveFittingSessionId, ProgramSlot.Program1, DefaultPreset);
        }

        /// <summary>
        /// ConfirmClosing may already have deactivated REM. If session closing is postponed, REM is
        /// activated again on Program1 with the default preset.
        /// </summary>
        private void OnClosingSessionFinished(ClosingSessionFinishedEvent e)
        {
            if (e.Result == ClosingSessionFinishedResult.PostponeClosingSession)
            {
                this.remManager.Value.Activate(this.fittingSupport.Value.SessionId, ProgramSlot.Program1, DefaultPreset);
            }
        }

        private void OnRemSettingsRestored(RemSettingsRestoredEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            if (this.initialMatrixTrimmerValues == null)
            {
                // This should really had happened on all ConnectSideChanged events.
                // But, REM Manager sends NotificationManager.Deactivate silently and ActivateAndUpdateSettings without
                // a LiveListeningManager.SetLiveListeningSettings call.
                this.initialMatrixTrimmerValues = GetMonitoredMatrixBasedTrimmerValues();
            }

            // Taking both snapshots together makes them equal, so AreSettingsChanged is false and
            // the reset command stays disabled until a trimmer changes.
            CreateInitialSettingsSnapshot();
        }

        /// <summary>
        /// Returns true if any monitored matrix value differs from its captured value. It throws if
        /// the set of paths has changed since capture. Example: paths A and B on both sides, with
        /// only A's grid values changed, gives true.
        /// </summary>
        private bool AreRelatedMatrixTrimmersChanged()
        {
            if (this.initialMatrixTrimmerValues == null)
            {
                // This is suspicious but can happen when a trimmer change causes an instrument to be (physically) disconnected
                return false;
            }

            IReadOnlyDictionary<string, MatrixTrimmerValue> currentValues = GetMonitoredMatrixBasedTrimmerValues();

            // The keys are sorted so the two key sets are compared regardless of dictionary order.
            string[] currentMatrixPaths = currentValues.Keys.OrderBy(v => v).ToArray();
            string[] initialMatrixPaths = this.initialMatrixTrimmerValues.Keys.OrderBy(v => v).ToArray();

            if (!initialMatrixPaths.SequenceEqual(currentMatrixPaths))
            {
                throw new InvalidOperationException("The set of available trimmers differs between the moment of initialization and leaving the tool, which was unexpected");
            }

            return this.initialMatrixTrimmerValues
                .Select(initialValueKvp =>
                            {
                                MatrixTrimmerValue currentValue = currentValues[initialValueKvp.Key];
                                return !initialValueKvp.Value.Equals(currentValue);
                            })
                .Any(x => x);
        }

        /// <summary>
        /// Results from both queries are concatenated and keyed by path. The capacity of twice the
        /// query count is only a size hint.
        /// </summary>
        private IReadOnlyDictionary<string, MatrixTrimmerValue> GetMonitoredMatrixBasedTrimmerValues()
        {
            var result = new List<MatrixTrimmerValue>(this.monitoredMatrixTrimmersQueries.Length * 2);

            foreach (var trimmerQuery in this.monitoredMatrixTrimmersQueries)
            {
                IEnumerable<MatrixTrimmerValue> trimmerValues = GetMatrixTrimmerValue(trimmerQuery);
                result.AddRange(trimmerValues);
            }

            return result.ToDictionary(x => x.Path, x => x);
        }

        /// <summary>
        /// Each query is expanded into concrete matrix paths, and each trimmer's Value, Path and
        /// Grid are copied into a new MatrixTrimmerValue. The Select is lazy and runs when the
        /// caller's AddRange enumerates it.
        /// </summary>
        private IEnumerable<MatrixTrimmerValue> GetMatrixTrimmerValue(string trimmerQuery)
        {
            string[] matrixTrimmerPaths = this.trimmerManager.Value.QueryTrimmerPaths(this.fittingSupport.Value.SessionId, trimmerQuery);
            return this.trimmerManager.Value.GetMatrixTrimmers(this.fittingSupport.Value.SessionId, matrixTrimmerPaths)
                .Select(x => new MatrixTrimmerValue
                {
                    Value = x.Value,
                    Path = x.Path,
                    Grid = x.Grid
                });
        }

        /// <summary>
        /// Also rewrites the current snapshot and refreshes the reset command's enabled state.
        /// </summary>
        private void CreateInitialSettingsSnapshot()
        {
            CreateSettingsSnapshot(this.initialSettings);
            CreateSettingsSnapshot(this.currentSettings);
            this.DefaultCommand.Refresh();
        }

        private void CreateCurrentSettingsSnapshot()
        {
            CreateSettingsSnapshot(this.currentSettings);
            this.DefaultCommand.Refresh();
        }

        /// <summary>
        /// The target dictionary is cleared and refilled from all seven queries. If a path appears
        /// under more than one query, the later value overwrites the earlier one.
        /// </summary>
        private void CreateSettingsSnapshot(IDictionary<string, string> settings)
        {
            settings.Clear();

            this.settingsTrimmerQueries.ForEach(
                trimmerQuery =>
                {
                    string[] transmitterPaths = this.trimmerManager.Value.QueryTrimmerPaths(this.fittingSupport.Value.SessionId, trimmerQuery);
                    this.trimmerManager.Value.GetTrimmers(this.fittingSupport.Value.SessionId, transmitterPaths).ForEach(
                        trimmer => settings[trimmer.Path] = trimmer.Value);
                });
        }

        /// <summary>
        /// Both sides are reduced to group.trimmer names, so program and side are ignored. The
        /// method is true when the two sets share any name.
        /// </summary>
        private bool AreSettingsAffectedByTrimmerChanged(string[] changedTrimmerPaths)
        {
            return this.initialSettings
                .Select(setting => GetGroupAndTrimmerName(setting.Key)).Intersect(changedTrimmerPaths.Select(path => GetGroupAndTrimmerName(path)))
                .Any();
        }

        /// <summary>
        /// Example: a path with group G and trimmer T gives G.T. A missing part contributes an
        /// empty string, because string concatenation treats null as empty.
        /// </summary>
        internal static string GetGroupAndTrimmerName(string path)
        {
            return TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerGroup) + "." + TrimmerPath.GetPart(path, TrimmerPathKey.Trimmer);
        }

        /// <summary>
        /// Only keys whose program part equals the active program, or that have no program part,
        /// are considered. A key absent from the initial snapshot is compared against null and
        /// counts as changed. Example: current P1/G/T = 3 and initial = 2 with P1 active gives
        /// true.
        /// </summary>
        private bool AreSettingsChanged()
        {
            return this.currentSettings
                .Where(
                    setting => TrimmerPath.GetPart(setting.Key, TrimmerPathKey.Program) == this.activeProgram
                               || TrimmerPath.GetPart(setting.Key, TrimmerPathKey.Program) == null)
                .Any(
                    setting =>
                    {
                        string initialValue;
                        return !setting.Value.Equals(this.initialSettings.TryGetValue(setting.Key, out initialValue) ? initialValue : null);
                    });
        }

        private void UpdateActiveProgram()
        {
            // Converts the active program of the active session into the locator name that
            // snapshot keys are matched on.
            this.activeProgram = this.programManager.Value.GetActiveProgram(ActiveFittingSessionId).ToLocatorName();
        }

        private void UpdateToolEnabledBasedOnBatteryChargingState()
        {
            // When fitting in the charger is not supported, the tool is always enabled.
            if (!EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                ToolEnabled = true;
                return;
            }

            // Any charging side disables the tool. Example: left not charging and right charging
            // gives ToolEnabled false.
            ToolEnabled = !this.batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId).Any(charging => charging);
        }
    }
}
