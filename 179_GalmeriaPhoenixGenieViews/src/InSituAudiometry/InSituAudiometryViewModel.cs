/*
 * Runs the in-situ audiometry screen for the left and right hearing instruments on top of
 * CommonIsaViewModel. It builds per-side data and UI commands, and reacts to connection,
 * navigation, profile, preference and remote-assistance events. From these it decides whether the
 * sides run in in-situ mode or in simulation mode. Initialize sets up state in a fixed order, and
 * OnActivate and OnDeactivate bracket each visit to the view. UpdateSides turns an action into an
 * ISA mode request plus an enter or exit of in-situ mode, then recomputes simulation mode.
 * Notifications are keyed by Guid tokens collected in AllTokens so cleanup can close them
 * together. On closing, HandleConfirmClosing exits in-situ mode, then saves directly or asks about
 * represcription using message keys derived from which sides' in-situ audiograms changed, vanished
 * or exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.GenieViews.FittingGraph;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    /// <summary>
    /// Abstract base for the concrete in-situ views: subclasses choose banners or dialogs through
    /// UseNotificationBanners, may add notification tokens through AdditionalWarnings and may
    /// replace side construction by overriding AssignAudiometrySideData.
    /// </summary>
    public abstract class InSituAudiometryViewModel : CommonIsaViewModel
    {
        #region Private fields
        /// <summary>
        /// Sensor scope name wrapped around the whole ISA-mode-disabled toggle, so the mode
        /// request, the side update and the command refresh are measured as one operation.
        /// </summary>
        private const string RequestSwitchIsaModeSensorName = "UI:InSituAudiometry:RequestSwitchIsaMode";
        /// <summary>
        /// Called once per side in AssignAudiometrySideData with the side, the shared audiometry
        /// source and the sound level safety limit.
        /// </summary>
        private readonly InSituAudiometrySideData.Factory sideDataFactory;
        /// <summary>
        /// Only used while closing, to ask the user whether settings should be represcribed after
        /// in-situ data changed.
        /// </summary>
        private readonly Lazy<ISettingsReprescriber> settingsReprescriber;
        /// <summary>
        /// Created once in the constructor from the injected factory; supplies the session
        /// audiogram in UpdateAudiometryAudiograms and feeds the normal-audiogram-missing
        /// notification check.
        /// </summary>
        private readonly IAudiogramDataProvider audiogramDataProvider;
        /// <summary>
        /// Subscribed in SubscribeToEvents and unsubscribed in CleanupAfterClosing; its
        /// ConfirmClosing gives the final answer of HandleConfirmClosing.
        /// </summary>
        private readonly Lazy<IReprescriptionModule> represcriptionModule;
        /// <summary>
        /// Passed to each side's bounds curve provider in UpdateBounds.
        /// </summary>
        private readonly Lazy<IHighlightedAreaCurveCache> selectedRangeCache;
        /// <summary>
        /// Registered at the end of Initialize and unregistered first in CleanupAfterClosing; the
        /// null-conditional calls skip both steps when no handler was injected.
        /// </summary>
        private readonly Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler;
        /// <summary>
        /// Read only when building the play button label; event subscription uses the base
        /// IsFeatureEnabled check instead.
        /// </summary>
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;
        /// <summary>
        /// True while the audiogram selection was set automatically (OnActivate,
        /// UpdateAudiogramTypes); OnAudiometryChanged then switches to InSitu as soon as an in-situ
        /// audiogram exists. SelectAudiogramType sets it false so a user's manual choice is not
        /// overridden.
        /// </summary>
        private bool ephemeralAudiogramSelection;
        /// <summary>
        /// Static and created with Guid.NewGuid, so the value is generated once per process and
        /// shared by every instance; it keys the missing-instrument notification.
        /// </summary>
        private static readonly Guid SelectedInstrumentNotConnected = Guid.NewGuid();
        /// <summary>
        /// Shared token for both the modal connect dialog and the connect notification banner, so
        /// either can be closed through the same key.
        /// </summary>
        private static readonly Guid ConnectHiToken = Guid.NewGuid();
        /// <summary>
        /// Guards the introduction dialog in TryExecuteEnterInSituMode so it appears at most once
        /// per view-model instance.
        /// </summary>
        private bool introductionDialogWasShown;
        /// <summary>
        /// Set once the user went through the represcription prompt; afterwards every dirty close
        /// goes through the prompt again instead of the silent save branch.
        /// </summary>
        private bool represcriptionPerformed;
        #endregion

        #region Constants

        /// <summary>
        /// Message keys handed to the represcription prompt as custom causes
        /// (GetReasonsForReprescription) and additional notes (GetAdditionalNoteKey); the ".Only"
        /// variants are chosen when the other side also has an in-situ audiogram.
        /// </summary>
        private const string AudiogramChanged = "AudiogramChanged";
        private const string InSituAudiogramChangedRightOnly = "AudiogramChanged.InSitu.Right.Only";
        private const string InSituAudiogramChangedLeftOnly = "AudiogramChanged.InSitu.Left.Only";
        private const string InSituAudiogramChangedRight = "AudiogramChanged.InSitu.Right";
        private const string InSituAudiogramChangedLeft = "AudiogramChanged.InSitu.Left";
        private const string InSituAudiogramDeletedAny = "AudiogramChanged.InSitu.Deleted";
        private const string AudiogramChangedLeftNote = "AudiogramChanged.InSitu.Left.Note";
        private const string AudiogramChangedRightNote = "AudiogramChanged.InSitu.Right.Note";
        /// <summary>
        /// View name passed to the confirmation service for the one-time introduction dialog.
        /// </summary>
        private const string InSituAudiometryIntroductionDialogViewName = "InSituAudiometryIntroductionDialogView";

        #endregion

        #region Properties

        /// <summary>
        /// Every notification token this view can raise, so CleanupAfterClosing can close them with
        /// one call; InitializeNotifications appends whatever AdditionalWarnings returns.
        /// </summary>
        protected readonly List<Guid> AllTokens = new List<Guid>
        {
            UseInQuietAreaToken,
            SimulationModePediatricToken,
            NormalAudiogramMissingToken,
            NotSupportedByHiToken,
            RemoveAutoFitToken,
            SelectedInstrumentNotConnected,
            ConnectHiToken
        };

        /// <summary>
        /// True between OnActivate and OnDeactivate; backs the "IsInSituAudiometryViewActive"
        /// condition.
        /// </summary>
        private bool isInSituToolEntered = false;
        /// <summary>
        /// When true, moving the mouse onto or off the stimulus control plays or stops the tone;
        /// switched by the mouse-over sound presentation commands.
        /// </summary>
        private bool mouseOverActive = false;

        protected override IEnumerable<string> BlockedElements { get; } = Array.Empty<string>();

        /// <summary>
        /// Decides in OnNavigationChanged whether a missing connection is offered as a notification
        /// banner or as a modal dialog.
        /// </summary>
        protected abstract bool UseNotificationBanners { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores dependencies; the lazy services are not resolved here. The audiogram data
        /// provider factory is invoked immediately, giving each instance its own provider, and
        /// logging may be left null.
        /// </summary>
        protected InSituAudiometryViewModel(InSituAudiometrySideData.Factory sideDataFactory,
            Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,
            Lazy<IBatteryManager> batteryManager,
            Lazy<IConnectManager> connectManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<INotificationService> notificationService,
            Lazy<Galmeria.Phoenix.BusinessLogic.ResponseManager.IResponseManager> responseManager,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<INavigationManager> navigationManager,
            Lazy<IInSituAudiometryManager> inSituAudiometryManager,
            Lazy<IInSituExitGuard> inSituExitGuard,
            Lazy<ISortingService> sortingService,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISettingsReprescriber> settingsReprescriber,
            Lazy<IReprescriptionModule> represcriptionModule,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IUsageLoggingCommon> usageLogging,
            Lazy<IHighlightedAreaCurveCache> selectedRangeCache,
            Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles,
            IViewModelSupport viewModelSupport,
            IInSituNoiseLevelIndicator inSituNoiseLevelIndicator,
            AudiogramDataProvider.Factory audiogramDataProviderFactory,
            ILogging logging = null)
                : base(inSituAudiometryManager,
                    inSituExitGuard,
                    sortingService,
                    confirmationService,
                    fittingSupport,
                    batteryManager,
                    connectManager,
                    navigationManager,
                    remoteAssistanceStatus,
                    officeLoggingDataManager,
                    clinicalDataManager,
                    autoFitManager,
                    usageLogging,
                    notificationService,
                    preferenceManager,
                    selectionSupport,
                    responseManager,
                    smartSpeakerModuleEventHandler,
                    inSituNoiseLevelIndicator,
                    viewModelSupport,
                    logging)
        {
            this.sideDataFactory = sideDataFactory;
            this.settingsReprescriber = settingsReprescriber;
            this.represcriptionModule = represcriptionModule;
            this.selectedRangeCache = selectedRangeCache;
            this.audiogramDataProvider = audiogramDataProviderFactory();
            this.nonMatchingInstrumentsConnectionConflictHandler = nonMatchingInstrumentsConnectionConflictHandler;
            this.featureToggles = featureToggles;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Re-evaluates every item of both sound presentation selectors and both toggle commands;
        /// it reads properties assigned by InitializeSoundPresentation, so it must not run before
        /// that has been called.
        /// </summary>
        private void RefreshSoundPresentationItems()
        {
            foreach (var item in SoundPresentationMouseOver.Items)
                item.Refresh();

            foreach (var item in SoundPresentationReverseMode.Items)
                item.Refresh();

            SoundPresentationMouseOverToggleCommand.Refresh();

            SoundPresentationReverseModeToggleCommand.Refresh();
        }

        /// <summary>
        /// IsInSituModeActivatedDisabledLocal already holds the new toggle state when this runs. If
        /// set, the disabled mode is requested and a Refresh makes UpdateSides exit in-situ mode
        /// with a Recovery reason; if cleared, a Reset lets UpdateSides enter in-situ mode again
        /// when allowed.
        /// </summary>
        private void ExecuteIsaModeDisabledToggle()
        {
            using (Sensor(RequestSwitchIsaModeSensorName))
            {
                if (IsInSituModeActivatedDisabledLocal)
                {
                    IsaModeSwitchSetRequested(CommonViewIsaMode.IsaModeDisabled);
                    UpdateSidesFromCurrent(UpdateSidesAction.Refresh);
                }
                else
                {
                    UpdateSidesFromCurrent(UpdateSidesAction.Reset);
                }
                
                // Command availability depends on the ISA mode just requested, so commands are
                // refreshed inside the sensor scope after the sides were updated.
                RefreshStateDependentCommands();
            }
        }

        /// <summary>
        /// Clears the local disabled flag and restores the ISA mode switch defaults so that a later
        /// connection does not inherit the disabled state.
        /// </summary>
        private void OnDisconnectingStarted(DisconnectingStartedEvent e)
        {
            IsInSituModeActivatedDisabledLocal = false;
            IsaModeSwitchRestartToDefaults();
        }

        #endregion

        #region Observable Properties

        /// <summary>
        /// Set by UpdatePediatricData; when true, CanGoToNormalModeWhenConnected is false and the
        /// pediatric simulation notification is shown.
        /// </summary>
        public virtual bool PatientTooYoung { get; private set; }

        /// <summary>
        /// Compared against "Pediatric" in InitializeNotifications to decide whether the pediatric
        /// simulation label is shown.
        /// </summary>
        private string SimulationModeType => PatientTooYoung ? "Pediatric" : "Normal";

        public HierarchicalUIData SoundPresentationMouseOver { get; private set; }

        public IUICommand SoundPresentationMouseOverToggleCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public HierarchicalUIData SoundPresentationReverseMode { get; private set; }

        public IUICommand SoundPresentationReverseModeToggleCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Virtual so a subclass can turn the air-bone gap warning off; this class always returns
        /// true.
        /// </summary>
        public virtual bool SupportsAirBoneGapWarning => true;

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public EnumHierarchicalUIData<AudiogramSelection> Audiograms { get; private set; }

        /// <summary>
        /// The in-situ label stays visible while any instrument is charging, while any selected
        /// side is in in-situ mode, or while ISA mode is disabled; RefreshStateDependentCommands
        /// and UpdateIsInSimulationMode raise its change notification.
        /// </summary>
        public bool IsInSituLabelVisible => InstrumentStatusData.AnyIsCharging || IsAnySelectedInInSituMode || IsaModeCurrent == CommonViewIsaMode.IsaModeDisabled;

        /// <summary>
        /// A command used only for its label, which AddCommands sets to the current stimulus
        /// frequency and level; it is refreshed whenever the stimulus or state changes.
        /// </summary>
        public UICommand CurrentStimulusFrequencyAndLevel { get; private set; }

        #endregion

        #region From IHaveInitialize

        /// <summary>
        /// Order matters: side data must exist before the base and side initializers run.
        /// InitializeConnectedSides fills InstrumentStatusData before the notifications read it,
        /// and InitializeAudiogramTypes must create Audiograms before UpdateAudiogram assigns its
        /// selected value.
        /// </summary>
        public override void Initialize()
        {
            IsEnabled = true;

            IsInSituModeActivated = false;
            var sessionId = FittingSupport.Value.SessionId;
            // Manual store mode is read once here; it decides in OnKeyDownCommand whether the S
            // key also starts a stimulus.
            IsValueStoredManually = PreferenceManager.Value.GetPreference<StoreValueMode>(CommonIsaPreferencePaths.StoreValueModePath) == StoreValueMode.Manual;

            StoredUseInSituAudiogram =
                ClinicalDataManager.Value.GetUseInSituAudiogramSetting(sessionId);
            AssignAudiometrySideData();

            base.Initialize();
            Sides.Left.Initialize();
            Sides.Right.Initialize();

            // Side commands start disabled whenever remote assistance currently blocks execution;
            // OnActivate repeats this because the state can change between visits.
            Sides.Left.CommandsDisabled = IsRemoteAssistanceBlockingExecution();
            Sides.Right.CommandsDisabled = IsRemoteAssistanceBlockingExecution();

            UpdateBounds();
            UpdatePediatricData();
            UpdateAirBoneGap();
            InitializeToneStatisticsEntries();
            // Cached AutoFit results are invalidated up front so the AutoFit notification shown
            // later reflects the current session.
            InvalidateAutoFitResults();

            InitializeConnectedSides();

            InitializeAudiogramTypes();

            InitializeSoundPresentation();

            InitializeNotifications();

            UpdateAudiogram();

            UpdateIsaModeDisabled();

            // Registered last so conflict handling only starts once all state above is
            // initialized.
            nonMatchingInstrumentsConnectionConflictHandler?.Value.Register();
        }

        /// <summary>
        /// Both sides are created from the same audiometry source and the same safety limit, which
        /// is unwrapped with OrThrow before either side is built.
        /// </summary>
        protected virtual void AssignAudiometrySideData()
        {
            var leveLimit = InSituAudiometryManager.Value.GetSoundLevelSafetyLimit().OrThrow();
            Sides.Left = sideDataFactory(StrictSide.Left, AudiometrySource, leveLimit);
            Sides.Right = sideDataFactory(StrictSide.Right, AudiometrySource, leveLimit);
        }

        #endregion

        #region ICleanup

        /// <summary>
        /// IsClosing is set first so that any TryExecuteEnterInSituMode call triggered during
        /// confirmation returns early. The &amp;&amp; skips the base check when
        /// HandleConfirmClosing refuses, and IsClosing ends up false whenever closing was not
        /// confirmed.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Checked by the base method.")]
        public override bool ConfirmClosing(string[] statesToEnter)
        {
            IsClosing = true;
            var closingConfirmed = HandleConfirmClosing() && base.ConfirmClosing(statesToEnter);
            IsClosing = closingConfirmed;
            return closingConfirmed;
        }

        /// <summary>
        /// Undoes what activation and initialization set up: the conflict handler, the
        /// represcription subscription, the Noah event lock taken in OnActivate and all token-keyed
        /// notifications. It then requests normal ISA mode and leaves in-situ mode before the base
        /// cleanup runs.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            nonMatchingInstrumentsConnectionConflictHandler?.Value.Unregister();

            represcriptionModule.Value.Unsubscribe(Subscriber.BusinessLogicState);

            UnlockNoahEvents();

            NotificationService.Value.CloseNotifications(AllTokens.ToArray());
            IsaModeSwitchSetRequested(CommonViewIsaMode.Normal);
            TryExecuteExitInSituMode();
            base.CleanupAfterClosing();
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Mirrored by UnsubscribeFromEvents; the ViewDeactivatedEvent subscription depends on the
        /// same feature check in both places. The represcription subscription is the one exception
        /// and is removed in CleanupAfterClosing.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChangedEvent);
            SubscribeToEvent<DisconnectingStartedEvent>(OnDisconnectingStarted);
            SubscribeToEvent<ConnectCompletedEvent>(OnConnectCompleted);
            SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
            SubscribeToEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinished);
            SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged);
            SubscribeToEvent<BasicPersonalProfileUpdatedEvent>(OnBasicPersonalProfileUpdated);
            if (IsFeatureEnabled(FeatureName.SpeakManyLanguages))
            {
                SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivatedEvent);
            }

            SubscribeToReprescriptionModule();
        }

        #region RepresciptionModule

        private void SubscribeToReprescriptionModule()
        {
            // Subscribes for the in-situ curve changed method with no known causes listed.
            var subscription = new Subscription
            {
                Subscriber = Subscriber.BusinessLogicState,
                ReprescriptionMethod = ReprescriptionMethod.InSituCurveChanged,
                KnownCauses = Array.Empty<ReprescriptionCause>()
            };

            represcriptionModule.Value.Subscribe(subscription);
        }

        #endregion

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChangedEvent);
            UnsubscribeFromEvent<DisconnectingStartedEvent>(OnDisconnectingStarted);
            UnsubscribeFromEvent<ConnectCompletedEvent>(OnConnectCompleted);
            UnsubscribeFromEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
            UnsubscribeFromEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinished);
            UnsubscribeFromEvent<NavigationChangedEvent>(OnNavigationChanged);
            UnsubscribeFromEvent<BasicPersonalProfileUpdatedEvent>(OnBasicPersonalProfileUpdated);
            if (IsFeatureEnabled(FeatureName.SpeakManyLanguages))
            {
                UnsubscribeFromEvent<ViewDeactivatedEvent>(OnViewDeactivatedEvent);
            }
        }

        /// <summary>
        /// Besides every selected side being connected, no instrument may be flagged as having
        /// disconnected, so a side that dropped out and came back still fails until the status data
        /// clears that flag.
        /// </summary>
        protected override bool AreAllSelectedInstrumentsConnectedAndConnectionIsValid()
        {
            return AreAllSelectedConnected() && !InstrumentStatusData.AnyHasDisconnected;
        }

        /// <summary>
        /// Creates the view-model commands before the side commands (Sides.X.AddCommands) and
        /// registers the global "EnterInSituMode" command last.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            MouseLeftButtonDownCommand = new RelayCommand<MouseButtonEventArgs>(OnMouseLeftButtonDownCommand);
            MouseWheelCommand = new RelayCommand<MouseWheelEventArgs>(OnMouseWheelCommand);
            KeyUpCommand = new RelayCommand<KeyEventArgs>(OnKeyUpCommand);
            KeyDownCommand = new RelayCommand<KeyEventArgs>(OnKeyDownCommand);

            // The execute action is empty; these commands only report state. They can execute when
            // no tone is playing and their side is current, and are available only while that
            // side's graph is current.
            PlayingStimulusLeftCommand = new UICommand(() => { },
                                                            canExecute: () => TonePlaybackState == TonePlaybackState.Inactive && CurrentSide == StrictSide.Left,
                                                            isAvailable: () => Sides.Left.Graph.IsCurrent)
            {
                GraphicKey = "InSituAudiometry.Play.Stimulus.Left"
            };

            PlayingStimulusRightCommand = new UICommand(() => { },
                                                            canExecute: () => TonePlaybackState == TonePlaybackState.Inactive && CurrentSide == StrictSide.Right,
                                                            isAvailable: () => Sides.Right.Graph.IsCurrent)
            {
                GraphicKey = "InSituAudiometry.Play.Stimulus.Right"
            };

            // Clearing is allowed only when that side has an in-situ audiogram, ISA operations are
            // allowed and a selected side is in in-situ mode; execution asks for confirmation
            // before anything is cleared.
            ClearLeftCurveCommand = new UICommand(() =>
            {
                ExecuteClearCurve(StrictSide.Left);
            }, canExecute: () => CanExecuteClearCurve(StrictSide.Left))
            {
                Id = "ClearLeftCurve",
                DescriptionKey = "String.Common.Command.ClearCurve.Left.Description"
            };

            ClearRightCurveCommand = new UICommand(() =>
            {
                ExecuteClearCurve(StrictSide.Right);
            }, canExecute: () => CanExecuteClearCurve(StrictSide.Right))
            {
                Id = "ClearRightCurve",
                DescriptionKey = "String.Common.Command.ClearCurve.Right.Description"
            };

            // Talk-over and side switching share the same guard structure as the keyboard
            // shortcuts in OnKeyDownCommand and OnKeyUpCommand.
            TalkOverCommand = new UICommand(ExecuteTalkOver, CanExecuteTalkOver) { Id = "TalkOverCommand" };
            SwitchSideCommand = new UICommand(ExecuteSwitchSide, CanExecuteSwitchSide) { Id = "SwitchSideCommand" };

            CurrentStimulusFrequencyAndLevel = new UICommand
            {
                Id = "CurrentStimulusFrequencyAndLevel"
            };

            // Evaluated on each refresh: GetStimulusValues gives the frequency and level texts,
            // each is combined with its localized unit (Hz, dB HL), and the two pieces are placed
            // into the stimulus format. With no stimulus point both values show "-".
            CurrentStimulusFrequencyAndLevel.SetResourceLabelDelegate(() =>
            {
                var stimulusPoint = AudiometrySource.Stimulus[CurrentSide];
                var (frequencyValue, levelValue) = GetStimulusValues(stimulusPoint);

                var frequency = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedString("String.InSituAudiometry.StimulusFrequency.Format(Frequency.Unit)"),
                    frequencyValue,
                    GetLocalizedString("String.Common.Graph.Axis.Hz"));
                var level = string.Format(
                    CultureInfo.InvariantCulture, 
                    GetLocalizedString("String.InSituAudiometry.StimulusValue.Format(Value.Unit)"),
                    levelValue, 
                    GetLocalizedString("String.Common.Decibel.Hl"));

                return string.Format(CultureInfo.InvariantCulture, 
                    GetLocalizedString("String.InSituAudiometry.Stimulus.Format(Frequency.Value)"), frequency,
                    level);
            });

            // The four PlayStimulus commands share one guard, CanExecutePresentStimulus; only the
            // mouse enter and leave variants depend on mouse-over mode.
            IsaModeDisabledToggleCommand = new UICommand(ExecuteIsaModeDisabledToggle, CanExecuteIsaModeDisabledToggle) { Id = "IsaModeDisabledToggleCommand" };
            PlayStimulusMouseEnterCommand = new UICommand(ExecutePresentStimulusOnMouseEnter, CanExecutePresentStimulus) { Id = "PlayStimulusMouseEnterCommand" };
            PlayStimulusMouseLeaveCommand = new UICommand(ExecutePresentStimulusOnMouseLeave, CanExecutePresentStimulus) { Id = "PlayStimulusMouseLeaveCommand" };
            PlayStimulusButtonUpCommand = new UICommand(ExecutePresentStimulusOnButtonUp, CanExecutePresentStimulus) { Id = "PlayStimulusButtonUpCommand" };
            PlayStimulusButtonDownCommand = new UICommand(ExecutePresentStimulusOnButtonDown, CanExecutePresentStimulus) { Id = "PlayStimulusButtonDownCommand" };
            // The play button label reads "interrupt" while reverse mode is active; otherwise the
            // feature toggle chooses between two play labels. UpdateReverseMode refreshes this
            // command so the label follows the mode.
            PlayStimulusButtonDownCommand.SetResourceLabelDelegate(() => IsReverseModeActive
                                                                        ? GetLocalizedString("String.InSituAudiometry.InterruptToneButton.Label")
                                                                        : featureToggles.Value.IsEnabled(FeatureName.SpeakManyLanguages) 
                                                                            ? GetLocalizedString("String.InSituAudiometry.PlayToneButton.ZENTATRA.Label")
                                                                            : GetLocalizedString("String.InSituAudiometry.PlayToneButton.Label")
                                                                    );

            StoreValueCommand = new UICommand(ExecuteStoreValue, CanExecuteStoreValue)
            {
                Id = "InSituAudiometry.StoreValueButton",
                LabelKey = "String.InSituAudiometry.StoreValueButton.Label",
            };

            Sides.Left.AddCommands();
            Sides.Right.AddCommands();

            // The command posts its work to the UI synchronization context at normal priority, so
            // callers on other threads return at once. The posted action does nothing if a
            // selected side is missing or in-situ mode was already entered from the GUI.
            var enterInSituModeCommand = new PhoenixCommand(
                _ => UiSynchronizationContext.Post(
                    () =>
                    {
                        // Enter isa from GUI has been earlier, do nothing
                        if (!AreAllSelectedConnected() || IsAnySelectedInInSituMode)
                            return;

                        UpdateSidesFromCurrent(UpdateSidesAction.Enter);
                        DisplayIsNotSupportedByAllHearingInstrumentsWarning();
                        // The quiet-area warning is re-evaluated after entering, so it only
                        // appears once a selected side is really in in-situ mode and every
                        // selected instrument supports it.
                        DisplayNotification(() => IsAnySelectedInInSituMode
                                                  && AreAllSelectedSupported(),
                            "String.InSituAudiometry.UseInQuietArea.Warning", UseInQuietAreaToken, Severity.Warning);
                    },
                    DispatcherPriority.Normal),
                _ => true)
            { Id = "EnterInSituMode" };

            RegisterCommand(enterInSituModeCommand);
        }

        /// <summary>
        /// Named conditions read by other parts of the UI; each lambda reads the live field or
        /// property at evaluation time.
        /// </summary>
        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            RegisterCondition("IsInSituAudiometryActive", _ => IsInSituModeActivated);
            RegisterCondition("IsInSituAudiogramSelected", _ => UseInSituAudiogram);
            RegisterCondition("IsInSituAudiometryViewActive", _ => isInSituToolEntered);
        }

        public override string HelpId => "Help.54_Fitting_InSituAudiometry";

        /// <summary>
        /// Several names are raised as strings because those properties are not declared in this
        /// class; UpdateIsaModeDisabled runs last so it sees refreshed command state.
        /// </summary>
        protected override void RefreshStateDependentCommands()
        {
            base.RefreshStateDependentCommands();
            CurrentStimulusFrequencyAndLevel.Refresh();
            TalkOverCommand.Refresh();
            RaisePropertyChanged("TalkOverToolTip");
            StoreValueCommand.Refresh();
            ClearLeftCurveCommand.Refresh();
            ClearRightCurveCommand.Refresh();
            RaisePropertyChanged("CanPlayTones");
            RaisePropertyChanged(nameof(IsInSituLabelVisible));
            RaisePropertyChanged("IsInteractionWithIsaSettingsAllowed");
            RefreshSoundPresentationItems();
            RefreshToneTypes();
            UpdateIsaModeDisabled();
        }

        /// <summary>
        /// Refreshes the stimulus label after the base has processed the stimulus change.
        /// </summary>
        protected override void OnStimulusChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            base.OnStimulusChanged(sender, eventArgs);
            CurrentStimulusFrequencyAndLevel.Refresh();
        }

        /// <summary>
        /// Before the connection-lost message appears, the detect/connect window is asked to close
        /// with a false result.
        /// </summary>
        protected override void OnBeforeConnectionLostMessageShown() =>
            PublishEvent(new DetectConnectOneWindowCloseRequestedEvent { Result = false });

        #endregion

        #region From ICommon - depends on IsInSituAudiometryActive

        /// <summary>
        /// isInSituToolEntered is set before base.OnActivate, so the view-active condition is
        /// already true while the base activates. Noah events stay locked until
        /// CleanupAfterClosing, and the audiogram choice becomes automatic again for this visit.
        /// </summary>
        public override void OnActivate()
        {
            isInSituToolEntered = true;
            base.OnActivate();

            LockNoahEvents();

            ephemeralAudiogramSelection = true;

            Sides.Left.OnActivate();
            Sides.Right.OnActivate();

            Sides.Left.CommandsDisabled = IsRemoteAssistanceBlockingExecution();
            Sides.Right.CommandsDisabled = IsRemoteAssistanceBlockingExecution();

            // Reset lets UpdateSides enter in-situ mode at once when the instruments are connected
            // and allowed.
            UpdateSidesFromCurrent(UpdateSidesAction.Reset);

            if (AreAllSelectedConnected())
            {
                BlockDetectConnect();
            }

            UpdateAudiogram();
            UpdateAirBoneGap();
        }

        /// <summary>
        /// Instruments are forced to a disconnected status on leaving the view, so returning starts
        /// from connection events rather than stale status; the view-active flag is cleared last.
        /// </summary>
        public override void OnDeactivate()
        {
            base.OnDeactivate();
            InstrumentStatusData.ForceUpdateAsDisconnected();
            RestartIsaModeDisabled();
            isInSituToolEntered = false;
        }

        /// <summary>
        /// A missing selected instrument takes precedence: its notification is closed and
        /// re-requested, then the method returns. Otherwise, if any instrument is connected, the
        /// connection-related notifications are closed and only the AutoFit message is
        /// re-evaluated.
        /// </summary>
        protected virtual void UpdateStateOnConnection()
        {
            if (IsAnySelectedNotConnected())
            {
                NotificationService.Value.CloseNotifications(SelectedInstrumentNotConnected);
                DisplayNotification(() => InstrumentStatusData.AnyIsConnected &&
                                          IsAnySelectedNotConnected(),
                    "String.Common.Notification.MissingInstrument.Message", SelectedInstrumentNotConnected, Severity.Information);
                return;
            }
            if (InstrumentStatusData.AnyIsConnected)
            {
                NotificationService.Value.CloseNotifications(RemoveAutoFitToken, UseInQuietAreaToken, SelectedInstrumentNotConnected, ConnectHiToken);
                DisplayAutoFitResultsMessage();
            }
        }

        /// <summary>
        /// Events for another fitting session are ignored. After invalidating AutoFit results, a
        /// view that may go to normal mode either triggers the connect command when a selected
        /// instrument is missing or recomputes simulation mode.
        /// </summary>
        protected override void OnAutoFitResultsRemoved(AutoFitResultsRemovedEvent e)
        {
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }

            InvalidateAutoFitResults();
            NotificationService.Value.CloseNotifications(RemoveAutoFitToken);
            if (CanGoToNormalModeWhenConnected())
            {
                if (IsAnySelectedNotConnected())
                {
                    ExecuteIfAllowed(GetCommand("MenuAndToolBar.Connect"));
                }
                else
                {
                    UpdateIsInSimulationMode();
                }
            }
        }

        /// <summary>
        /// Ignores other sessions and does nothing once the view model has been cleaned up.
        /// </summary>
        private void OnConnectCompleted(ConnectCompletedEvent e)
        {
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }
            if (IsCleaned)
            {
                return;
            }

            UpdateStateOnConnection();
        }

        /// <summary>
        /// Applied in order: ConnectingError closes the connect dialog through BeginInvoke. Stops
        /// early when the status data update returns false. A StartingError without
        /// ConnectingError, with all selected connected, closes the connection-lost message. A
        /// disconnection forces normal mode and disables the sides. Detect/connect blocking then
        /// follows the current connection, and the connection-lost message and playing stimulus are
        /// updated last.
        /// </summary>
        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }

            if (IsCleaned)
            {
                return;
            }

            if (e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.ConnectingError))
            {
                BeginInvoke(() => ConfirmationService.Value.CloseConfirmations(ConnectHiToken));
            }

            if (!InstrumentStatusData.UpdateOnConnectionStatusChanged(e))
            {
                return;
            }

            if (e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.StartingError) &&
                !e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.ConnectingError) &&
                !IsAnySelectedNotConnected())
            {
                CloseConnectionLost();
            }

            // Audiograms are reloaded only when something is connected and the event reports
            // different settings.
            if (InstrumentStatusData.AnyIsConnected &&
                AnyHasDifferentSettingsConflict(e))
            {
                UpdateAudiogram();
            }

            if (InstrumentStatusData.AnyHasDisconnected)
            {
                RestartIsaModeDisabled();
                IsaModeSwitchSetRequested(CommonViewIsaMode.Normal);
                UpdateSides(UpdateSidesAction.Disable);

                NotificationService.Value.CloseNotifications(SelectedInstrumentNotConnected);
            }

            if (AreAllSelectedConnected())
            {
                BlockDetectConnect();
            }
            else
            {
                UnblockDetectConnect();
            }

            HandleConnectionLostMessage(InstrumentStatusData);
            ResetPlayingStimulusOnConnectionLost();
        }

        /// <summary>
        /// Any change of remote assistance turns reverse mode off first; the reverse-mode selector
        /// is then enabled only while remote assistance is off.
        /// </summary>
        private void OnRemoteAssistanceOnOffChangedEvent(RemoteAssistanceOnOffChangedEvent e)
        {
            UpdateReverseMode(false);
            SoundPresentationReverseMode.IsEnabled = e.IsRemoteAssistanceOff;
            SoundPresentationReverseMode.Items.ForEach(item => (item as UICommand)?.CanExecute(null));
            SoundPresentationReverseModeToggleCommand?.CanExecute(null);
        }

        protected override void OnRemoteAssistanceBlockingExecutionChangedEvent(RemoteAssistanceBlockingExecutionChangedEvent e)
        {
            base.OnRemoteAssistanceBlockingExecutionChangedEvent(e);
            TalkOverCommand.Refresh();
        }

        /// <summary>
        /// Curve point display needs a full graph update on both sides, while scale lines only need
        /// the axes recomputed.
        /// </summary>
        protected override void OnPreferenceChanged(PreferenceChangedEvent theEvent)
        {
            base.OnPreferenceChanged(theEvent);
            if (theEvent.Path.Equals(GraphPreferencePaths.DisplayCurvePointsPath))
            {
                Sides.Left.Graph.UpdateAll();
                Sides.Right.Graph.UpdateAll();
            }

            if (theEvent.Path.Equals(GraphPreferencePaths.AudiogramScaleLinesPath))
            {
                Sides.Left.Graph.UpdateAxesData();
                Sides.Right.Graph.UpdateAxesData();
            }
        }

        /// <summary>
        /// Events that do not affect the audiogram skip the base handler as well as the air-bone
        /// gap update.
        /// </summary>
        protected override void OnNewAudiogramHandledEvent(NewAudiogramHandledEvent e)
        {
            if(!e.AudiogramImpacted) return;
            
            base.OnNewAudiogramHandledEvent(e);
            UpdateAirBoneGap();
        }

        /// <summary>
        /// A canceled session close clears IsClosing, which HandleConfirmClosing left set, and
        /// re-enters in-situ mode, which was exited during the close attempt.
        /// </summary>
        private void OnClosingSessionFinished(ClosingSessionFinishedEvent obj)
        {
            if (obj.Result == ClosingSessionFinishedResult.Canceled)
            {
                IsClosing = false;
                TryExecuteEnterInSituMode();
            }
        }

        /// <summary>
        /// Offers a connection only on navigation to the "InSituAudiometry" task when the
        /// ask-for-connect preference is set, remote assistance does not block, nothing is
        /// connected and normal mode is allowed; UseNotificationBanners picks banner or modal
        /// dialog.
        /// </summary>
        private void OnNavigationChanged(NavigationChangedEvent e)
        {
            if (e.Task == "InSituAudiometry" &&
                PreferenceManager.Value.GetPreference<bool>(CommonIsaPreferencePaths.AskForConnectPath) &&
                !RemoteAssistanceStatus.Value.IsBlockingExecution &&
                !InstrumentStatusData.AnyIsConnected &&
                !AreAllSelectedConnected() &&
                CanGoToNormalModeWhenConnected())
            {
                if (UseNotificationBanners)
                {
                    OpenConnectNotification();
                }
                else
                {
                    OpenConnectDialog();
                }
            }
        }

        /// <summary>
        /// While the selection is automatic, an existing in-situ audiogram switches the selection
        /// to InSitu; the selector always mirrors SelectedAudiogram afterwards.
        /// </summary>
        protected override void OnAudiometryChanged(object sender, EventArgs eventArgs)
        {
            if (AudiometrySource.HasInSituAudiogram() && ephemeralAudiogramSelection)
            {
                SelectedAudiogram = AudiogramSelection.InSitu;
            }

            Audiograms.SelectedValue = SelectedAudiogram;
        }

        /// <summary>
        /// Requests for the side that is already current are ignored.
        /// </summary>
        protected override void OnChangeSideRequested(object sender, EventArgs<StrictSide> e)
        {
            if (e.Value != CurrentSide)
            {
                UpdateCurrentSide(e.Value);
            }
        }

        /// <summary>
        /// In-situ mode is left first, and a failed exit refuses closing. A clean view only logs
        /// tone statistics. A dirty view saves silently when no represcription happened and the
        /// in-situ audiogram is neither used nor toggled; otherwise the user is asked, and
        /// GoToHomeView cancels closing and re-enters in-situ mode.
        /// </summary>
        private bool HandleConfirmClosing()
        {
            RestartIsaModeDisabled();
            IsaModeSwitchSetRequested(CommonViewIsaMode.Normal);
            if (!TryExecuteExitInSituMode())
            {
                return false;
            }

            var inSituNotChangedManually = true;
            if (IsDirty)
            {
                if (!represcriptionPerformed && !UseInSituAudiogram && !UseInSituAudiogramChanged)
                {
                    SaveData();
                }
                else if (settingsReprescriber.Value.AskUserForReprescription(
                             GetReprescribeConfirmationConfig(),
                             SaveData,
                             SaveData) == ReprescribeSettingsConfirmationResult.GoToHomeView)
                {
                    IsClosing = false;
                    TryExecuteEnterInSituMode();
                    return false;
                }
                else
                {
                    // An accepted prompt marks represcription as done, forces a settings upload
                    // when remote assistance is active and reports to the represcription module
                    // that in-situ data was changed manually.
                    represcriptionPerformed = true;
                    if (!IsRemoteAssistanceOff())
                    {
                        ExecuteCommand("RemoteAssistance.ForceUploadSettings");
                    }

                    LogInSituAudiometryToneStatisticsEvent();
                    inSituNotChangedManually = false;
                }
            }
            else
            {
                LogInSituAudiometryToneStatisticsEvent();
            }

            return represcriptionModule.Value.ConfirmClosing(inSituNotChangedManually, false);
        }

        /// <summary>
        /// Builds one DataChanged case; the reason keys become custom cause messages, and the
        /// additional note is derived from those same reasons.
        /// </summary>
        private ReprescribeConfirmationConfig GetReprescribeConfirmationConfig()
        {
            var reasons = GetReasonsForReprescription();
            var additionalNote = GetAdditionalNoteKey(reasons);

            return new ReprescribeConfirmationConfig
            {
                Cases = new ReprescriptionCases { Represcriptions = new[] { new ReprescriptionCase(ReprescriptionCause.DataChanged) } },
                CustomCauseMessageKeys = reasons,
                AdditionalNoteKey = additionalNote
            };
        }

        /// <summary>
        /// Branches are checked in order and the first match decides. A deleted in-situ audiogram
        /// on either side wins, then a toggled in-situ setting, then the one-instrument case.
        /// Example: both sides selected, only the right curves changed and the left has an in-situ
        /// audiogram gives the RightOnly key; without a left audiogram it gives the plain Right
        /// key.
        /// </summary>
        private IReadOnlyCollection<string> GetReasonsForReprescription()
        {
            var reasonsForRepresription = new List<string>();

            bool right = Sides.Right.IsInstrumentSelected;
            bool left = Sides.Left.IsInstrumentSelected;

            bool rightAnyCurvesChanged = AudiometrySource.HasAudiogramChanged(StrictSide.Right, AudiogramType.InSitu);
            bool leftAnyCurvesChanged = AudiometrySource.HasAudiogramChanged(StrictSide.Left, AudiogramType.InSitu);
            bool rightInSituHas = AudiometrySource.HasAudiogram(StrictSide.Right, AudiogramType.InSitu);
            bool leftInSituHas = AudiometrySource.HasAudiogram(StrictSide.Left, AudiogramType.InSitu);

            bool rightInSituOriginalHas = AudiometrySource.HasOriginalAudiogram(StrictSide.Right, AudiogramType.InSitu);
            bool leftInSituOriginalHas = AudiometrySource.HasOriginalAudiogram(StrictSide.Left, AudiogramType.InSitu);

            // Deletion means an original in-situ audiogram existed for the side but no current one
            // does.
            if ((rightInSituOriginalHas && !rightInSituHas)
                || (leftInSituOriginalHas && !leftInSituHas))
            {
                reasonsForRepresription.Add(InSituAudiogramDeletedAny);
            }
            else if (UseInSituAudiogramChanged)
            {
                reasonsForRepresription.Add(AudiogramChanged);
            }
            else if ((right && !left) ||
                    (!right && left))
            {
                reasonsForRepresription.Add(GetReasonForOneHi());
            }
            else if (rightAnyCurvesChanged && !leftAnyCurvesChanged && !UseInSituAudiogramChanged)
            {
                reasonsForRepresription.Add(leftInSituHas
                                                ? InSituAudiogramChangedRightOnly
                                                : InSituAudiogramChangedRight);
            }
            else if (leftAnyCurvesChanged && !rightAnyCurvesChanged && !UseInSituAudiogramChanged)
            {
                reasonsForRepresription.Add(rightInSituHas
                                                ? InSituAudiogramChangedLeftOnly
                                                : InSituAudiogramChangedLeft);
            }
            else if (rightInSituHas && !leftInSituHas)
            {
                reasonsForRepresription.Add(InSituAudiogramChangedRight);
            }
            else if (!rightInSituHas && leftInSituHas)
            {
                reasonsForRepresription.Add(InSituAudiogramChangedLeft);
            }
            else if (rightAnyCurvesChanged && leftAnyCurvesChanged && UseInSituAudiogram)
            {
                reasonsForRepresription.Add(InSituAudiogramChangedRight);
                reasonsForRepresription.Add(InSituAudiogramChangedLeft);
            }
            else if (rightInSituOriginalHas && !leftInSituOriginalHas)
            {
                reasonsForRepresription.Add(InSituAudiogramChangedRight);
            }
            else if (!rightInSituOriginalHas && leftInSituOriginalHas)
            {
                reasonsForRepresription.Add(InSituAudiogramChangedLeft);
            }
            else
            {
                reasonsForRepresription.Add(InSituAudiogramChangedRight);
                reasonsForRepresription.Add(InSituAudiogramChangedLeft);
            }

            return reasonsForRepresription;
        }

        /// <summary>
        /// Always answers with an ".Only" key: first by which single side's curves changed, then by
        /// which side changed while the setting was toggled, then by which side alone had an
        /// original in-situ audiogram. Example: left changed, right unchanged, setting not toggled
        /// gives the LeftOnly key.
        /// </summary>
        private string GetReasonForOneHi()
        {
            bool rightAnyCurvesChanged = AudiometrySource.HasAudiogramChanged(StrictSide.Right, AudiogramType.InSitu);
            bool leftAnyCurvesChanged = AudiometrySource.HasAudiogramChanged(StrictSide.Left, AudiogramType.InSitu);

            bool rightInSituOriginalHas = AudiometrySource.HasOriginalAudiogram(StrictSide.Right, AudiogramType.InSitu);
            bool leftInSituOriginalHas = AudiometrySource.HasOriginalAudiogram(StrictSide.Left, AudiogramType.InSitu);

            if (rightAnyCurvesChanged && !leftAnyCurvesChanged && !UseInSituAudiogramChanged)
            {
                return InSituAudiogramChangedRightOnly;
            }

            if (leftAnyCurvesChanged && !rightAnyCurvesChanged && !UseInSituAudiogramChanged)
            {
                return InSituAudiogramChangedLeftOnly;
            }

            if (rightAnyCurvesChanged && UseInSituAudiogramChanged)
            {
                return InSituAudiogramChangedRightOnly;
            }

            if (leftAnyCurvesChanged && UseInSituAudiogramChanged)
            {
                return InSituAudiogramChangedLeftOnly;
            }

            if (rightInSituOriginalHas && !leftInSituOriginalHas)
            {
                return InSituAudiogramChangedRightOnly;
            }

            if (!rightInSituOriginalHas && leftInSituOriginalHas)
            {
                return InSituAudiogramChangedLeftOnly;
            }

            return null;
        }

        /// <summary>
        /// A note is only chosen for a single reason: the plain Left or Right key maps to its note.
        /// Otherwise, while the in-situ audiogram is used, a selected side lacking an in-situ
        /// audiogram decides the note, checking the right side before the left.
        /// </summary>
        private string GetAdditionalNoteKey(IReadOnlyCollection<string> reasons)
        {
            if (reasons.Count > 1)
            {
                return null;
            }

            if (reasons.Contains(InSituAudiogramChangedLeft))
            {
                return AudiogramChangedLeftNote;
            }

            if (reasons.Contains(InSituAudiogramChangedRight))
            {
                return AudiogramChangedRightNote;
            }

            if (UseInSituAudiogram)
            {
                if (Sides.Right.IsInstrumentSelected && !AudiometrySource.HasAudiogram(StrictSide.Right, AudiogramType.InSitu))
                {
                    return AudiogramChangedLeftNote;
                }

                if (Sides.Left.IsInstrumentSelected && !AudiometrySource.HasAudiogram(StrictSide.Left, AudiogramType.InSitu))
                {
                    return AudiogramChangedRightNote;
                }
            }

            return null;
        }

        /// <summary>
        /// No pediatric client means not too young; otherwise an age group index of 0 or 1 (below
        /// 2) counts as too young.
        /// </summary>
        private void UpdatePediatricData()
        {
            var client = ClinicalDataManager.Value.GetPediatricClient(FittingSupport.Value.SessionId);
            PatientTooYoung = client != null && client.PediatricAgeGroupIndex < 2;
        }

        #endregion

        #region Notification management
        /// <summary>
        /// Each DisplayNotification call checks its condition now and either shows or closes its
        /// notification, so calling this again (as OnBasicPersonalProfileUpdated does) brings all
        /// of them up to date.
        /// </summary>
        protected void InitializeNotifications()
        {
            DisplayNotification(() => !PatientTooYoung && IsAnySelectedInInSituMode
                && AreAllSelectedSupported(),
                "String.InSituAudiometry.UseInQuietArea.Warning", UseInQuietAreaToken, Severity.Warning);
            DisplayNotification(() => SimulationModeType.Equals("Pediatric"),
                "String.InSituAudiometry.SimulationModeLabel.Pediatric", SimulationModePediatricToken, Severity.Information);
            DisplayNotification(() => !PatientTooYoung
                && IsAnyRequiredNormalAudiogramMissing(audiogramDataProvider),
                "String.InSituAudiometry.NormalAudiogramMissing.Warning", NormalAudiogramMissingToken, Severity.Warning);
            DisplayAutoFitResultsMessage();
            DisplayNotification(() => !AreAllSelectedConnected() && InstrumentStatusData.AnyIsConnected && IsAnySelectedNotConnected(),
                "String.Common.Notification.MissingInstrument.Message", SelectedInstrumentNotConnected, Severity.Information);
            DisplayIsNotSupportedByAllHearingInstrumentsWarning();
            // Tokens from AdditionalWarnings are added to AllTokens so cleanup closes them
            // together with the built-in ones.
            AllTokens.AddRange(AdditionalWarnings());
        }

        /// <summary>
        /// A profile change can change the patient's age group, so bounds, pediatric state,
        /// air-bone gap, AutoFit results and the audiogram are re-derived. Notifications are
        /// skipped once cleaned up, and the sides are reset after restarting the disabled mode.
        /// </summary>
        private void OnBasicPersonalProfileUpdated(BasicPersonalProfileUpdatedEvent obj)
        {
            UpdateBounds();
            UpdatePediatricData();
            UpdateAirBoneGap();
            InvalidateAutoFitResults();
            if (!IsCleaned)
                InitializeNotifications();
            UpdateAudiogram();
            RestartIsaModeDisabled();
            UpdateSides(UpdateSidesAction.Reset);
        }

        /// <summary>
        /// Registered only when the SpeakManyLanguages feature is enabled.
        /// </summary>
        private void OnViewDeactivatedEvent(ViewDeactivatedEvent e)
        {
            OverlaysClosed = true;
        }

        /// <summary>
        /// Default adds no extra tokens; overrides return tokens of their own notifications.
        /// </summary>
        protected virtual IEnumerable<Guid> AdditionalWarnings()
        {
            return Array.Empty<Guid>();
        }

        /// <summary>
        /// Shows or hides one notification by token: a false condition closes it, a true one
        /// requests it. Without explicit commands the notification gets a single "Cancel" command
        /// that sets OverlaysClosed.
        /// </summary>
        protected void DisplayNotification(Func<bool> notificationCondition, string contentKey, Guid notificationToken, Severity severity,
            Dictionary<string, Action> commands = null)
        {
            if (!notificationCondition())
            {
                NotificationService.Value.CloseNotifications(notificationToken);
                return;
            }

            NotificationService.Value.RequestNotification(commands ?? new Dictionary<string, Action> { ["Cancel"] = () => OverlaysClosed = true }, contentKey, severity, notificationToken);
        }

        /// <summary>
        /// Shown while AutoFit results exist; "Help" opens the REM AutoFit help topic and "Cancel"
        /// sets OverlaysClosed like the default commands.
        /// </summary>
        private void DisplayAutoFitResultsMessage()
        {
            DisplayNotification(
                HasAutoFitResults,
                "String.InSituAudiometry.RemoveRemAutofitResults.Warning",
                RemoveAutoFitToken,
                Severity.Warning,
                new Dictionary<string, Action>
                {
                    ["Help"] = () => GetCommand("OpenHelp").Execute("Help.46D_Fitting_REMAutoFit_4Finish_RemoveAdjustments"),
                    ["Cancel"] = () => OverlaysClosed = true
                });
        }

        #endregion

        #region SimulationMode user controls
        /// <summary>
        /// Status data is filled from the session's current connect info; both sides share one
        /// simulation flag, which is true when any selected instrument is not connected.
        /// </summary>
        private void InitializeConnectedSides()
        {
            var connectInfo = ConnectManager.Value.GetConnectInfo(FittingSupport.Value.SessionId);
            InstrumentStatusData.UpdateWithConnectInfo(connectInfo);
            var isNotConnected = IsAnySelectedNotConnected();
            Sides.Left.IsInSimulationMode = Sides.Right.IsInSimulationMode = isNotConnected;
            UpdateCurrentSideBasedOnConnection();
        }

        #endregion

        #region Audiogram type handling from UI
        /// <summary>
        /// One command per AudiogramSelection value, with the enum name as id; availability runs
        /// through CanSelectAudiogramType.
        /// </summary>
        private void InitializeAudiogramTypes()
        {
            Audiograms = new EnumHierarchicalUIData<AudiogramSelection>(SortingService, a => new UICommand(() => SelectAudiogramType(a), () => CanSelectAudiogramType(a)) { Id = a.ToString() });
        }

        /// <summary>
        /// The stored per-session setting decides between InSitu and Client, and the selection
        /// counts as automatic again.
        /// </summary>
        private void UpdateAudiogramTypes()
        {
            Audiograms.SelectedValue = SelectedAudiogram =
                ClinicalDataManager.Value.GetUseInSituAudiogramSetting(FittingSupport.Value.SessionId)
                    ? AudiogramSelection.InSitu
                    : AudiogramSelection.Client;
            ephemeralAudiogramSelection = true;
        }

        /// <summary>
        /// Marks the selection as manual so OnAudiometryChanged no longer switches it to InSitu.
        /// </summary>
        internal void SelectAudiogramType(AudiogramSelection selection)
        {
            SelectedAudiogram = selection;
            ephemeralAudiogramSelection = false;
        }

        /// <summary>
        /// Has a side effect: asking about InSitu while no in-situ audiogram exists resets both the
        /// selector and SelectedAudiogram to Client before returning false.
        /// </summary>
        private bool CanSelectAudiogramType(AudiogramSelection audiogram)
        {
            if (audiogram == AudiogramSelection.InSitu && !AudiometrySource.HasInSituAudiogram())
            {
                Audiograms.SelectedValue = SelectedAudiogram = AudiogramSelection.Client;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The source is refreshed and saved before the selection is read back from the stored
        /// setting, and the audiogram data is updated last so it reflects the saved source.
        /// </summary>
        private void UpdateAudiogram()
        {
            UpdateAudiometryAudiograms();
            UpdateInSituAudiometryAudiogram();

            AudiometrySource.SaveChanges();
            UpdateAudiogramTypes();
            UpdateAudiogramData();
        }

        /// <summary>
        /// The session audiogram's id, module id and modification date are copied so the audiometry
        /// source refers to the same record.
        /// </summary>
        protected override void UpdateAudiometryAudiograms()
        {
            var sideableAudiograms = audiogramDataProvider.GetSessionAudiogram();
            AudiometrySource.Id = sideableAudiograms.Id;
            AudiometrySource.ModuleId = sideableAudiograms.ModuleId;
            AudiometrySource.ModificationDate = sideableAudiograms.ModificationDate;

            // For each side, the air-conduction audiogram is copied from the session audiogram. If
            // the session has no audiogram for a side, any stored one is cleared.
            foreach (var side in sideableAudiograms.Audiograms.Sides)
            {
                foreach (var type in new[] { AudiogramType.Ac })
                {
                    if (sideableAudiograms.Audiograms[side] is not null)
                        AudiometrySource.AddAudiogram(side, type, sideableAudiograms.Audiograms[side][type]);
                    else if (AudiometrySource.HasAudiogram(side, type))
                        AudiometrySource.ClearAudiogram(side, type);
                }
            }
        }
        #endregion

        #region Command implementations
        /// <summary>
        /// Storing requires real ISA mode with no switch in progress, an active in-situ side and
        /// talk-over off.
        /// </summary>
        private bool CanExecuteStoreValue()
        {
            return !TalkOverEnabled &&
                   IsAnySelectedInInSituMode &&
                   CommonViewIsaMode.Isa == IsaModeCurrent && !IsaModeSwitchingInProgress;
        }

        private bool CanExecuteClearCurve(StrictSide side)
        {
            return AudiometrySource.HasAudiogram(side, AudiogramType.InSitu)
                   && IsInteractionWithIsaOperationsAllowed()
                   && IsAnySelectedInInSituMode;
        }

        /// <summary>
        /// ClearCurve only requests confirmation; a new tone statistics entry set is added once
        /// that request returns.
        /// </summary>
        private void ExecuteClearCurve(StrictSide side)
        {
            ClearCurve(side);
            AddNewToneStatisticsEntriesSet();
        }

        /// <summary>
        /// Talk-over additionally requires that remote assistance does not block and that ISA mode
        /// is current and not switching.
        /// </summary>
        private bool CanExecuteTalkOver()
        {
            return IsAnySelectedInInSituMode &&
                   !IsRemoteAssistanceBlockingExecution() &&
                   CommonViewIsaMode.Isa == IsaModeCurrent &&
                   !IsaModeSwitchingInProgress;
        }

        private bool CanExecutePresentStimulus()
        {
            return IsAnySelectedInInSituMode &&
                   IsInteractionWithIsaOperationsAllowed() &&
                   !IsRemoteAssistanceBlockingExecution();
        }

        /// <summary>
        /// Mouse enter only plays when mouse-over mode is on, by marking the stimulus as pressed
        /// and letting UpdatePlayingState react.
        /// </summary>
        private void ExecutePresentStimulusOnMouseEnter()
        {
            if (mouseOverActive)
            {
                StimulusPressed = true;
                UpdatePlayingState();
            }
        }

        private void ExecutePresentStimulusOnMouseLeave()
        {
            if (mouseOverActive)
            {
                StopTone();
            }
        }

        /// <summary>
        /// Switching needs instruments selected on both sides; with one side there is nothing to
        /// switch to.
        /// </summary>
        private bool CanExecuteSwitchSide()
        {
            return Sides.Left.IsInstrumentSelected && Sides.Right.IsInstrumentSelected &&
                   IsInteractionWithIsaOperationsAllowed();
        }

        /// <summary>
        /// Toggles between Left and Right and re-initializes the stimulus on the newly current
        /// side.
        /// </summary>
        private void ExecuteSwitchSide()
        {
            UpdateCurrentSide(CurrentSide == StrictSide.Left ? StrictSide.Right : StrictSide.Left);
            Sides.Value(CurrentSide).InitializeStimulus();
        }

        /// <summary>
        /// The message key includes the side name, e.g.
        /// "String.Common.Confirmation.ClearCurve.Left.Format(CurveName)", filled with the
        /// localized InSitu type; only "Yes" clears that side's audiogram.
        /// </summary>
        private void ClearCurve(StrictSide side)
        {
            ConfirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                {
                    ["No"] = () => { },
                    ["Yes"] = () => Sides.Value(side).ClearAudiogram()
                },
                () => GetLocalizedString("String.Audiogram.Confirmation.ClearCurve.Title"),
                () => GetMessage("String.Common.Confirmation.ClearCurve." + side + ".Format(CurveName)", AudiogramType.InSitu));

            ClearLeftCurveCommand.Refresh();
            ClearRightCurveCommand.Refresh();
        }

        /// <summary>
        /// Formats with the current thread culture, unlike the stimulus label, which uses the
        /// invariant culture.
        /// </summary>
        private string GetMessage(string formatString, AudiogramType type)
        {
            var baseLocalizedString = GetLocalizedString(formatString);
            var localizedType = GetLocalizedString("String.Common.AudiogramType." + type);

            return string.Format(Thread.CurrentThread.CurrentCulture, baseLocalizedString, localizedType);
        }

        /// <summary>
        /// Enter and Reset enter in-situ mode when normal mode is allowed; each side's reason is
        /// SideConnected only for Enter on a connected side, else Recovery. Example: Enter with
        /// left connected and right not gives (SideConnected, Recovery). Any other action value
        /// throws.
        /// </summary>
        protected override void UpdateSides(UpdateSidesAction action)
        {
            InvalidateAutoFitResults();
            UpdateCurrentSideBasedOnConnectionConditionally();

            switch (action)
            {
                case UpdateSidesAction.Enter:
                case UpdateSidesAction.Reset:
                    if (CanGoToNormalModeWhenConnected())
                    {
                        var isEnterEvent = action == UpdateSidesAction.Enter;
                        TryExecuteEnterInSituMode(new ObservableSideable<EnterInSituModeReason>(
                            InstrumentStatusData.LeftHasConnected && isEnterEvent
                                ? EnterInSituModeReason.SideConnected
                                : EnterInSituModeReason.Recovery,
                            InstrumentStatusData.RightHasConnected && isEnterEvent
                                ? EnterInSituModeReason.SideConnected
                                : EnterInSituModeReason.Recovery));
                    }

                    break;
                // Disable exits when a selected side is missing, any instrument has disconnected
                // or is charging; if the local disabled flag is set it requests the disabled mode
                // and exits as well.
                case UpdateSidesAction.Disable:
                    if (IsAnySelectedNotConnected() || InstrumentStatusData.AnyHasDisconnected ||
                        InstrumentStatusData.AnyIsCharging)
                    {
                        IsaModeSwitchSetRequested(CommonViewIsaMode.Normal);
                        TryExecuteExitInSituMode(new ObservableSideable<bool>(true, true), false);
                    }
                    if (IsInSituModeActivatedDisabledLocal)
                    {
                        IsaModeSwitchSetRequested(CommonViewIsaMode.IsaModeDisabled);
                        TryExecuteExitInSituMode(new ObservableSideable<bool>(true, true), false);
                    }
                    break;
                // Refresh behaves like Disable but ignores charging and passes Recovery as the
                // exit reason for the disabled path.
                case UpdateSidesAction.Refresh:
                    if (IsAnySelectedNotConnected() || InstrumentStatusData.AnyHasDisconnected)
                    {
                        IsaModeSwitchSetRequested(CommonViewIsaMode.Normal);
                        TryExecuteExitInSituMode(new ObservableSideable<bool>(true, true), false);
                    }

                    if (IsInSituModeActivatedDisabledLocal)
                    {
                        IsaModeSwitchSetRequested(CommonViewIsaMode.IsaModeDisabled);
                        TryExecuteExitInSituMode(new ObservableSideable<bool>(true, true), false, ExitInSituModeReason.Recovery);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }

            // Runs for every action, so simulation mode, playing state and the disabled indicator
            // always follow the mode chosen above.
            UpdateIsInSimulationMode();
            UpdatePlayingState();
            UpdateIsaModeDisabled();
        }

        /// <summary>
        /// Simulation mode applies when a selected side is missing, normal mode is not allowed
        /// (including a too-young patient) or not all selected instruments are supported. The
        /// change check reads only the left side because both sides always receive the same value.
        /// </summary>
        private void UpdateIsInSimulationMode()
        {
            var isInSimulationMode = IsAnySelectedNotConnected() || CanGoToNormalModeWhenConnected() == false || AreAllSelectedSupported() == false;

            var anyChanged = Sides.Left.IsInSimulationMode != isInSimulationMode;

            Sides.Left.IsInSimulationMode = Sides.Right.IsInSimulationMode = isInSimulationMode;

            // On a change talk-over is switched off; leaving simulation recomputes level bounds
            // and audiogram data.
            if (anyChanged)
            {
                if (TalkOverEnabled)
                {
                    TalkOverEnabled = false;
                }

                if (!isInSimulationMode)
                {
                    UpdateBounds();
                    UpdateAudiogramData();
                }
            }

            RaisePropertyChanged(nameof(IsAnySelectedInInSituMode));
            RaisePropertyChanged("TalkOverToolTip");
            RaisePropertyChanged("CanPlayTones");
            RaisePropertyChanged(nameof(IsInSituLabelVisible));
            UpdateIsaModeDisabled();
        }

        /// <summary>
        /// Uses one fixed audiogram graph configuration for program 1 with four curve types. For
        /// each available side it builds the bounds curves and only updates the graph's level
        /// bounds when all instruments are supported and at least one curve exists.
        /// </summary>
        protected override void UpdateBounds()
        {
            var graphConfiguration = new GraphConfiguration
            {
                GraphType = GraphTypeConverter.ToGraphType(ResponseType.Audiogram),
                SignalType = SignalTypeConverter.ToSignalType(StimuliType.Audiometry),
                SupportedCurveTypes = new[]
                {
                    CurveType.MeasuredAudiogram,
                    CurveType.FineTunedAudiogram,
                    CurveType.NarrowBandGainAudiogram,
                    CurveType.ACNAudiogram
                },
                Program = ProgramSlot.Prog1
            };

            foreach (var side in SelectionSupport.Value.AvailableSides)
            {
                var supportedResponseTypeNodes = ResponseManager.Value.GetSupportedResponseCurves(FittingSupport.Value.SessionId).Responses;
                var curves = new InSituAudiometryBoundsCurvesDataProvider(selectedRangeCache.Value, ResponseManager.Value, supportedResponseTypeNodes, graphConfiguration, side,
                        FittingSupport.Value.SessionId,
                        string.Empty)
                    .GetCurves()
                    .ToArray();

                if (AreAllSelectedSupported()
                    && curves.Any())
                {
                    // Missing available frequencies fall back to an empty Sideable, so the graph
                    // receives that side's value from an empty set.
                    var frequencies = InSituAudiometryManager.Value
                        .GetAvailableFrequencies(FittingSupport.Value.SessionId).OrElse(new Sideable<double[]>());

                    Sides.Value(side).Graph.UpdateLevelBounds(curves, frequencies.Value(side));
                }
            }
        }
        #endregion

        #region OnKey events
        /// <summary>
        /// Clicking a framework element gives it keyboard focus and marks the click handled, so the
        /// key commands below receive input.
        /// </summary>
        private static void OnMouseLeftButtonDownCommand(MouseButtonEventArgs eventArgs)
        {
            if (eventArgs.Source is FrameworkElement sourceType)
            {
                sourceType.Focus();
                eventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Positive wheel delta raises the stimulus level, negative lowers it and zero does
        /// nothing; the label and both level commands are refreshed in every case.
        /// </summary>
        private void OnMouseWheelCommand(MouseWheelEventArgs eventArgs)
        {
            if (eventArgs.Delta > 0)
            {
                ExecuteIfAllowed(Sides.Value(CurrentSide).NavigationUpStimulusLevelCommand);
            }
            else if (eventArgs.Delta < 0)
            {
                ExecuteIfAllowed(Sides.Value(CurrentSide).NavigationDownStimulusLevelCommand);
            }

            CurrentStimulusFrequencyAndLevel.Refresh();
            Sides.Value(CurrentSide).NavigationDownStimulusLevelCommand.Refresh();
            Sides.Value(CurrentSide).NavigationUpStimulusLevelCommand.Refresh();
        }

        /// <summary>
        /// Tab switches sides, Back/Delete clears the value at the stimulus, arrows and Page keys
        /// move frequency or level. Home only marks talk-over pressed when no modifier is held.
        /// Return and Space start the stimulus.
        /// </summary>
        private void OnKeyDownCommand(KeyEventArgs eventArgs)
        {
            switch (eventArgs.Key)
            {
                case Key.Tab:
                    eventArgs.Handled = true;
                    ExecuteIfAllowed(SwitchSideCommand);
                    break;
                case Key.Back:
                case Key.Delete:
                    eventArgs.Handled = true;
                    ExecuteIfAllowed(Sides.Value(CurrentSide).Graph.ClearValueByKeyCommand);
                    break;
                case Key.Right:
                    eventArgs.Handled = true;
                    ExecuteIfAllowed(Sides.Value(CurrentSide).NavigationUpStimulusFrequencyCommand);
                    break;
                case Key.Left:
                    eventArgs.Handled = true;
                    ExecuteIfAllowed(Sides.Value(CurrentSide).NavigationDownStimulusFrequencyCommand);
                    break;
                case Key.PageDown:
                case Key.Down:
                    eventArgs.Handled = true;
                    ExecuteIfAllowed(Sides.Value(CurrentSide).NavigationDownStimulusLevelCommand);
                    break;
                case Key.PageUp:
                case Key.Up:
                    eventArgs.Handled = true;
                    ExecuteIfAllowed(Sides.Value(CurrentSide).NavigationUpStimulusLevelCommand);
                    break;
                case Key.Home:
                    if (CanExecuteTalkOver() && eventArgs.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        TalkOverPressed = true;
                    }

                    break;
                // S stores the value and, unless storing is manual, also starts the stimulus; the
                // requery makes WPF re-evaluate command states.
                case Key.S:
                    eventArgs.Handled = true;
                    ExecuteIfAllowed(StoreValueCommand);
                    if (!IsValueStoredManually)
                    {
                        StimulusPressed = true;
                        ExecuteIfAllowed(PlayStimulusButtonDownCommand);
                    }

                    CommandManager.InvalidateRequerySuggested();
                    break;
                case Key.Return:
                case Key.Space:
                    eventArgs.Handled = true;
                    StimulusPressed = true;
                    ExecuteIfAllowed(PlayStimulusButtonDownCommand);
                    CommandManager.InvalidateRequerySuggested();
                    break;
            }
        }

        /// <summary>
        /// Releasing Return, Space or S ends the stimulus. Releasing Home without modifiers toggles
        /// talk-over and executes it, so talk-over switches once per key release.
        /// </summary>
        private void OnKeyUpCommand(KeyEventArgs eventArgs)
        {
            switch (eventArgs.Key)
            {
                case Key.Return:
                case Key.Space:
                case Key.S:
                    eventArgs.Handled = true;
                    StimulusPressed = false;
                    ExecuteIfAllowed(PlayStimulusButtonUpCommand);
                    break;
                case Key.Home:
                    if (CanExecuteTalkOver() && eventArgs.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        TalkOverPressed = false;
                        eventArgs.Handled = true;
                        TalkOverEnabled = !TalkOverEnabled;
                        ExecuteTalkOver();
                        CommandManager.InvalidateRequerySuggested();
                    }

                    break;
            }
        }
        #endregion

        #region Openings
        /// <summary>
        /// Uses the ConnectHiToken so OnConnectionStatusChanged can close this dialog when
        /// connecting fails; "Yes" runs the connect command if allowed.
        /// </summary>
        private void OpenConnectDialog()
        {
            ConfirmationService.Value.Builder()
                .WithCommands(new Dictionary<string, Action>
                {
                    ["Yes"] = () => ExecuteIfAllowed(GetCommand("MenuAndToolBar.Connect")),
                    ["No"] = () => { }
                })
                .WithTitleAndContentKeys("String.InSituConnectDialog.Title", "String.InSituConnectDialog.Message")
                .WithToken(ConnectHiToken)
                .ShowModal();
        }

        /// <summary>
        /// Banner variant of the connect offer; it shares the token with the dialog, so
        /// UpdateStateOnConnection closes it once anything connects.
        /// </summary>
        private void OpenConnectNotification()
        {
            NotificationService.Value.RequestNotification(
                new Dictionary<string, Action>
                {
                    ["Connect"] = () => TryExecuteCommand("MenuAndToolBar.Connect")
                },
                "String.Common.Notification.ConnectInstruments.Message", Severity.None, ConnectHiToken);
        }
        #endregion

        #region Sound presentation user controls

        /// <summary>
        /// Both selectors start on their Off item (index 1) with unchecked toggles. Reverse mode
        /// can only be chosen while remote assistance is off, and mouse-over only needs ISA
        /// operations to be allowed.
        /// </summary>
        private void InitializeSoundPresentation()
        {
            SoundPresentationMouseOver = new HierarchicalUIData
            {
                Id = "InSituAudiometry.SoundPresentation.MouseOver",
                LabelKey = "String.InSituAudiometry.SoundPresentation.MouseOver.Label",
                Items =
                {
                    new UICommand(() => UpdateMouseOverMode(true), IsInteractionWithIsaOperationsAllowed)
                    {
                        Id = "InSituAudiometry.SoundPresentation.MouseOver.On",
                        LabelKey = "String.InSituAudiometry.SoundPresentation.On"
                    },
                    new UICommand(() => UpdateMouseOverMode(false), IsInteractionWithIsaOperationsAllowed)
                    {
                        Id = "InSituAudiometry.SoundPresentation.MouseOver.Off",
                        LabelKey = "String.InSituAudiometry.SoundPresentation.Off"
                    }
                }
            };
            SoundPresentationMouseOver.SelectedItem = SoundPresentationMouseOver.Items[1];

            SoundPresentationMouseOverToggleCommand = new UICommand(() =>
            {
                if (SoundPresentationMouseOverToggleCommand.IsChecked)
                {
                    UpdateMouseOverMode(true);
                }
                else
                {
                    UpdateMouseOverMode(false);
                }
            },
                IsInteractionWithIsaOperationsAllowed)
            {
                Id = "InSituAudiometry.SoundPresentation.MouseOver",
                LabelKey = "String.InSituAudiometry.SoundPresentation.MouseOver.Label",
                IsChecked = false
            };

            SoundPresentationReverseMode = new HierarchicalUIData()
            {
                Id = "InSituAudiometry.SoundPresentation.ReverseMode",
                LabelKey = "String.InSituAudiometry.SoundPresentation.ReverseMode.Label",
                Items =
                {
                    new UICommand(() => UpdateReverseMode(true), () => IsInteractionWithIsaOperationsAllowed() && IsRemoteAssistanceOff())
                    {
                        Id = "InSituAudiometry.SoundPresentation.ReverseMode.On",
                        LabelKey = "String.InSituAudiometry.SoundPresentation.On"
                    },
                    new UICommand(() => UpdateReverseMode(false), () => IsInteractionWithIsaOperationsAllowed() && IsRemoteAssistanceOff())
                    {
                        Id = "InSituAudiometry.SoundPresentation.ReverseMode.Off",
                        LabelKey = "String.InSituAudiometry.SoundPresentation.Off"
                    }
                },
                IsEnabled = IsRemoteAssistanceOff()
            };
            SoundPresentationReverseMode.SelectedItem = SoundPresentationReverseMode.Items[1];

            SoundPresentationReverseModeToggleCommand = new UICommand(() =>
            {
                if (SoundPresentationReverseModeToggleCommand.IsChecked)
                {
                    UpdateReverseMode(true);
                }
                else
                {
                    UpdateReverseMode(false);
                }
            },
                () => IsInteractionWithIsaOperationsAllowed() && IsRemoteAssistanceOff())
            {
                Id = "InSituAudiometry.SoundPresentation.ReverseMode",
                LabelKey = "String.InSituAudiometry.SoundPresentation.ReverseMode.Label",
                IsChecked = false
            };
        }

        /// <summary>
        /// Stores the mode, refreshes the toggle and re-evaluates the playing state so a running
        /// tone reacts at once.
        /// </summary>
        private void UpdateMouseOverMode(bool value)
        {
            mouseOverActive = value;
            SoundPresentationMouseOverToggleCommand.Refresh();
            UpdatePlayingState();
        }

        /// <summary>
        /// Also refreshes the play button, whose label depends on reverse mode.
        /// </summary>
        private void UpdateReverseMode(bool value)
        {
            IsReverseModeActive = value;
            PlayStimulusButtonDownCommand.Refresh();
            SoundPresentationReverseModeToggleCommand.Refresh();
            UpdatePlayingState();
        }

        #endregion

        /// <summary>
        /// Returns early while closing or while a selected side is missing; unsupported instruments
        /// only get a notification. Normal ISA mode is requested at once, but entering is deferred
        /// through BeginInvoke and re-checks that the view is still active and allowed.
        /// </summary>
        private void TryExecuteEnterInSituMode(ObservableSideable<EnterInSituModeReason> reasons = null)
        {
            if (IsClosing)
            {
                return;
            }

            if (!AreAllSelectedConnected())
            {
                return;
            }

            if (!AreAllSelectedSupported())
            {
                DisplayNotification(() => !AreAllSelectedSupported(), "String.InSituAudiometry.NotSupportedByHI.Warning", NotSupportedByHiToken, Severity.Information);
                return;
            }

            IsaModeSwitchSetRequested(CommonViewIsaMode.Isa);
            BeginInvoke(() =>
            {
                if (!IsActive || !CanGoToNormalModeWhenConnected())
                    return;

                // The introduction dialog is shown at most once per instance and only when remote
                // assistance is active, before in-situ mode is entered.
                if (!introductionDialogWasShown && !IsRemoteAssistanceOff())
                {
                    introductionDialogWasShown = true;
                    ConfirmationService.Value
                        .Builder()
                        .UseConfirmationView(InSituAudiometryIntroductionDialogViewName)
                        .ShowModal();
                }

                EnterInSituMode(reasons);
            });
        }

        /// <summary>
        /// Adds the pediatric rule to the base rule, so a too-young patient always stays in
        /// simulation mode.
        /// </summary>
        protected override bool CanGoToNormalModeWhenConnected()
            => base.CanGoToNormalModeWhenConnected() && !PatientTooYoung;

        /// <summary>
        /// The frequency is looked up as a localized key built with the invariant culture, e.g.
        /// frequency 1000 gives "String.InSituAudiometry.Frequency.1000". The level is printed with
        /// the invariant culture, and a missing point yields "-" for both.
        /// </summary>
        private (string FrequencyValue, string LevelValue) GetStimulusValues(AudiogramPoint stimulusPoint)
        {
            if (stimulusPoint is null)
            {
                return ("-", "-");
            }

            var frequencyValue =  GetLocalizedString(string.Format(CultureInfo.InvariantCulture, "String.InSituAudiometry.Frequency.{0}", stimulusPoint.Frequency));
            var levelValue = stimulusPoint.Value.ToString(CultureInfo.InvariantCulture);

            return (FrequencyValue: frequencyValue, LevelValue: levelValue);
        }

        /// <summary>
        /// Shows the not-supported notification while any selected instrument lacks support and
        /// closes it otherwise.
        /// </summary>
        private void DisplayIsNotSupportedByAllHearingInstrumentsWarning()
        {
            DisplayNotification(() => !AreAllSelectedSupported(), "String.InSituAudiometry.NotSupportedByHI.Warning", NotSupportedByHiToken, Severity.Information);
        }
    }
}
